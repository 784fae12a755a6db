// Stand-in for the Ultimate Joystick asset: an on-screen joystick whose layout settings are held,
// and whose axes, by joystick name, are the engine's Input axes "<name>.Horizontal" and
// "<name>.Vertical" (the start's "axis" command sets them); it is held while either is not zero.
using UnityEngine;

public class UltimateJoystick : MonoBehaviour
{
    public float joystickSize = 2.5f;
    public float radiusModifier = 4.5f;
    public float customSpacing_X = 5f;
    public float customSpacing_Y = 20f;
    public bool dynamicPositioning;

    private static string HorizontalAxisOf(string joystickName)
    {
        return joystickName + ".Horizontal";
    }

    private static string VerticalAxisOf(string joystickName)
    {
        return joystickName + ".Vertical";
    }

    public static float GetHorizontalAxis(string joystickName)
    {
        return Input.GetAxis(HorizontalAxisOf(joystickName));
    }

    public static float GetVerticalAxis(string joystickName)
    {
        return Input.GetAxis(VerticalAxisOf(joystickName));
    }

    public static bool GetJoystickState(string joystickName)
    {
        return GetHorizontalAxis(joystickName) != 0f || GetVerticalAxis(joystickName) != 0f;
    }
}
