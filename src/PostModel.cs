using System;
using UnityEngine;
using LitJson;

/// <summary>
/// LitJson is imported, but serialization still goes through ModelBase's JsonUtility methods.
/// </summary>
[Serializable]
public class PostModel : ModelBase
{	
    public string UUId;
    public string ItemCode;             // 아이템 코드.(아이템 ID)
    public int ItemCount;               // 아이템 갯수.
    /// <summary>
    /// As a float, the value loses precision for large epoch-second values. For example, near 1.7e9
    /// adjacent floats are 128 apart.
    /// </summary>
    public float ExpiredTime;           // 우편 발송일자
    public string Message;
}
