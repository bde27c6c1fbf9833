/*
 * Asset holding the sprite and color used for a stage step in its complete and incomplete states.
 */
using UnityEngine;

namespace PrivaNia.Presentation.ScriptableObjects
{
    [CreateAssetMenu(fileName = "Stage Step Icon Data", menuName = "ScriptableObjects/Stage Step Icon Data", order = 1)]
    public class StageStepIconData : ScriptableObject
    {
        public Sprite completeSprite = null;
        public Sprite incompleteSprite = null;
        public Color completeColor = new Color();
        public Color incompleteColor = new Color();
    }
}
