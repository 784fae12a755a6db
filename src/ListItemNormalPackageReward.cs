/*
 * Shows one reward inside a package. It turns every icon off, then enables either the figure or
 * the non-figure icon with the given sprite, plus any requested markers. It colors the
 * parenthesized parts of the count text.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListItemNormalPackageReward : MonoBehaviour
{
    [SerializeField]
    Image figureIcon;

    [SerializeField]
    Image nonFigureIcon;

    [SerializeField]
    Text itemCountText;

    [SerializeField]
    Image iconTime;

    [SerializeField]
    Image iconInifinite;

    [SerializeField]
    Text icon2x;

    public void UpdateEntity(Sprite itemSprite, string itemCountText, bool isFigure, bool show2x, bool showInfinite, bool showIconTime)
    {
        // Resets all icons first so a reused entry keeps nothing from an earlier call.
        figureIcon.enabled = false;
        nonFigureIcon.enabled = false;
        icon2x.enabled = false;
        iconInifinite.enabled = false;
        iconTime.enabled = false;

        if (isFigure)
        {
            figureIcon.enabled = true;
            figureIcon.sprite = itemSprite;
        }
        else
        {
            nonFigureIcon.enabled = true;
            nonFigureIcon.sprite = itemSprite;
        }

        if(show2x)
        {
            icon2x.enabled = true;
        }

        if(showInfinite)
        {
            iconInifinite.enabled = true;
        }

        if (showIconTime)
        {
            iconTime.enabled = true;
        }

        // Each "(" opens and each ")" closes a green rich-text span, so "500 (x2)" becomes "500
        // <color=#00FF00>(x2)</color>".
        itemCountText = itemCountText.Replace("(", "<color=#00FF00>(");
        itemCountText = itemCountText.Replace(")", ")</color>");

        this.itemCountText.text = itemCountText;
    }
}
