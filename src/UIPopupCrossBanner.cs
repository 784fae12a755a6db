/*
 * Shows a cross-promotion banner popup that must be opened through OpenWithValues, which sets the
 * banner texture and builds a store link from the banner's package. The link button then opens
 * that stored link.
 */
using Sirenix.OdinInspector;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class UIPopupCrossBanner : UIPopup
{
    [SerializeField] private RawImage bannerImage;
    [ReadOnly, SerializeField] private string linkToOpen;

    public override void Open()
    {
        // A bare Open only logs a warning and leaves the popup closed, because the banner image
        // and link need values.
        Debug.LogWarning("UIPopupAlert shouldn't be open without parameters");
    }

    public void OpenWithValues(CrossBannerModel banner, Texture2D textureToUse)
    {
        base.Open();
        this.bannerImage.texture = textureToUse;
        this.linkToOpen = "market://details?id=" + banner.Package;
    }

    public void OnLinkButtonClick()
    {
        Application.OpenURL(this.linkToOpen);
    }
}
