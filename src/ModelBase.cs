using System;
using UnityEngine;

/// <summary>
/// 서버와 연동되는 데이터는 반드시 이 모델이 상속받아야 합니다.
/// 상속해두시면, 서버쪽으로 데이터 입력/업데이트 하실 때 간편합니다. 
/// 사용법: 예를들어 luaPacketInfoModel붙은 testModel이 있다고 가정.
/// testModel test = new testModel();
/// string jsonModel = test.ToJson();  // 현재 모델 데이터를 스트링으로 Json형식으로 변환
/// test = test.FromJson(jsonModel)    // json 데이터를 모델로 변환
/// json 형식으로 저장해두실 떄나 모델 부분에 related 관련 멤버 변수가 필요하면 미리 정의해두세요.
/// </summary>
[Serializable]
public class ModelBase
{
	/// <summary>
	/// Only public or SerializeField fields of the runtime type are written; properties and
	/// NonSerialized fields are skipped.
	/// </summary>
	public string ToJson()
	{
	    return JsonUtility.ToJson(this);
	}

	/// <summary>
	/// This overwrites this instance in place and returns it. Keys missing from the JSON leave the
	/// current values unchanged, so reusing an instance can keep stale data.
	/// </summary>
	public ModelBase FromJson(string json)
	{
	    JsonUtility.FromJsonOverwrite(json, this);
	    return this;
	}
}
