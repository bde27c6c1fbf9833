using UnityEngine;

namespace PrivaNia
{
    /// <summary>
    /// The item and the colour chosen for one category of the humanoid editor; a new character
    /// starts with none.
    /// </summary>
    public struct CharacterEditorItemSetUp
    {
        public int itemId;
        public Color? itemColor;
    }
}
