using UnityEngine;

namespace PrivaNia
{
    /// <summary>
    /// Contains assets that are always needed.
    /// </summary>
    [CreateAssetMenu(fileName = "Stages Info Data", menuName = "ScriptableObjects/Stages Info Data")]
    public class StagesInfoData : ScriptableObject
    {
        /// <summary>
        /// Holds one title per stage, in the same order as the story arrays.
        /// </summary>
        public string[] stageTitles = new string[StoryData.StagesCount];
    }
}
