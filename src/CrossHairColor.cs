/*
 * Sets the Graphic on this object and on every child, inactive ones included, to either the normal
 * or the aiming colour from the inspector.
 */
using UnityEngine;
using UnityEngine.UI;

public class CrossHairColor : MonoBehaviour
{
    [SerializeField]
    private Color normalColor = Color.white;
    [SerializeField]
    private Color aimingColor = Color.red;

    public void SetAimingColor()
    {
        SetColor(aimingColor);
    }

    public void SetNormalColor()
    {
        SetColor(normalColor);
    }

    private void SetColor(Color color)
    {
        foreach (Graphic graphic in GetComponentsInChildren<Graphic>(true))
        {
            graphic.color = color;
        }
    }
}
