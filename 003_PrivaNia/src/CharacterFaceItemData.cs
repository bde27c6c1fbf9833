/*
 * Face menu item with no data of its own; it only reports the Face body part.
 */
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(menuName = "ScriptableObjects/Content/Characters/Face Item", fileName = "Face Item Data")]
    public class CharacterFaceItemData : CharacterItemData
    {
        public override BodyPart BodyPart => BodyPart.Face;
    }
}
