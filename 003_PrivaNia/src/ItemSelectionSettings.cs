using System;
using UnityEngine;

namespace PrivaNia
{
    /// <summary>
    /// How a selector item looks selected and deselected: its outline's width and colour, and its
    /// scale when selected.
    /// </summary>
    [Serializable]
    public class ItemSelectionSettings
    {
        public float selectedWidth;
        public float deselectedWidth;
        public Color selectedColor;
        public Color deselectedColor;
        public Vector3 selectedScale = Vector3.one;
    }
}
