using System;

/// <summary>
/// The increase and decrease fields scale by a multiplier applied elsewhere. For example, a
/// multiplier of 20 times PowerIncrease adds that much power.
/// </summary>
[Serializable]
public class SkillModel : ModelBase
{
	/// <summary>
	/// 인게임 스킬 이름.
	/// </summary>
	public string Id;

	/// <summary>
	/// 마비/치료/이중사격 같은 스킬 타입 
	/// </summary>
	public SkillType Type;

	/// <summary>
	/// 스킬 파워 값.
	/// </summary>
	public float Power;

	/// <summary>
	/// 스킬 파워 증가. ex) x * 20 만큼 스킬 데미지 증가.
	/// </summary>
	public float PowerIncrease;

	/// <summary>
	/// 스킬 쿨다운 시간(s). '이중사격' 등에서 n 초 스킬 발동 대기시간.
	/// </summary>
	public float CoolTime;

	/// <summary>
	/// 쿨타임 감소 값. ex) x * 20 만큼 스킬 쿨다운 감소
	/// </summary>
	public float CoolTimeDecrease;

	/// <summary>
	/// 스킬 지속 시간. (ex. 마비 5초, 이중사격 5초)
	/// </summary>
	public float OnTime;

	/// <summary>
	/// 스킬 지속시간 증가(초). x * 20 만큼 스킬 지속시간 증가
	/// </summary>
	public float OnTimeIncrease;

	/// <summary>
	/// 성급리셋하면 스킬 초기화(쿨타임 리셋) 여부
	/// </summary>
	public bool IgnoreWhenStarUp = false;
}
