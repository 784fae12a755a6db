using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns the camera's post effects on for the HIGH quality option (also when unset) and off for LOW.
/// </summary>
public class PostEffectController : MonoBehaviour
{
    [SerializeField]
    private List<Behaviour> postEffectList = new List<Behaviour>();

    public void InitializeAfterMapLoad()
    {
        bool isOn = OptionManager.Instance.PostEffectQualityMode != OptionManager.PostEffectQualityType.LOW;
        foreach (Behaviour postEffect in postEffectList)
        {
            if (postEffect != null)
            {
                postEffect.enabled = isOn;
            }
        }
    }
}
