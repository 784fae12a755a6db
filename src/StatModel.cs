using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fields marked NonSerialized are per-match data and are not saved by ToJson.
/// </summary>
[Serializable]
public class StatModel : ModelBase
{
    public string CharacterId;                               //캐릭터 ID 
    public int CharacterLevel                      =  0;     //캐릭터 레벨
    public double PlayTime                         =  0;     //게임 최종 플레이 타임
    public int KillCount                           =  0;     //킬 갯수
    public int TotalKillCount                      =  0;     //캐릭터 통합 플레이 킬갯수
    public int DeathCount                          =  0;     //죽은 갯수
    public int TotalDeathCount                     =  0;     //캐릭터 통합 플레이 죽은 갯수
    public int AssistCount                         =  0;     //어시스트 갯수
    public int Score                               =  0;     //점수
    public int IngameBestScore                     =  0;     //인게임 최고 점수
    public int IngameTotalScore                    =  0;     //캐릭터 통합 점수
    public int Rank                                =  0;     //잠시 보류... 어케 쓰는건지..ㅋㅋㅋ
    /// <summary>
    /// Star runs from 0 to 3 and is not saved.
    /// </summary>
    [NonSerialized]
    public int Star                                =  0;     //게임에서 변신을 몇번했는지..(0~3까지) ex) 성장 없이 앞라인으로만 갈경우 3
                                                             //대쉬 쉐도우3 레벨업 전장 진입시 2(쉐이크풀)

    [NonSerialized]
    public int GoldAcquireFromRank                 =  0;     //게임의 랭킹으로 인해 획득한 골드
    /// <summary>
    /// Rank, bead and multikill gold are match-only, while kill gold below is marked SerializeField
    /// and so is saved.
    /// </summary>
    [NonSerialized]
    public int GoldAcquireFromBead                 =  0;     //구슬을 얻어서 획득한 골드.
    [NonSerialized]
    public int GoldAcquireFromMultikill            =  0;     //멀티킬로 획득한 골드.
    /// <summary>
    /// SerializeField has no effect on a public field, so this would be serialized anyway.
    /// </summary>
    [SerializeField]
    public int GoldAcquireFromKill                 =  0;     //기본으로 받는 킬로 획득한 골드.

    /// <summary>
    /// After a FromJson into a new instance this stays an empty list, never null, because of its
    /// initializer.
    /// </summary>
    [NonSerialized]
    public List<DebrisModel> CollectedDebrisList   = new List<DebrisModel>();//캐릭터가 수집한 조각 리스트
    /// <summary>
    /// The Total and Outgame fields accumulate across games, while KillCount, DeathCount and Score
    /// hold a single match.
    /// </summary>
    public int PlayCount                           =  0;     //캐릭터 통합 게임 플레이 횟수
    public int OutgameTotalScore                   =  0;     //캐릭터 통합 최종 결과 점수
    public int OutgameBestScore                    =  0;     //캐릭터 통합 중 최고기록
    public int BestRank                            =  0;     //게임 베스트 랭킹(랭킹과는 다름.)
}
