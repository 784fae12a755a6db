using System.Collections.Generic;
using System.Linq;
using SmartLocalization;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

/// <summary>
/// 가챠 상점 리스트의 엔트리 한개를 나타내는 뷰 클래스
/// </summary>

public class ListItemFigureShop : MonoBehaviour
{
    /// <summary>
    /// 상점 엔트리 식별자
    /// </summary>
    private string myFigureShopId;

    /// <summary>
    /// 피겨의 갯수
    /// </summary>
    private int figureCount;

    /// <summary>
    /// 가격
    /// </summary>
    private int price;

    /// <summary>
    /// 현재 가챠의 결제 수단
    /// </summary>
    private PaymentMethodType currentPurchasePaymentMethod;

    /// <summary>
    /// 현재 가챠의 무료 오픈 쿨타임
    /// </summary>
    private double currentFreePurchasePeriod;

    /// <summary>
    /// 품절 표시 표시용 트랜스폼
    /// </summary>
    [SerializeField]
    private Transform soldOutDisplay;

    /// <summary>
    /// 무료 가챠의 알림 아이콘
    /// </summary>
    [SerializeField]
    private Image alertIcon;

    /// <summary>
    /// 캐릭터 이름 텍스트
    /// </summary>
    [SerializeField]
    private Text itemNameText;

    /// <summary>
    /// 포함된 캐릭터 갯수 텍스트
    /// </summary>
    [SerializeField]
    private Text descText;

    /// <summary>
    /// 피겨의 가격 텍스트
    /// </summary>
    [SerializeField]
    private Text priceText;

    /// <summary>
    /// 피겨의 가격 텍스트(아이콘 버튼 버전)
    /// </summary>
    [SerializeField]
    private Text priceTextWithIcon;

    /// <summary>
    /// 상점 엔트리의 서브 이미지
    /// </summary>
    [SerializeField]
    private Image thumbnailImage;
    
    /// <summary>
    /// 상점 엔트리의 등급 이미지
    /// </summary>
    [SerializeField]
    private Image gradeImage;

    /// <summary>
    /// 상점 엔트리의 등급 이미지 리스트
    /// </summary>
    [SerializeField]
    private List<Sprite> gradeImageList;

    /// <summary>
    /// 가챠 버튼에 보이는 결제 수단 아이콘 이미지
    /// </summary>
    [SerializeField]
    private Image buttonIconImage;

    /// <summary>
    /// 버튼에 보이는 결제 수단 아이콘 이미지들
    /// </summary>
    [SerializeField]
    private List<Sprite> buttonIconImageList;

    /// <summary>
    /// 가챠 구매 버튼(아이콘 버전)
    /// </summary>
    [SerializeField]
    private GameObject iconButton;
    
    /// <summary>
    /// 가챠 구매 버튼(돈 표시 버전)
    /// </summary>
    [SerializeField]
    private GameObject button;

    /// <summary>
    /// 가챠 쿨타임 바
    /// </summary>
    [SerializeField]
    private Slider silderBar;

    /// <summary>
    /// 가챠 쿨타임 표시 텍스트
    /// </summary>
    [SerializeField]
    private Text silderText;

    /// <summary>
    /// 매 프레임 작업을 수행하는 Update 메소드
    /// </summary>
    private void Update()
    {
        // Runs every frame, so the countdown text and the bar follow the clock with no separate
        // timer; entries that are not free return at once.
        UpdateFreePurchaseCoolTime();
    }

