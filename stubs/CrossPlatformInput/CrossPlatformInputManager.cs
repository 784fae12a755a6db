// Stand-in for the Standard Assets' CrossPlatformInputManager: a registry of virtual axes and buttons
// by name, as on a phone. An axis name that no virtual axis holds reads the engine's Input axis.
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        private static readonly Dictionary<string, VirtualAxis> axes = new Dictionary<string, VirtualAxis>();
        private static readonly Dictionary<string, VirtualButton> buttons = new Dictionary<string, VirtualButton>();

        public static void RegisterVirtualAxis(VirtualAxis axis)
        {
            if (axes.ContainsKey(axis.name))
            {
                Debug.LogError("There is already a virtual axis named " + axis.name + " registered.");
                return;
            }
            axes.Add(axis.name, axis);
        }

        public static void RegisterVirtualButton(VirtualButton button)
        {
            if (buttons.ContainsKey(button.name))
            {
                Debug.LogError("There is already a virtual button named " + button.name + " registered.");
                return;
            }
            buttons.Add(button.name, button);
        }

        public static void UnRegisterVirtualAxis(string name)
        {
            axes.Remove(name);
        }

        public static void UnRegisterVirtualButton(string name)
        {
            buttons.Remove(name);
        }

        public static float GetAxis(string name)
        {
            VirtualAxis axis;
            // The Standard Assets' mobile input registers an unknown axis name and reads its value
            // of 0, whereas this stub falls back to the engine's Input.GetAxis, which throws for a
            // name not set up in the Input Manager.
            return axes.TryGetValue(name, out axis) ? axis.GetValue : Input.GetAxis(name);
        }

        public static bool GetButtonDown(string name)
        {
            VirtualButton button;
            return buttons.TryGetValue(name, out button) && button.GetButtonDown;
        }

        public class VirtualAxis
        {
            private float value;

            public VirtualAxis(string name)
            {
                this.name = name;
            }

            public string name { get; private set; }
            internal float GetValue { get { return value; } }

            public void Update(float value)
            {
                this.value = value;
            }
        }

        /// <summary>A button reads as "down" in the frame after the one it was pressed in.</summary>
        public class VirtualButton
        {
            private int lastPressedFrame = -5;
            private bool pressed;

            public VirtualButton(string name)
            {
                this.name = name;
            }

            public string name { get; private set; }

            public void Pressed()
            {
                if (pressed)
                    return;
                pressed = true;
                lastPressedFrame = Time.frameCount;
            }

            public void Released()
            {
                if (!pressed)
                    return;
                pressed = false;
            }

            internal bool GetButtonDown { get { return lastPressedFrame - Time.frameCount == -1; } }
        }
    }
}
