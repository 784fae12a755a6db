/*
 * Builds a grid of flag buttons from FlagDataManager the first time the popup starts or opens,
 * guarded by isInited so the list is created only once. Clicking a flag shows the loading canvas
 * and asks OutgameController to set the player's flag index.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class UIPopupFlagSelect : UIPopup
{
    [SerializeField] private Text titleText;
    [SerializeField] private GameObject flagParent;
    [SerializeField] private GameObject flagPrefab;
    [SerializeField] private bool isInited;

    private void Start()
    {
        // Start and Open both call Init, whichever runs first builds the list and the other
        // returns at once.
        this.Init();
    }

    public override void Open()
    {
        this.Init();
        this.titleText.text = LanguageManager.Instance.GetTextValue("UI.FlagSelect.title");
        base.Open();
    }

    /// <summary> 초기화 </summary>
    private void Init()
    {
        if (this.isInited)
        {
            return;
        }

        this.isInited = true;
        var tmpFlagResourceListCount = FlagDataManager.Instance.GetFlagResourceListCount();
        // The loop stops one short of the count, so a count of 5 creates buttons for indices 0
        // through 3.
        for (var i = 0; i < tmpFlagResourceListCount - 1; i++)
        {
            var tmpObj = Instantiate(this.flagPrefab);
            tmpObj.GetComponent<Image>().sprite = FlagDataManager.Instance.GetFlagResource(i);
            tmpObj.GetComponent<ListItemFlag>().flagIdx = i;
            tmpObj.GetComponent<Button>().onClick
                .AddListener(() => { this.OnFlagButtonClick(tmpObj.GetComponent<ListItemFlag>().flagIdx); });
            // Passing false keeps the prefab's local layout values instead of preserving its world
            // position under the new parent.
            tmpObj.transform.SetParent(this.flagParent.transform, false);
        }
    }

    public void OnFlagButtonClick(int flagIdx)
    {
        UIManager.Instance.ShowCanvas("Loading Canvas");
        // The popup does not close itself here; only the loading canvas is shown before the
        // asynchronous flag change.
        FindObjectOfType<OutgameController>().SetPlayerFlag(flagIdx);
    }
}
