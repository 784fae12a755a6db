/*
 * Draws one gacha shop entry and starts a draw when the player presses its button. UpdateEntity
 * stores the entry id, payment method, price and free cooldown, and sets up the widgets for that
 * method. For FREE entries, Update then decides every frame whether to show the open button or a
 * countdown bar. The purchase click either checks the gem balance or plays a rewarded ad first,
 * then hands the id to the shop popup's OnGacha.
 */
using System.Linq;
using SmartLocalization;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

/// <summary>
/// 가챠 상점 리스트의 엔트리 한개를 나타내는 뷰 클래스
/// </summary>
public class ListItemGacha : MonoBehaviour
{
    /// <summary>
    /// 피겨 식별자
    /// </summary>
    private string gachaId;

    /// <summary>
    /// 현재 가챠의 결제 수단
    /// </summary>
    private PaymentMethodType currentGachaPaymentMethod;

    /// <summary>
    /// 현재 가챠의 무료 오픈 쿨타임
    /// </summary>
    private double currentGachaOpenPeriod;

    /// <summary>
    /// 무료 가챠의 알림 아이콘
    /// </summary>
    [SerializeField]
    private Image alertIcon;

    /// <summary>
    /// 가챠 박스 이름 텍스트
    /// </summary>
    [SerializeField]
    private Text itemNameText;

    /// <summary>
    /// 가챠 박스 설명 텍스트
    /// </summary>
    [SerializeField]
    private Text descText;

    /// <summary>
    /// 가챠 박스 가격텍스트
    /// </summary>
    [SerializeField]
    private Text priceText;

    /// <summary>
    /// 가챠 박스 가격텍스트(아이콘 버튼)
    /// </summary>
    [SerializeField]
    private Text priceTextWithIcon;

    /// <summary>
    /// 가챠 박스 이미지
    /// </summary>
    [SerializeField]
    private Image thumbnailImage;

    /// <summary>
    /// 가챠 버튼(아이콘 버전)
    /// </summary>
    [SerializeField]
    private GameObject iconButton;
    
    /// <summary>
    /// 가챠 버튼(텍스트 버전)
    /// </summary>
    [SerializeField]
    private GameObject button;

    /// <summary>
    /// 우정포인트인 경우 포인트 진행바
    /// </summary>
    [SerializeField]
    private Slider silderBar;

    /// <summary>
    /// 우정포인트인 경우 포인트 텍스트
    /// </summary>
    [SerializeField]
    private Text silderText;

    /// <summary>
    /// 가격
    /// </summary>
    private int price;

    /// <summary>
    /// 매 프레임 수행하는 프레임 메소드
    /// </summary>
    private void Update()
    {
        UpdateFreeGachaCoolTime();
    }

