/*
 * Configures the on-screen joystick once at start from the screen's aspect ratio and the
 * joystick-lock option.
 */
using UnityEngine;

public class AdjustJoystick : MonoBehaviour
{
	public UltimateJoystick joystick;

	private void Start()
	{
		// Ratios below 1.7 take the compact settings; for example 1024x768 gives 1.33, while
		// 1920x1080 gives about 1.78.
		if ((float)Screen.width / (float)Screen.height < 1.7f)
		{
			joystick.joystickSize = 2;
			joystick.radiusModifier = 4.5f;
			joystick.customSpacing_X = 3f;
			joystick.customSpacing_Y = 4f;
		}
		else
		{
			joystick.joystickSize = 3;
			joystick.radiusModifier = 4.5f;
			joystick.customSpacing_X = 9f;
			joystick.customSpacing_Y = 16f;
		}

		joystick.dynamicPositioning = !OptionManager.Instance.IsJoystickLocked;
	}
}
