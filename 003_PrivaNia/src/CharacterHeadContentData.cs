/*
 * Editor-created head content asset holding the head sprite, a mask and a joint offset, with its
 * id exposed through ICharacterContent.
 */
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(menuName = "ScriptableObjects/Content/Characters/Head Content", fileName = "Head Content Data")]
    public class CharacterHeadContentData : ScriptableObject, ICharacterContent
    {
        public int id;
        public Sprite sprite;
        public Sprite mask;
        public Vector2 jointOffset;

        public int Id => id;
    }
}
