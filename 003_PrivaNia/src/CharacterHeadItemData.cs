/*
 * Head menu item that carries a mask sprite and always reports the Head body part.
 */
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(menuName = "ScriptableObjects/Content/Characters/Head Item", fileName = "Head Item Data")]
    public class CharacterHeadItemData : CharacterItemData
    {
        public Sprite mask;

        public override BodyPart BodyPart => BodyPart.Head;
    }
}