    /// <summary>
    /// 무료 구매의 남은 시간을 업데이트 하는 메소드
    /// </summary>
    private void UpdateFreePurchaseCoolTime()
    {
        if (currentPurchasePaymentMethod != PaymentMethodType.FREE) return;

        // Seconds since 1970 on the local clock, compared with LastOpenTime from the inventory;
        // both must use the same epoch and units or the cooldown is skewed.
        var time = System.DateTime.Now.ToLocalTime() -
                   new System.DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();

        var subtract = time.TotalSeconds - ServerNetworkManager.Instance.UserInventory.LastOpenTime;

        // Once the elapsed time reaches the period the open button replaces the bar; with a period
        // of 0 this is true at once.
        if (subtract >= currentFreePurchasePeriod)
        {
            if (silderBar.gameObject.GetActive()) silderBar.gameObject.SetActive(false);
            button.gameObject.SetActive(true);

            alertIcon.enabled = true;
            priceText.text = LanguageManager.Instance.GetTextValue("UI.Shop.Gacha.open");
        }
        else
        {
            if(button.gameObject.GetActive()) button.gameObject.SetActive(false);
            silderBar.gameObject.SetActive(true);

            alertIcon.enabled = false;
            // Remaining time, e.g. a 14400 s period and 3725 s elapsed leave 10675 s, shown as
            // 02:57:55.
            var restTime = (float) (currentFreePurchasePeriod - subtract);
            // Fraction of the cooldown already passed, clamped so that clock drift cannot push the
            // bar outside 0..1.
            silderBar.value = Mathf.Clamp01((float) (subtract / currentFreePurchasePeriod));

            // Splits the remaining seconds into hours, minutes and seconds; the hours are not
            // wrapped at 24.
            var hours = Mathf.FloorToInt(restTime / 3600);
            var restOfHour = restTime - hours * 3600;
            var minutes = Mathf.FloorToInt(restOfHour / 60);
            var seconds = Mathf.FloorToInt(restOfHour - minutes * 60);

            var hoursText = hours.ToString();
            var minutesText = minutes.ToString();
            var secondsText = seconds.ToString();

            // Zero-pads each part to two digits so the text keeps the HH:MM:SS shape.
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
    /// 리스트 엔트리 데이터를 업데이트 하는 메소드
    /// </summary>
    /// <param name="myFigureShopId">상점 엔트리 식별자</param>
    /// <param name="isSoldOut">앤트리 판매 여부</param>
    /// <param name="figureId">피겨 식별자</param>
    /// <param name="paymentMethodType">결제 수단</param>
    /// <param name="count">피겨 갯수</param>
    /// <param name="price">가격</param>
    /// <param name="openPeriod">오픈 쿨타임(초 단위)</param>
    public void UpdateEntity(string myFigureShopId, string figureId, bool isSoldOut, PaymentMethodType paymentMethodType, int count, int price, float openPeriod)
    {
        // A sold-out entry returns here, leaving its id, price and payment method as they were,
        // and so a free entry keeps its countdown running.
        if (isSoldOut)
        {
            soldOutDisplay.gameObject.SetActive(true);
            return;
        }
        soldOutDisplay.gameObject.SetActive(false);

        this.myFigureShopId = myFigureShopId;

        figureCount = count;
        currentPurchasePaymentMethod = paymentMethodType;
        currentFreePurchasePeriod = openPeriod;

        itemNameText.text = LanguageManager.Instance.GetTextValue("Hero.Name.First." + figureId);
        // Sprite names reuse the figure id without its first 10 characters, so ids shorter than
        // that throw here.
        var texture = Resources.Load<Sprite>("figure_" + figureId.Substring(10));

        if (texture != null)
            thumbnailImage.sprite = texture;

        var characterData = ServerNetworkManager.Instance.BalanceInfo.CharacterList.FirstOrDefault(n => n.Id == figureId);
        if (characterData != null)
        {
            // RankType is used as an index, so gradeImageList must be ordered by rank and hold one
            // sprite per rank.
            gradeImage.sprite = gradeImageList[(int)characterData.RankType];
        }

        if (paymentMethodType == PaymentMethodType.FREE)
        {
            // The free layout hides both buttons; the per-frame cooldown update then shows either
            // the bar or the open button.
            silderBar.gameObject.SetActive(false);
            button.gameObject.SetActive(false);
            iconButton.gameObject.SetActive(false);

            descText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Misc.figures"), count, LanguageManager.Instance.GetTextValue("Hero.Name.Last." + figureId));
        }
        else if (paymentMethodType == PaymentMethodType.GEM)
        {
            descText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Misc.figures"), count, LanguageManager.Instance.GetTextValue("Hero.Name.Last." + figureId));

            silderBar.gameObject.SetActive(false);
            button.gameObject.SetActive(false);
            // Icon order in buttonIconImageList: index 0 is gem, index 1 is gold.
            buttonIconImage.sprite = buttonIconImageList[0];
            iconButton.gameObject.SetActive(true);
            alertIcon.enabled = false;
            priceText.text = price.ToString();

            priceTextWithIcon.text = price.ToString();
            this.price = price;
        }
        else if (paymentMethodType == PaymentMethodType.GOLD)
        {
            descText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Misc.figures"), count, 
                LanguageManager.Instance.GetTextValue("Hero.Name.Last." + figureId));

            silderBar.gameObject.SetActive(false);
            button.gameObject.SetActive(false);
            buttonIconImage.sprite = buttonIconImageList[1];
            iconButton.gameObject.SetActive(true);
            alertIcon.enabled = false;

            priceText.text = price.ToString();

            priceTextWithIcon.text = price.ToString();

            this.price = price;
        }
    }

    /// <summary>
    /// 상점 엔트리의 구매 버튼을 눌렀을때 동작하는 메소드
    /// </summary>
    public void OnPurchaseButton()
    {
        // Free entries are unlocked by a rewarded ad; the loading canvas stays up until the ad
        // callback hides it.
        if (currentPurchasePaymentMethod == PaymentMethodType.FREE)
        {
            UIManager.Instance.ShowCanvas("Loading Canvas");
            InterstitialRewardedManager.Instance.ShowAds("free_purcahse_figure", OnShowFreePurchaseAds);
        }
        else if (currentPurchasePaymentMethod == PaymentMethodType.GOLD)
        {
            // Local balance check only, to show an alert before the shop popup is asked to buy.
            if (price > ServerNetworkManager.Instance.UserInventory.GoldCount)
            {
                UIManager.Instance.ShowAlertLocalized("UI.HeroInfo.not_enough_gold");
                return;
            }
            FindObjectOfType<UIPopupShop>().OnPurchaseFigure(myFigureShopId, false);
        }
        else if (currentPurchasePaymentMethod == PaymentMethodType.GEM)
        {
            if (price > ServerNetworkManager.Instance.UserInventory.GemCount)
            {
                UIManager.Instance.ShowAlertLocalized("UI.Shop.Gacha.not_enough_gem");
                return;
            }
            FindObjectOfType<UIPopupShop>().OnPurchaseFigure(myFigureShopId, false);
        }
        else
        {
            // Any other payment method goes to the shop popup with no balance check.
            FindObjectOfType<UIPopupShop>().OnPurchaseFigure(myFigureShopId, false);
        }
    }

    /// <summary>
    /// 무료 피겨 리롤의 광고를 보여주는 메소드
    /// </summary>
    private void OnShowFreePurchaseAds(ShowResult showResult)
    {
        // Hides the loading canvas first, whatever the result, so the screen is never left
        // blocked.
        UIManager.Instance.HideCanvas("Loading Canvas");
        switch (showResult)
        {
            case ShowResult.Finished:
                // The second argument marks this purchase as the ad-rewarded free one.
                FindObjectOfType<UIPopupShop>().OnPurchaseFigure(myFigureShopId, true);
                break;

            case ShowResult.Failed:
            // Any result other than Finished, skipped included, grants nothing.
            default:
                UIManager.Instance.ShowAlertLocalized("UI.Message.no_ad_avail");
                break;
        }
    }
}
