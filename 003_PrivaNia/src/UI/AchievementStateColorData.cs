using UnityEngine;

namespace PrivaNia.UI
{
    /// <summary>
    /// The colours of an achievement entry in one state, locked or unlocked.
    /// </summary>
    [CreateAssetMenu(fileName = "Achievement State Color Data", menuName = "ScriptableObjects/Achievement State Color Data")]
    public class AchievementStateColorData : ScriptableObject
    {
        public Color headerColor;
        public Color containerColor;
        public Color descriptionTextColor;
    }
}
