using System;

namespace PrivaNia.UI
{
    /// <summary>
    /// What a humanoid editor category offers: an item selector, a tint, and the colours to choose
    /// from.
    /// </summary>
    [Serializable]
    public class EditorCategorySettings
    {
        public bool hasMainSelector;
        public bool canBeTinted;
        public CharacterColors standardColors;
    }
}
