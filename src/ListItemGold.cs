using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// 골드 상점 리스트에 사용되는 엔트리 클래스
/// </summary>
public class ListItemGold : MonoBehaviour
{
    /// <summary>
    /// 인앱상품 식별자
    /// </summary>
    private string goodsId;

    /// <summary>
    /// 인앱 결제 플래그
    /// </summary>
    private bool isCashItem;

    /// <summary>
    /// 인앱 상품 이름 텍스트
    /// </summary>
    [SerializeField]
    private Text itemNameText;

    /// <summary>
    /// 가격 텍스트
    /// </summary>
    [SerializeField]
    private Text priceText;

    /// <summary>
    /// 상품 갯수 텍스트
    /// </summary>
    [SerializeField]
    private Text contentText;

    /// <summary>
    /// 인앱 상품 섬네일 이미지
    /// </summary>
    [SerializeField]
    private Image thumbnailImage;

    /// <summary>
    /// 아이템 엔트리 업데이트 하는 메소드
    /// </summary>
    /// <param name="id">gpt 식별자</param>
    /// <param name="givingAmount">gpt 수량(선지급 포함)</param>
    /// <param name="priceType">가격 타입</param>
    /// <param name="price">가격</param>
    public void UpdateEntity(string id, int givingAmount, GoodsPriceType priceType, string price)
    {
        goodsId = id;

        if (priceType == GoodsPriceType.CASH)
        {
            isCashItem = true;
        }
        else
        {
            isCashItem = false;
        }

        var texture = Resources.Load<Sprite>(id);

        if (texture != null)
            thumbnailImage.sprite = texture;

        itemNameText.text = LanguageManager.Instance.GetTextValue("UI.Shop.Goods." + id);
        // The price string must hold an integer or int.Parse throws; it is shown with thousands
        // grouping, e.g. "15000" becomes 15,000.
        priceText.text = string.Format("{0:#,###0.#}", int.Parse(price));
        contentText.text = LanguageManager.Instance.GetTextValue("UI.Shop.Goods." + id + ".Content");
    }

    /// <summary>
    /// 구매 버튼 클릭시 동작하는 메소드
    /// </summary>
    public void OnPurchaseButton()
    {
        FindObjectOfType<UIPopupShop>().OnPurchaseGoods(goodsId, isCashItem);
    }
}
