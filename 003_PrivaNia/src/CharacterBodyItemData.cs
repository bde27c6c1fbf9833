/*
 * Body menu item that carries a mask sprite and always reports the Torso body part.
 */
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(menuName = "ScriptableObjects/Content/Characters/Body Item", fileName = "Body Item Data")]
    public class CharacterBodyItemData : CharacterItemData
    {
        public Sprite mask;

        public override BodyPart BodyPart => BodyPart.Torso;
    }
}
