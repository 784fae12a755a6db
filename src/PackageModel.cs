using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// 상점 패키지(또는 상하단배너)에 보여줄 내용을 정의한 모델입니다. 즉 상점에 보이는 상품 형태 ui는 이 모델로 정의됩니다.
/// </summary>   
[Serializable]
public class PackageModel : ModelBase
{
    /// <summary>
    /// Id must be unique across packages, since purchases are recorded by string in
    /// InventoryModel.PurchasedNormalPackageList.
    /// </summary>
    public string Id;                        // 패키지 고유ID (상단 배너/하단배너)
    public string PackageName;               // 패키지 이름
    public bool IsSpecial;                   // special tag 붙일꺼냐 말꺼냐
    public bool IsNew;                       // new tag 붙일꺼냐 말꺼냐
    public bool IsAvailable;                 // 패키지 진열이냐 아니냐.
    /// <summary>
    /// Price is display text only and is never parsed here, so it can carry a currency symbol.
    /// </summary>
    public string Price;                     // string으로 보이는 가격.

    public bool IsRemovingAds;               // 광고 제거 여부. true이면 광고 제거 형태. false면 광고제거 상품

    public int GemReward;                    // 젬 얼마?
    public int DailyGemReward;               // 일일 젬 얼마?
    public int GoldReward;                   // 골드 얼마?
    public int GoldBoosterReward;            // 골드 부스터 몇개?
    public int FigureBoosterReward;          // 피규어 부스터 몇개?
    public List<DebrisModel> DebrisRewards;  // 대체 캐릭터(파편) 얼마?
    public List<string> UnlockCharacterIdList;    // 해당캐릭터 언락
    /// <summary>
    /// PackageValue is a float, so comparisons between packages should allow for rounding.
    /// </summary>
    public float PackageValue;               // 패키지 가치

    public bool IsLimitedTimePackage;        // 기간 한정인가요?
    /// <summary>
    /// SaleEndTime is only meaningful when IsLimitedTimePackage is true, and it must use the same
    /// time base as the inventory end times.
    /// </summary>
    public double SaleEndTime;               // 판매 마감 시간. (이 시각 전까지만 구매 가능)

    public List<string> BackgroundImages;            // 배너 광고 배경 이미지 리스트 (가로:900, 세로 :255)
    /// <summary>
    /// Sprite references do not round-trip through JSON as asset data, so this list must be filled
    /// at runtime from BackgroundImages.
    /// </summary>
    public List<Sprite> BackgroundImageSprites;

    public PackageModel() : base()
    {

    }
}
