/*
 * Tuning values for WordPopupController: durations and cooldown in seconds, speed in units per
 * second, all zero until set in the asset.
 */
using UnityEngine;

namespace PrivaNia.ImmersiveStage
{
    [CreateAssetMenu(menuName = "ScriptableObjects/Word Popup Data")]
    public class WordPopupData : ScriptableObject
    {
        public float wordVisibilityDuration = 0;
        public float wordUpwardsSpeed = 0;
        public float wordFadeInDuration = 0;
        public float wordFadeOutDuration = 0;
        public float wordSpawnCooldown = 0;
    }
}