    /// <summary>
    /// 가챠의 결제 수단이 무료인 경우의 쿨타임을 구현하는 메소드
    /// </summary>
    private void UpdateFreeGachaCoolTime()
    {
        // Only FREE entries have a cooldown, so GEM and FRIEND_POINT entries keep the widgets
        // UpdateEntity chose.
        if (currentGachaPaymentMethod != PaymentMethodType.FREE) return;

        // Both sides are turned into local time, so the difference is the current time in seconds
        // since the Unix epoch, on the same scale as LastOpenTime.
        var time = System.DateTime.Now.ToLocalTime() - 
                   new System.DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();

        // Seconds since the last free open, which is shared by the player's inventory rather than
        // kept per entry.
        var subtract = time.TotalSeconds - ServerNetworkManager.Instance.UserInventory.LastOpenTime;

        // Once the elapsed time reaches the period, the free open becomes available and the alert
        // icon turns on.
        if (subtract >= currentGachaOpenPeriod)
        {
            if (silderBar.gameObject.GetActive()) silderBar.gameObject.SetActive(false);
            button.gameObject.SetActive(true);

            alertIcon.enabled = true;
            priceText.text = (LanguageManager.Instance.GetTextValue("UI.Shop.Gacha.open"));
        }
        else
        {
            if (button.gameObject.GetActive()) button.gameObject.SetActive(false);
            silderBar.gameObject.SetActive(true);

            alertIcon.enabled = false;
            // Example: with a period of 14400 and 5000 seconds elapsed, restTime is 9400 and the
            // bar is about 0.347 full.
            var restTime = (float) (currentGachaOpenPeriod - subtract);
            silderBar.value = Mathf.Clamp01((float) (subtract / currentGachaOpenPeriod));

            // Splits restTime into h:m:s, so 9400 gives 2 hours, 2200 seconds left over, 36
            // minutes and 40 seconds.
            var hours = Mathf.FloorToInt(restTime / 3600);
            var restOfHour = restTime - hours * 3600;
            var minutes = Mathf.FloorToInt(restOfHour / 60);
            var seconds = Mathf.FloorToInt(restOfHour - minutes * 60);

            var hoursText = hours.ToString();
            var minutesText = minutes.ToString();
            var secondsText = seconds.ToString();

            // Pads each part to two digits, so 9400 seconds is shown as "02:36:40".
            if (hours < 10)
            {
                hoursText = "0" + hours;
            }

            if (minutes < 10)
            {
                minutesText = "0" + minutes;
            }

            if (seconds < 10)
            {
                secondsText = "0" + seconds;
            }

            silderText.text = hoursText + ":" + minutesText + ":" + secondsText;
        }
    }

