/*
 * Presents a newly unlocked character. OpenWithValues shows the character in the main view, hides
 * other objects and stores the previous level and exp and the reward exp. It then starts a
 * one-second coroutine that reveals the name and the confirm button. Confirming starts a fade and
 * closes one second later. Close undoes the main-view changes, refreshes the character info popup
 * and calls its ShowExpGain only when the reward exp is nonzero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
public class UIPopupUnlockCharacter : UIPopup
{
    [SerializeField]
    private Text titleText;
    [SerializeField]
    private Text nameText;
    [SerializeField]
    private Text confirmButtonText;
    [SerializeField]
    private GameObject confirmButton;

    private int previousPlayerLevel;
    private int previousPlayerExp;
    private int rewardExp;

    public override void Open()
    {
        Debug.LogWarning("UIPopupUnlockCharacter shouldn't be open without parameters");
    }

    public override void Close()
    {
        FindObjectOfType<UIViewOutgameMain>().HideGachaCharacter();
        FindObjectOfType<UIViewOutgameMain>().RestoreHiddenObjects();
        FindObjectOfType<UIViewOutgameMain>().HideRayEffect();
        FindObjectOfType<UIViewOutgameMain>().Refresh();
        FindObjectOfType<UIPopupCharacterInfo>().Refresh();

        if(rewardExp != 0)
        {
            FindObjectOfType<UIPopupCharacterInfo>().ShowExpGain(previousPlayerLevel, previousPlayerExp, rewardExp);
        }

        // Clearing the button and name here means the next open shows them blank until the
        // coroutine's one-second wait ends.
        confirmButton.SetActive(false);
        nameText.text = "";
        base.Close();
    }

    public void OpenWithValues(string characterId, int previousPlayerLevel, int previousPlayerExp, int rewardExp)
    {
        base.Open();

        FindObjectOfType<UIViewOutgameMain>().ShowGachaCharacter(characterId);
        FindObjectOfType<UIViewOutgameMain>().HideObjectsToShowBack(false);

        this.previousPlayerLevel = previousPlayerLevel;
        this.previousPlayerExp = previousPlayerExp;
        this.rewardExp = rewardExp;

        UpdateEntity(characterId);
        Refresh();
    }

    private void UpdateEntity(string characterId)
    {
        titleText.text = LanguageManager.Instance.GetTextValue("UI.Unlock.new_hero");

        StartCoroutine(ShowAfterAnimating(characterId));
    }

    private IEnumerator ShowAfterAnimating(string characterId)
    {
        yield return new WaitForSeconds(1);

        confirmButton.SetActive(true);
        confirmButtonText.text = LanguageManager.Instance.GetTextValue("UI.GachaResult.confirm");

        // The displayed name joins the first-name and last-name texts looked up with the character
        // id, separated by one space.
        nameText.text = LanguageManager.Instance.GetTextValue("Hero.Name.First." + characterId) + " " + LanguageManager.Instance.GetTextValue("Hero.Name.Last." + characterId);
    }

    public void OnConfirmButton()
    {
        StartCoroutine(OnConfirmButtonCoroutine());
    }

    IEnumerator OnConfirmButtonCoroutine()
    {
        FindObjectOfType<UIViewFade>().FadeOutIn(true, 1f, 0.75f, 0.75f);

        yield return new WaitForSeconds(1);

        Close();
    }
}
