/*
 * A serialized asset that holds the fade-in and fade-out curves, the fade length in seconds and
 * the mixer group that the background music manager uses for both of its sources.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace PrivaNia.Audio
{
    [CreateAssetMenu(fileName = "New Audio Scene Settings", menuName = "ScriptableObjects/Audio/Audio Scene Settings")]
    public class AudioSceneSettings : ScriptableObject
    {
        public AnimationCurve CrossFadeInBehaviour = null;
        public AnimationCurve CrossFadeOutBehaviour = null;
        public float CrossFadeDuration = 1f;
        public AudioMixerGroup AudioMixerGroup = null;
    }
}
