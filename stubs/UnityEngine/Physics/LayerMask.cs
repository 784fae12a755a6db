// Stand-in for the Unity engine's LayerMask: the built-in layers and the game's own, at fixed numbers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        [SerializeField] private int m_Mask;

        private static readonly string[] names = new string[32];
        private static readonly Dictionary<string, int> numbers = new Dictionary<string, int>();

        /// <summary>
        /// The names are fixed here; Unity reads them from the project's layer settings.
        /// </summary>
        static LayerMask()
        {
            Name(0, "Default");
            Name(1, "TransparentFX");
            Name(2, "Ignore Raycast");
            Name(4, "Water");
            Name(5, "UI");
            Name(8, "Character");
            Name(9, "Hitbox");
            Name(10, "Barrier");
            Name(11, "Loot");
            Name(12, "Ground");
        }

        private static void Name(int layer, string name)
        {
            names[layer] = name;
            numbers[name] = layer;
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask.m_Mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        public static int NameToLayer(string layerName)
        {
            int layer;
            return layerName != null && numbers.TryGetValue(layerName, out layer) ? layer : -1;
        }
    }
}
