using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    /// <summary>
    /// Feeds the axes and pressed state of the UltimateJoystick named joystickName into shared
    /// CrossPlatformInput axes and a button.
    /// </summary>
    public class UltimateJoystickToCrossPlatformInput : MonoBehaviour
    {
        [SerializeField] 
        private string joystickName = "Left";
        public string horizontalAxisName = "Horizontal";
        // The name given to the vertical axis for the cross platform input
        public string verticalAxisName = "Vertical";
        public string buttonName = "Fire";

        public enum AxisOption
        {
            // Options for which axes to use
            Both, // Use both
            OnlyHorizontal, // Only horizontal
            OnlyVertical // Only vertical
        }

        public AxisOption axesToUse = AxisOption.Both; // The value to store the axes to use

        bool m_UseX; // Toggle for using the x axis
        bool m_UseY; // Toggle for using the Y axis
        CrossPlatformInputManager.VirtualAxis m_HorizontalVirtualAxis; // Reference to the joystick in the cross platform input
        CrossPlatformInputManager.VirtualAxis m_VerticalVirtualAxis; // Reference to the joystick in the cross platform input
        CrossPlatformInputManager.VirtualButton m_Button;
        public bool useAsButton = false;


        void Update()
        {
            // The joystick is looked up by name every frame, so joystickName must match the name
            // the joystick uses.
            UpdateVirtualAxes(new Vector2(UltimateJoystick.GetHorizontalAxis(joystickName),UltimateJoystick.GetVerticalAxis(joystickName)));
            UpdateVirtualButton(UltimateJoystick.GetJoystickState(joystickName));
            
            // Update the joystick based on the Vector2 output of the Ultimate Joystick
        }


        /// <summary>
        /// Only the axes created in Awake are updated. An axis left unused stays null and is never
        /// touched.
        /// </summary>
        void UpdateVirtualAxes(Vector2 value)
        {
            var delta = value;
            if (m_UseX)
            {
                m_HorizontalVirtualAxis.Update(delta.x); // Update the x-axis
            }

            if (m_UseY)
            {
                m_VerticalVirtualAxis.Update(delta.y); // Update the Y-axis
            }
        }
        void UpdateVirtualButton(bool state)
        {
            // m_Button exists only if useAsButton was true in Awake, so this flag must not be
            // switched on later.
            if (useAsButton)
            {
                if (state)
                {
                    // Pressed is sent every frame while the joystick is held, and Released every
                    // frame after that.
                    m_Button.Pressed();
                }
                else if (!state)
                {
                    m_Button.Released();
                }
            }
        }

        void Awake()
        {
            // axesToUse is read only here. Changing it later does not change which axes exist.
            m_UseX = (axesToUse == AxisOption.Both || axesToUse == AxisOption.OnlyHorizontal); // Set the value of the toggle based on the dropdown menu item selected
            m_UseY = (axesToUse == AxisOption.Both || axesToUse == AxisOption.OnlyVertical); // Set the value of the toggle based on the dropdown menu item selected

            if (m_UseX) // If we are using the x-axis
            {
                m_HorizontalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(horizontalAxisName); // Create a new x-axis with the axis name from the ultimate joystick
                CrossPlatformInputManager.RegisterVirtualAxis(m_HorizontalVirtualAxis); // Register the new horizontal axis with the cross platform input
            }

            if (m_UseY) // If we are using the y-axis
            {
                m_VerticalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(verticalAxisName); // Create a new virtual axis with the axis name frm the ultimate joystick
                CrossPlatformInputManager.RegisterVirtualAxis(m_VerticalVirtualAxis); // Register the new vertical axis with the cross platform input
            }
            
            if (useAsButton)
            {
                m_Button = new CrossPlatformInputManager.VirtualButton(buttonName);
                CrossPlatformInputManager.RegisterVirtualButton(m_Button); // Register the new button with the cross platform input
            }

        }



        /// <summary>
        /// Unregistering goes by name with the flags set in Awake. If the name fields change after
        /// Awake, a different name is removed.
        /// </summary>
        void OnDestroy()
        {
            // If we're using the horizontal axis
            if (m_UseX)
            {
                CrossPlatformInputManager.UnRegisterVirtualAxis(horizontalAxisName); // Unregister the joystis
            }

            if (m_UseY)
            {
                CrossPlatformInputManager.UnRegisterVirtualAxis(verticalAxisName); // Unregister the joystick
            }
            
            if (useAsButton)
            {
                CrossPlatformInputManager.UnRegisterVirtualButton(buttonName); // Unregister the button from the cross platform input
            }
        }
    }
}
