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

        public static bool AxisExists(string name)
        {
            return axes.ContainsKey(name);
        }

        public static bool ButtonExists(string name)
        {
            return buttons.ContainsKey(name);
        }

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

        public static VirtualAxis VirtualAxisReference(string name)
        {
            VirtualAxis axis;
            return axes.TryGetValue(name, out axis) ? axis : null;
        }

        public static float GetAxis(string name)
        {
            VirtualAxis axis;
            return axes.TryGetValue(name, out axis) ? axis.GetValue : Input.GetAxis(name);
        }

        public static float GetAxisRaw(string name)
        {
            VirtualAxis axis;
            return axes.TryGetValue(name, out axis) ? axis.GetValueRaw : Input.GetAxisRaw(name);
        }

        public static void SetAxis(string name, float value)
        {
            VirtualAxis axis;
            if (axes.TryGetValue(name, out axis))
                axis.Update(value);
        }

        public static bool GetButton(string name)
        {
            VirtualButton button;
            return buttons.TryGetValue(name, out button) && button.GetButton;
        }

        public static bool GetButtonDown(string name)
        {
            VirtualButton button;
            return buttons.TryGetValue(name, out button) && button.GetButtonDown;
        }

        public static bool GetButtonUp(string name)
        {
            VirtualButton button;
            return buttons.TryGetValue(name, out button) && button.GetButtonUp;
        }

        public static void SetButtonDown(string name)
        {
            VirtualButton button;
            if (buttons.TryGetValue(name, out button))
                button.Pressed();
        }

        public static void SetButtonUp(string name)
        {
            VirtualButton button;
            if (buttons.TryGetValue(name, out button))
                button.Released();
        }

        public class VirtualAxis
        {
            private float value;

            public VirtualAxis(string name) : this(name, true)
            {
            }

            public VirtualAxis(string name, bool matchToInputSettings)
            {
                this.name = name;
                matchWithInputManager = matchToInputSettings;
            }

            public string name { get; private set; }
            public bool matchWithInputManager { get; private set; }
            public float GetValue { get { return value; } }
            public float GetValueRaw { get { return value; } }

            public void Update(float value)
            {
                this.value = value;
            }

            public void Remove()
            {
                UnRegisterVirtualAxis(name);
            }
        }

        /// <summary>A button reads as "down" in the frame after the one it was pressed in, and "up" likewise.</summary>
        public class VirtualButton
        {
            private int lastPressedFrame = -5;
            private int releasedFrame = -5;
            private bool pressed;

            public VirtualButton(string name) : this(name, true)
            {
            }

            public VirtualButton(string name, bool matchToInputSettings)
            {
                this.name = name;
                matchWithInputManager = matchToInputSettings;
            }

            public string name { get; private set; }
            public bool matchWithInputManager { get; private set; }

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
                releasedFrame = Time.frameCount;
            }

            public bool GetButton { get { return pressed; } }
            public bool GetButtonDown { get { return lastPressedFrame - Time.frameCount == -1; } }
            public bool GetButtonUp { get { return releasedFrame == Time.frameCount - 1; } }

            public void Remove()
            {
                UnRegisterVirtualButton(name);
            }
        }
    }
}
