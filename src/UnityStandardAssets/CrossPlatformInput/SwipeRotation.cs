using UnityEngine;
namespace UnityStandardAssets.CrossPlatformInput
{
    public class SwipeRotation : MonoBehaviour
    {
        [SerializeField] FP_Lookpad fP_Lookpad;
        // The name given to the horizontal axis for the cross platform input
        public string horizontalAxisName = "Aim Horizontal";
        // The name given to the vertical axis for the cross platform input
        public string verticalAxisName = "Aim Vertical";
        public float Smooth = 25f;
        private Vector2 lookAt;
        CrossPlatformInputManager.VirtualAxis m_HorizontalVirtualAxis; // Reference to the joystick in the cross platform input
        CrossPlatformInputManager.VirtualAxis m_VerticalVirtualAxis; // Reference to the joystick in the cross platform input

        void Update()
        {
            // The aim axes are fed only on Android and iOS. On other platforms this component
            // never updates them.
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // fP_Lookpad must be assigned, or this line throws every frame on mobile.
                UpdateVirtualAxes(fP_Lookpad.LookInput());
            }
            
        }

        void UpdateVirtualAxes(Vector2 lookInput)
        {
            // The value moves a fraction Smooth*deltaTime toward the input each frame. At 25 and
            // 60 fps that is about 0.42. Lerp caps the fraction at 1, so frames of 0.04 s or
            // longer jump straight to the input.
            lookAt.x = Mathf.Lerp(lookAt.x, lookInput.x, Smooth* Time.deltaTime);
            lookAt.y = Mathf.Lerp(lookAt.y, lookInput.y, Smooth* Time.deltaTime);
            m_HorizontalVirtualAxis.Update(lookAt.x); // Update the x-axis
            m_VerticalVirtualAxis.Update(lookAt.y); // Update the Y-axis
        }

        void Awake()
        {
                // Both axes are registered on every platform, even though Update fills them only
                // on mobile.
                m_HorizontalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(horizontalAxisName); // Create a new x-axis with the axis name from the ultimate joystick
                CrossPlatformInputManager.RegisterVirtualAxis(m_HorizontalVirtualAxis); // Register the new horizontal axis with the cross platform input

                m_VerticalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(verticalAxisName); // Create a new virtual axis with the axis name frm the ultimate joystick
                CrossPlatformInputManager.RegisterVirtualAxis(m_VerticalVirtualAxis); // Register the new vertical axis with the cross platform input
        }

        void OnDestroy()
        {
            CrossPlatformInputManager.UnRegisterVirtualAxis(horizontalAxisName); // Unregister the joystis
            CrossPlatformInputManager.UnRegisterVirtualAxis(verticalAxisName); // Unregister the joystick
        }
    }

}
