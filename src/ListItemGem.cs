using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// GPT 상점 어답터에 적용되는 엔트리 뷰 클래스
/// </summary>
public class ListItemGem : MonoBehaviour
{
    /// <summary>
    /// gpt 식별자
    /// </summary>
    private string goodsId;

    /// <summary>
    /// 인앱 결제 플래그
    /// </summary>
    private bool isCashItem;

    /// <summary>
    /// gpt 이름 텍스트
    /// </summary>
    [SerializeField]
    private Text itemNameText;

    /// <summary>
    /// 가격 텍스트
    /// </summary>
    [SerializeField]
    private Text priceText;

    /// <summary>
    /// 갯수 텍스트
    /// </summary>
    [SerializeField]
    private Text contentText;

    /// <summary>
    /// gpt 이미지
    /// </summary>
    [SerializeField]
    private Image thumbnailImage;

    /// <summary>
    /// 구매버튼 트랜스폼
    /// </summary>
    [SerializeField]
    private Transform purchaseButton;

    /// <summary>
    /// 광고 버튼 트랜스폼
    /// </summary>
    [SerializeField]
    private Transform adButton;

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

        if (id.Contains("free"))
        {
            // Free goods show only the ad button, paid goods only the purchase button; the other
            // button is never reactivated here.
            purchaseButton.gameObject.SetActive(false);
            adButton.gameObject.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("UI.Shop.Goods." + id + ".button");
        }
        else
        {
            adButton.gameObject.SetActive(false);
        }

        if (priceType == GoodsPriceType.CASH)
        {
            isCashItem = true;
        }
        else
        {
            isCashItem = false;
        }

        // The goods id is also the Resources sprite name; a missing sprite keeps the previous one.
        var texture = Resources.Load<Sprite>(id);

        if (texture != null)
            thumbnailImage.sprite = texture;

        itemNameText.text = LanguageManager.Instance.GetTextValue("UI.Shop.Goods." + id);
        priceText.text = price;
        contentText.text = LanguageManager.Instance.GetTextValue("UI.Shop.Goods." + id + ".Content");
    }

    /// <summary>
    /// 구매버튼 클릭시 동작하는 메소드
    /// </summary>
    public void OnPurchaseButton()
    {
        FindObjectOfType<UIPopupShop>().OnPurchaseGoods(goodsId, isCashItem);
    }

    /// <summary>
    /// 광고버튼 클릭시 동작하는 메소드
    /// </summary>
    public void OnAdButton()
    {
        FindObjectOfType<UIPopupShop>().OnAd();
    }
}
