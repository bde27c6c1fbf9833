/*
 * Editor-created expression content asset pairing a CharacterExpression value with an id exposed
 * through ICharacterContent's Id.
 */
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(menuName = "ScriptableObjects/Content/Characters/Expression Content", fileName = "Expresion Content Data")]
    public class CharacterExpressionContentData : ScriptableObject, ICharacterContent
    {
        public int id;
        public CharacterExpression expression;

        public int Id => id;
    }
}
