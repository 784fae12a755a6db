using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The time fields are floats, while InventoryModel stores end times as doubles. Converting between
/// them can lose precision on large timestamps.
/// </summary>
[Serializable]
public class SubscriptionPackageModel : ModelBase 
{
    public string Id;                        // 패키지 고유ID (상단 배너/하단배너)
    public string PackageName;               // 패키지 이름
    public bool IsSpecial;                   // special tag 붙일꺼냐 말꺼냐
    public bool IsNew;                       // new tag 붙일꺼냐 말꺼냐
    public bool IsAvailable;                 // 패키지 진열이냐 아니냐.
    public string Price;                     // string으로 보이는 가격.


    public int GemReward;                    // 젬 얼마?
    public int DailyGemReward;               // 일일 젬 얼마?
    public int DailyGoldReward;            // 일일 골드 얼마?
    public float UnlimitedRespawnTime;      // 무한 부활 시간
    public float GoldBoosterTime;          // 골드 부스터 시간
    public float FigureBoosterTime;        // 조각 부스터 시간.
    public float RemovingAdsTime;          // 광고 제거 시간;

    public string SubscriptionItemId;   // 패키지에 포함된 서브스크립션 ID
    /// <summary>
    /// Period is counted in days.
    /// </summary>
    public float Period;                // 유료기간 (by Day)

    public float PackageValue;          //패키지 가치

    public List<string> BackgroundImages; // 구독 배경 이미지 패스(가로:900, 세로 :255)
    /// <summary>
    /// The sprites are filled at runtime from BackgroundImages, as in PackageModel.
    /// </summary>
    public List<Sprite> BackgroundImageSprites;
}
