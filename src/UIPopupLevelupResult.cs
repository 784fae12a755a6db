/*
 * Runs a level-up result popup for one character. OpenWithValues opens it, shows the character in
 * the main view, stores the player's pre-reward level and experience with the reward, and after a
 * one-second delay reveals the level change and the confirm button. Confirming starts a fade and
 * closes the popup one second later. Close restores the main view and passes the stored values to
 * the character info popup's ShowExpGain, so OpenWithValues must run before Close. The
 * parameterless Open only logs a warning.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIPopupLevelupResult : UIPopup {
    [SerializeField]
    Text titleText;
    [SerializeField]
    Text nameText;
    [SerializeField]
    Text currentLevelText;
    [SerializeField]
    Text nextLevelText;
    [SerializeField]
    Text confirmButtonText;
    [SerializeField]
    GameObject levelInfo;
    [SerializeField]
    GameObject confirmButton;
    int previousPlayerLevel;
    int previousPlayerExp;
    int rewardExp;
	/// <summary>
	/// Does not call base.Open, so the popup stays closed; callers must use OpenWithValues.
	/// </summary>
	public override void Open () {
        Debug.LogWarning("UIPopupLevelupResult shouldn't be open without parameters");
    }
    public override void Close () {
        FindObjectOfType<UIViewOutgameMain>().HideGachaCharacter();
        FindObjectOfType<UIViewOutgameMain>().RestoreHiddenObjects();
        FindObjectOfType<UIViewOutgameMain>().HideRayEffect();
        FindObjectOfType<UIViewOutgameMain>().Refresh();
        FindObjectOfType<UIPopupCharacterInfo>().Refresh();
        // Hands over the level and experience from before the reward together with the reward
        // amount.
        FindObjectOfType<UIPopupCharacterInfo>().ShowExpGain(previousPlayerLevel, previousPlayerExp, rewardExp);
        // Returns the popup to its pre-reveal state, so the next opening shows these parts only
        // after the delay again.
        levelInfo.SetActive(false);
        confirmButton.SetActive(false);
        nameText.text = "";
        base.Close();
    }
    public void OpenWithValues (string characterId, int currentLevel, int previousPlayerLevel, int previousPlayerExp, int rewardExp) {
        base.Open();

        FindObjectOfType<UIViewOutgameMain>().ShowGachaCharacter(characterId);
        FindObjectOfType<UIViewOutgameMain>().HideObjectsToShowBack(false);
        // Kept only for Close, which forwards them to ShowExpGain.
        this.previousPlayerLevel = previousPlayerLevel;
        this.previousPlayerExp = previousPlayerExp;
        this.rewardExp = rewardExp;
        UpdateEntity(characterId, currentLevel);
        Refresh();
    }
    void UpdateEntity (string characterId, int currentLevel) {
        titleText.text = SmartLocalization.LanguageManager.Instance.GetTextValue ("UI.LevelupResult.title");
        StartCoroutine(ShowAfterAnimating(characterId, currentLevel));
    }
    IEnumerator ShowAfterAnimating(string characterId, int currentLevel) {
        // The level info, button and name stay hidden for one second after opening.
        yield return new WaitForSeconds(1.0f);
        levelInfo.SetActive(true);
        confirmButton.SetActive(true);
        currentLevelText.text = "Lv " + currentLevel.ToString ();
        // The next level is always currentLevel + 1, so currentLevel 4 shows "Lv 4" and "Lv 5".
        nextLevelText.text = "Lv " + (currentLevel + 1).ToString ();
        confirmButtonText.text = SmartLocalization.LanguageManager.Instance.GetTextValue ("UI.GachaResult.confirm");
        // The name joins the first-name and last-name entries for characterId with one space
        // between them.
        nameText.text = SmartLocalization.LanguageManager.Instance.GetTextValue ("Hero.Name.First." + characterId) + " " + SmartLocalization.LanguageManager.Instance.GetTextValue("Hero.Name.Last." + characterId);
    }
    public void OnConfirmButton () {
        StartCoroutine(OnConfirmButtonCoroutine());        
    }
    IEnumerator OnConfirmButtonCoroutine() {
        FindObjectOfType<UIViewFade>().FadeOutIn(true, 1.0f, 0.75f, 0.75f);
        // Waits one second after starting the fade before Close runs.
        yield return new WaitForSeconds(1.0f);
        Close();
    }
}
