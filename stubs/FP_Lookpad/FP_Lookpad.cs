// Stand-in for the FP_Lookpad touch area of a first-person input kit: the swipe on it is the
// engine's Input axes "Lookpad.Horizontal" and "Lookpad.Vertical" (the start's "axis" command).
using UnityEngine;

public class FP_Lookpad : MonoBehaviour
{
    private const string HorizontalAxis = "Lookpad.Horizontal";
    private const string VerticalAxis = "Lookpad.Vertical";

    public Vector2 LookInput()
    {
        if (!isActiveAndEnabled)
            return Vector2.zero;
        return new Vector2(Input.GetAxis(HorizontalAxis), Input.GetAxis(VerticalAxis));
    }
}
