using System;
using System.Collections.Generic;

/// <summary>
/// Every field is public so Unity's JsonUtility serializes it through ModelBase.ToJson; a renamed
/// field drops its saved value on the next FromJson.
/// </summary>
[Serializable]
public class InventoryModel : ModelBase
{
    //=== Pass & Booster (일정 시간동안 재화 획득시 x2 적용 되는 무엇인가)===
    public double VIPPassEndTime;            //광고 보고 획득
    public double PremiumPassEndTime;        //레벨업시 획득
    public double BasicPassEndTime;          //누구나 자동으로 갖고 있는
    public double GoldBoosterEndTime;        //인게임 획득 골드 x2
    public double FigureBoosterEndTime;      //인게임 획득 조각 x2
    public double InfiniteRespawnEndTime;    //무한 부활
    public double RemoveAdsEndTime;          //광고 제거

    //=== Reset ticket ===
    public int StatResetTicket;              //스탯 초기화권
    public int RespawnTicket;                //부활권
    public int FreeRespawnTicket;            //ui에는 보이지 않지만 내부적으로 주기적으로 갯수를 채워주는 부활권(?)

    public bool isVIPMemberEver;             //VIP여부(혜택 제공여부 판단)

    //=== Inventory ===
    public int GemCount;                     //보석
    public int GoldCount;                    //골드
    public int TotalGoldCount;               //지금까지 획득한 총 골드량. 이벤트 경험치 계산에 사용된다.
    public int FriendPoint;                  //친선전 포인트

    //상자(광고 무료상자, gem무료상자, gem구매상자)의 오픈 기록.
    public double LastFreeGemOpenTime;
    public double LastOpenTime;

    public QuestModel CurrentQuest;
    public bool IsAvailableQuestTimeShorten; //5분동안 광고(2.5배 보상), 버튼 누르면 광고 1분 진행(x2.5보상, x1보상)
    public bool IsQuestActive;               //미션 완료 여부
    public double NextQuestReceiveTime;      //다음 미션(요일미션) 받는 시기
    public double CurrentQuestGetTime;       //현재 퀘스트 받은 시간(다음날 미션이 있는지 없는지 체크할 때 사용된다)
    public double LastQuestRewardGetTime;    //마지막으로 보상을 받은 시점(그 날 미션이 있는지 없는지 체크할 때 사용된다)

    /// <summary>
    /// Slot count and PurchasedCharacterList are separate fields, so code that opens a slot has to
    /// keep the two consistent itself.
    /// </summary>
    public int CharacterSlotSize;              //오픈된 슬롯수.(오우거를 통해서 슬롯을 오픈하면 1씩 증가한다)
    /// <summary>
    /// JsonUtility serializes these lists in place, and a null list is written out as empty.
    /// </summary>
    public List<string> PurchasedNormalPackageList;
    public List<CharacterInstanceModel> PurchasedCharacterList;   //보유한 캐릭터.
    public List<DebrisModel> OwnedDebrisList;         //보유한 파편 리스트

    //피규어 상점 관련.
    public double NextRefreshFigureShopTime;
    public List<MyFigureShopModel> MyFigureShopList;

    /// <summary>
    /// An empty constructor keeps the type creatable by JsonUtility and by FromJson callers that
    /// overwrite an existing instance.
    /// </summary>
    public InventoryModel()
    {
    }
}
