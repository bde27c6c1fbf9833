using System;
using UnityEngine;

namespace PrivaNia
{
    /// <summary>
    /// The colours of a category button, its icon, its text and its other icons, selected or not.
    /// </summary>
    [Serializable]
    public struct CategoryButtonColors
    {
        public Color selectedButtonColor;
        public Color selectedIconColor;
        public Color selectedTextColor;
        public Color deselectedButtonColor;
        public Color deselectedIconColor;
        public Color deselectedTextColor;
        public Color[] otherIconsSelectedColors;
        public Color[] otherIconsDeselectedColors;
    }
}
