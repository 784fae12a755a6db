/*
 * Fills one shop row for a booster item and passes purchases to the shop popup. UpdateEntity
 * records the goods id and whether it is paid in cash, and loads an optional thumbnail from
 * Resources by that id. It takes the name and description from localization keys built from the
 * id, then shows the price in one of two text fields. OnPurchaseButton sends the stored id and
 * cash flag on.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListItemBooster : MonoBehaviour
{
    private string goodsId;
    private bool isCashItem;

    [SerializeField]
    private Text itemNameText;

    [SerializeField]
    Image gemIcon;

    [SerializeField]
    Text priceTextWithIcon;

    [SerializeField]
    Text priceText;

    [SerializeField]
    Text contentText;

    [SerializeField]
    Image thumbnailImage;

    [SerializeField]
    private Transform purchaseButton;

    public void UpdateEntity(string id, int givingAmount, GoodsPriceType priceType, string price)
    {
        this.goodsId = id;
        if (priceType == GoodsPriceType.CASH)
        {
            this.isCashItem = true;
        }
        else
        {
            this.isCashItem = false;
        }

        // A missing resource leaves the previous thumbnail in place.
        Sprite sprite = Resources.Load<Sprite>(id);
        if (sprite != null)
        {
            this.thumbnailImage.sprite = sprite;
        }

        this.itemNameText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Shop.Goods." + id);
        string textColor = SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Shop.Goods." + id + ".Content");

        // Wraps every parenthesized part of the description in a rich-text color tag: "(x)"
        // becomes "<color=#00FF00>(x)</color>".
        textColor = textColor.Replace("(", "<color=#00FF00>(");
        textColor = textColor.Replace(")", ")</color>");

        this.contentText.text = textColor;

        // Cash prices go in the plain text field and other currencies in the icon field, with
        // exactly one of the two active.
        if (this.isCashItem)
        {
            this.priceTextWithIcon.gameObject.SetActive(false);
            this.priceText.gameObject.SetActive(true);
            this.priceText.text = price;
        }
        else
        {
            this.priceText.gameObject.SetActive(false);
            this.priceTextWithIcon.gameObject.SetActive(true);
            this.priceTextWithIcon.text = price;
        }
    }

    public void OnPurchaseButton()
    {
        FindObjectOfType<UIPopupShop>().OnPurchaseGoods(this.goodsId, this.isCashItem);
    }

}
