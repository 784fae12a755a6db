using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Carries only the flag index for whoever reads the list.
/// </summary>
public class ListItemFlag : MonoBehaviour
{
    // 국기 스프라이트 인덱스.
    public int flagIdx;
}
