/*
 * Editor-created face content asset holding an array of facial expression sprites, with its id
 * exposed through ICharacterContent.
 */
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(menuName = "ScriptableObjects/Content/Characters/Face Content", fileName = "Face Content Data")]
    public class CharacterFaceContentData : ScriptableObject, ICharacterContent
    {
        public int id;
        public Sprite[] facialExpressions;

        public int Id => id;
    }
}
