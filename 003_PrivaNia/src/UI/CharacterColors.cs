using UnityEngine;

namespace PrivaNia.UI
{
    /// <summary>
    /// A palette of colours to choose from, such as the skin or hair colours.
    /// </summary>
    [CreateAssetMenu(fileName = "Character Colors", menuName = "ScriptableObjects/Character Colors")]
    public class CharacterColors : ScriptableObject
    {
        public Color[] colors;
    }
}
