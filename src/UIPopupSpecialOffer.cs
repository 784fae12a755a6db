/*
 * Offers two gem-priced ways to unlock a character, normal and premium. OpenWithValues stores the
 * target and both prices and fills the texts. Each button handler checks its stored price against
 * the user's gem count. If the user has too few gems, it shows an alert that jumps to shop tab 3;
 * otherwise it asks the OutgameController to unlock with the premium flag set or cleared, and
 * closes once that call calls back.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class UIPopupSpecialOffer : UIPopup
{    
    [SerializeField] private Text titleText;
    [SerializeField] private Text contentText;
    [SerializeField] private Text normalUnlockGemCountText;
    [SerializeField] private Text preminumUnlockGemCountText;

    private CharacterModel targetCharcter;

    private int preminumUnlockGemCount;
    private int normalUnlockGemCount;

    public override void Open()
    {
        Debug.LogWarning("UIPopupSpecialOffer shouldn't be open without parameters");
    }

    public void OpenWithValues(CharacterModel targetCharcter, int normalUnlockGemCount, int preminumUnlockGemCount)
    {
        base.Open();

        this.targetCharcter = targetCharcter;

        this.preminumUnlockGemCount = preminumUnlockGemCount;
        this.normalUnlockGemCount = normalUnlockGemCount;

        titleText.text = LanguageManager.Instance.GetTextValue("UI.LevelUpSpecialOffer.title");
        // The content format receives the premium price as argument 0 and the catalog's premium
        // unlock level value as argument 1.
        contentText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.LevelUpSpecialOffer.content"), preminumUnlockGemCount.ToString(), ServerNetworkManager.Instance.CatalogInfo.PremiumUnlockLevelValue);

        normalUnlockGemCountText.text = normalUnlockGemCount.ToString();
        preminumUnlockGemCountText.text = preminumUnlockGemCount.ToString();
    }

    public void OnPremiumUnlockButtonClicked()
    {
        // The comparison is strict, so a user holding exactly the price goes on to the unlock.
        if (preminumUnlockGemCount > ServerNetworkManager.Instance.UserInventory.GemCount)
        {
            UIManager.Instance.ShowAlertLocalized("UI.Shop.Gacha.not_enough_gem", () => {
                FindObjectOfType<UIViewOutgameMain>().OnShopButtonClick(3);
                Close();
            });
            return;
        }

        FindObjectOfType<OutgameController>().Unlock(targetCharcter, preminumUnlockGemCount, PaymentMethodType.GEM, true, () => { Close(); });
    }

    public void OnNormalUnlockButtonClicked()
    {
        if (normalUnlockGemCount > ServerNetworkManager.Instance.UserInventory.GemCount)
        {
            UIManager.Instance.ShowAlertLocalized("UI.Shop.Gacha.not_enough_gem", () => {
                FindObjectOfType<UIViewOutgameMain>().OnShopButtonClick(3);
                Close();
            });
            return;
        }

        // Same as the premium path, except for the price and the false flag passed to Unlock.
        FindObjectOfType<OutgameController>().Unlock(targetCharcter, normalUnlockGemCount, PaymentMethodType.GEM, false, () => { Close(); });
    }
}
