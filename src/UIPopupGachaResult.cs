/*
 * Shows gacha rewards one at a time: OpenWithValues stores the reward and a completion callback,
 * hides parts of the main outgame view, and calls Refresh. Refresh clears old result items and
 * starts a coroutine that adds gem, gold and character debris entries with timed pauses. Confirm
 * fades the screen, waits one second and closes. Close restores the main view, refreshes the shop
 * if it is showing, invokes the stored callback and then closes the base popup.
 */
using System.Collections;
using Sirenix.OdinInspector;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class UIPopupGachaResult : UIPopup
{
    [Title("UI Elements")]
    [SerializeField] private Text titleText;

    [SerializeField] private Text confirmButtonText;
    [SerializeField] private RectTransform itemListParentTransform;
    [SerializeField] private Transform gachaResultItemPrefab;

    [Title("References")]
    private GachaRewardModel gachaRewardInfo;

    private System.Action onComplete;

    public override void Open()
    {
        // A bare Open only logs a warning, since Refresh needs the reward data from
        // OpenWithValues.
        Debug.LogWarning("UIPopupResult shouldn't be open without parameters");
    }

    public override void Close()
    {
        FindObjectOfType<UIViewOutgameMain>().RestoreHiddenObjects();
        FindObjectOfType<UIViewOutgameMain>().HideRayEffect();
        FindObjectOfType<UIViewOutgameMain>().Refresh();

        // The shop popup is refreshed only if it exists and is active, so closing with no shop
        // open skips it.
        if (FindObjectOfType<UIPopupShop>() != null && FindObjectOfType<UIPopupShop>().gameObject.GetActive())
        {
            FindObjectOfType<UIPopupShop>().Refresh();
        }

        // The callback runs before base.Close, after the main view and shop have been refreshed.
        this.onComplete?.Invoke();

        base.Close();
    }

    public void OpenWithValues(GachaRewardModel gachaRewardInfo, System.Action onComplete)
    {
        base.Open();
        // Main-view objects hidden here are brought back by RestoreHiddenObjects in Close.
        FindObjectOfType<UIViewOutgameMain>().HideObjectsToShowBack(true);
        this.gachaRewardInfo = null;
        this.gachaRewardInfo = gachaRewardInfo;
        this.onComplete = onComplete;
        this.Refresh();
    }

    public override void Refresh()
    {
        this.titleText.text = LanguageManager.Instance.GetTextValue("UI.GachaResult.title");
        this.confirmButtonText.text = LanguageManager.Instance.GetTextValue("UI.GachaResult.confirm");

        // Old entries are destroyed before the coroutine adds new ones; Unity removes destroyed
        // objects at the end of the frame.
        var cachedGachaItems = this.itemListParentTransform.GetComponentsInChildren<ListItemGachaResult>();
        foreach (var cachedItem in cachedGachaItems)
        {
            Destroy(cachedItem.gameObject);
        }

        this.StartCoroutine(this.ShowItemsCoroutine());
    }

    /// <summary>
    /// Reveals rewards in order gem, gold, then each debris entry; a zero gem or gold amount adds
    /// no entry.
    /// </summary>
    private IEnumerator ShowItemsCoroutine()
    {
        // delaySecond starts at 0, so the first entry appears at once; it becomes 0.5 once a gem
        // entry or any debris entry has been shown.
        var delaySecond = 0f;

        if (this.gachaRewardInfo.Gem > 0)
        {
            var item = Instantiate(this.gachaResultItemPrefab);
            item.GetComponent<ListItemGachaResult>().UpdateEntity("gem", this.gachaRewardInfo.Gem);
            item.SetParent(this.itemListParentTransform, false);
            // With both gem and gold, gem appears at 0 s, then 0.75 s plus 0.5 s pass before gold
            // appears.
            delaySecond = 0.5f;
            yield return new WaitForSeconds(0.75f);
        }

        if (this.gachaRewardInfo.Gold > 0)
        {
            // Without a gem entry this wait is zero, so gold appears at once.
            yield return new WaitForSeconds(delaySecond);

            var item = Instantiate(this.gachaResultItemPrefab);
            item.GetComponent<ListItemGachaResult>().UpdateEntity("gold", this.gachaRewardInfo.Gold);
            item.SetParent(this.itemListParentTransform, false);
            yield return new WaitForSeconds(0.75f);
        }

        foreach (var tmp in this.gachaRewardInfo.PickedCharacterDebrisList)
        {
            yield return new WaitForSeconds(delaySecond);

            var item = Instantiate(this.gachaResultItemPrefab);
            item.GetComponent<ListItemGachaResult>().UpdateEntity(tmp.ChracterId, tmp.Count);
            item.SetParent(this.itemListParentTransform, false);

            // A converted entry first shows the debris count, then after 0.75 s is changed to gold
            // at 100 per piece, so 3 pieces become 300 gold.
            if (tmp.shouldConvertToGold)
            {
                yield return new WaitForSeconds(0.75f);
                item.GetComponent<ListItemGachaResult>().UpdateEntity("gold", tmp.Count * 100);
                delaySecond = 0.5f;
            }
            else
            {
                delaySecond = 0.5f;
            }

            // Each debris entry is followed by 0.75 s, and every later entry adds the 0.5 s delay
            // before it appears.
            yield return new WaitForSeconds(0.75f);
        }
    }

    public void OnConfirmButton()
    {
        this.StartCoroutine(this.OnConfirmButtonCoroutine());
    }

    private IEnumerator OnConfirmButtonCoroutine()
    {
        FindObjectOfType<UIViewFade>().FadeOutIn(true, 1, 0.75f, 0.75f);
        // The one-second wait lets the fade start before Close restores the main view.
        yield return new WaitForSeconds(1f);
        this.Close();
    }
}
