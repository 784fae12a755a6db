using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The whole user record is saved through ModelBase.ToJson, and any field renamed here resets on
/// the next load.
/// </summary>
[Serializable]
public class UserModel : ModelBase
{	
	public string UniqueId;                         //유저 고유 ID
	public string FaceBookId;                       //페이스북 ID
	/// <summary>
	/// A value of 0 means no season has been recorded.
	/// </summary>
	public int LastParticipatedSeason;              //마지막으로 참여한 시즌 번호. 일단 이걸 넣어두면, 서버에서 별다른 처리 없이 주간 랭킹 리셋을 한번 넣어주는 용도. (이 컬럼이 0일때는 아무 처리도 안함. 상점 보상을 가져올 때  n주차 숫자이면 미리 정의되어있는 주간 컬럼 리셋하고, 이 데이터 없으면 서버에서 알아서 다른 방식으로 리셋 처리를 해야함.)
	public int Level;                               //유저 플레이어 레벨
	public int Exp;                                 //레벨 경험치
	public string Nickname;                         //닉네임
	public int FlagIndex;                           //깃발(?)-> 닉네임 뒤에 깃발이 붙었던데 어디에 쓰는건지 좀...
	/// <summary>
	/// This list holds one StatModel per character, and each item's NonSerialized fields are
	/// dropped when saving.
	/// </summary>
	public List<StatModel> CharacterStatList;       //캐릭터 스탯

	/// <summary>
	/// Fields default to false or 0 when absent, so a record with no key counts as not agreed.
	/// </summary>
	public bool isAgreeGDPR;                        //유럽에서 GDPR로 인해 팝업 동의를 했는지

	public int newbieRoomProgress;//새내기 진행 상황
	public int playCountForAds;  //광고 보여주기용 카운트

	public int trophyCount;                   // 트로피 갯수(ui에 보이는)
}
