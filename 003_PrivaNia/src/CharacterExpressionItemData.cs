/*
 * Expression menu item with no data of its own; it only reports the Expression body part.
 */
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(menuName = "ScriptableObjects/Content/Characters/Expression Item", fileName = "Expresion Item Data")]
    public class CharacterExpressionItemData : CharacterItemData
    {
        public override BodyPart BodyPart => BodyPart.Expression;
    }
}