    /// <summary>
    /// 가챠 상점 아이템의 데이터를 업데이트 하는 메소드
    /// </summary>
    /// <param name="id">가챠 식별자</param>
    /// <param name="paymentMethodType">결제 수단</param>
    /// <param name="price">가격</param>
    /// <param name="openPeriod">무료 가챠 오픈 쿨타임</param>
    public void UpdateEntity(string id, PaymentMethodType paymentMethodType, int price, float openPeriod)
    {
        // These fields are read later by Update, OnGachaButton, OnGachaInfoButton and the ad
        // callback.
        this.gachaId = id;
        currentGachaPaymentMethod = paymentMethodType;
        currentGachaOpenPeriod = openPeriod;
        itemNameText.text = LanguageManager.Instance.GetTextValue("UI.Shop.Gacha." + gachaId);
        // The gacha id is also used as the sprite path under Resources, and a missing sprite keeps
        // the current thumbnail.
        var texture = Resources.Load<Sprite>(id);
        if (texture != null)
            thumbnailImage.sprite = texture;

        // All buttons start hidden here, and the next Update call shows either the open button or
        // the countdown bar.
        if (paymentMethodType == PaymentMethodType.FREE)
        {
            silderBar.gameObject.SetActive(false);
            button.gameObject.SetActive(false);
            iconButton.gameObject.SetActive(false);
            descText.enabled = false;
        }
        else if (paymentMethodType == PaymentMethodType.GEM)
        {
            descText.enabled = false;
            silderBar.gameObject.SetActive(false);
            button.gameObject.SetActive(false);
            iconButton.gameObject.SetActive(true);
            alertIcon.enabled = false;
            priceText.text = price.ToString();

            priceTextWithIcon.text = price.ToString();

            // Only the GEM branch stores price, and OnGachaButton compares it with the gem
            // balance.
            this.price = price;
        }
        else if (paymentMethodType == PaymentMethodType.FRIEND_POINT)
        {
            alertIcon.enabled = false;
            descText.enabled = true;
            descText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Shop.Gacha.friend_point"),
                ServerNetworkManager.Instance.UserInventory.FriendPoint.ToString());

            // Shows the open button once the friend points cover the price, and otherwise a
            // progress bar.
            if (ServerNetworkManager.Instance.UserInventory.FriendPoint >= price)
            {
                silderBar.gameObject.SetActive(false);
                button.gameObject.SetActive(false);
                iconButton.gameObject.SetActive(true);
                priceTextWithIcon.text = LanguageManager.Instance.GetTextValue("UI.Shop.Gacha.open");
            }
            else
            {
                silderBar.gameObject.SetActive(true);
                button.gameObject.SetActive(false);
                iconButton.gameObject.SetActive(false);
                // Example: 30 points toward a price of 100 fills the bar to 0.3 and shows "30pt".
                silderBar.value = Mathf.Clamp01((float)ServerNetworkManager.Instance.UserInventory.FriendPoint / (float)price);
                silderText.text = ServerNetworkManager.Instance.UserInventory.FriendPoint.ToString() + "pt";
            }
        }
    }

    /// <summary>
    /// 가챠를 진행하는 함수
    /// </summary>
    public void OnGachaButton()
    {
        if (currentGachaPaymentMethod == PaymentMethodType.FREE)
        {
            // The loading canvas stays up until OnShowFreeGachaAds hides it.
            UIManager.Instance.ShowCanvas("Loading Canvas");
            InterstitialRewardedManager.Instance.ShowAds("free_gacha", OnShowFreeGachaAds);
        }
        else if (currentGachaPaymentMethod == PaymentMethodType.GEM)
        {
            // Stops before calling the popup when the price is more than the gems on hand.
            if (price > ServerNetworkManager.Instance.UserInventory.GemCount)
            {
                UIManager.Instance.ShowAlertLocalized("UI.Shop.Gacha.not_enough_gem");
                return;
            }
            FindObjectOfType<UIPopupShop>().OnGacha(gachaId);
        }
        else
        {
            // Non-FREE, non-GEM methods, FRIEND_POINT among them, go to the popup without a
            // balance check here.
            FindObjectOfType<UIPopupShop>().OnGacha(gachaId);
        }
    }

    /// <summary>
    /// 가챠 정보 보기
    /// </summary>
    public void OnGachaInfoButton()
    {
        var gachaBox = ServerNetworkManager.Instance.CatalogInfo.GachaList.FirstOrDefault(n => n.Id == gachaId).GachaBox;
        if (gachaBox != null)
        {
            // A box whose gem range is zero on both ends uses the gold-only message with three
            // arguments.
            if (gachaBox.MinGem == 0 && gachaBox.MaxGem == 0)
            {
                // The "{0:#,###0.#}" format groups thousands, so 12345 is shown as "12,345" in a
                // culture that uses a comma separator.
                UIManager.Instance.ShowAlert(string.Format(LanguageManager.Instance.GetTextValue("UI.Shop.Info.gacha_without_gem"), gachaBox.TotalDebrisCount, string.Format("{0:#,###0.#}", gachaBox.MinGold), string.Format("{0:#,###0.#}", gachaBox.MaxGold)));
                return;
            }
            UIManager.Instance.ShowAlert(string.Format(LanguageManager.Instance.GetTextValue("UI.Shop.Info.gacha_with_gem"), gachaBox.TotalDebrisCount, string.Format("{0:#,###0.#}", gachaBox.MinGem), string.Format("{0:#,###0.#}", gachaBox.MaxGem), string.Format("{0:#,###0.#}", gachaBox.MinGold), string.Format("{0:#,###0.#}", gachaBox.MaxGold)));
        }
    }

    /// <summary>
    /// 무료 가챠를 보여주는 광고
    /// </summary>
    private void OnShowFreeGachaAds(ShowResult showResult)
    {
        // Hides the loading canvas opened in OnGachaButton whatever the outcome.
        UIManager.Instance.HideCanvas("Loading Canvas");
        switch (showResult)
        {
            case ShowResult.Finished:
                // Only a completed ad grants the draw.
                FindObjectOfType<UIPopupShop>().OnGacha(gachaId);
                break;

            // Failed and every other result, such as a skipped ad, show the no-ad alert and grant
            // nothing.
            case ShowResult.Failed:
            default:
                UIManager.Instance.ShowAlertLocalized("UI.Message.no_ad_avail");
                break;
        }
    }
}
