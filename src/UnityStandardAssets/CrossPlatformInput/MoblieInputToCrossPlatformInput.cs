using UnityEngine;
using UnityEngine.UI;

namespace UnityStandardAssets.CrossPlatformInput
{
    /// <summary>
    /// Turns each click of a UI Button into one frame of Pressed on a named virtual button.
    /// </summary>
    public class MoblieInputToCrossPlatformInput : MonoBehaviour
    {
        public string ButtonName;
        [SerializeField] Button buttonUI = null;

        private bool buttonPressed = false;
        // The virtual button in the cross platform input
        CrossPlatformInputManager.VirtualButton button;

        void Update()
        {
            UpdateVirtualButton(buttonPressed);
            
        }

        void Awake()
        {
            button = new CrossPlatformInputManager.VirtualButton(ButtonName);

            CrossPlatformInputManager.RegisterVirtualButton(button);
            // buttonUI must be set in the inspector. If it is null, Awake throws after the button
            // is registered.
            buttonUI.onClick.AddListener(()=> OnButtonClick());
            
        }


        void OnDestroy()
        {
            // The object is being destroyed so remove the virtual button from the cross platform input
            CrossPlatformInputManager.UnRegisterVirtualButton(ButtonName);
        }


        void UpdateVirtualButton(bool state)
        {
            // While the button is held down and pressed then fire the event

            if (state)
            {
                button.Pressed();
                // The flag is cleared once it has been used, so a click gives Pressed for one
                // Update and Released from the next one on.
                buttonPressed = false;
            }
            // When the button is let go and released, then fire the event and stop firing
            else if (!state)
            {
                button.Released();
            }
        }

        public void OnButtonClick()
        {
            buttonPressed = true;
        }

    }
}
