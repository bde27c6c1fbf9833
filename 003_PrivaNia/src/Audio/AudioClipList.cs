/*
 * A serialized asset that holds a list of audio clips; the music manager finds its tracks in it by
 * clip name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrivaNia.Audio
{
    [CreateAssetMenu(fileName = "Audio Clip List", menuName = "ScriptableObjects/Audio/Audio Clip List")]
    public class AudioClipList : ScriptableObject
    {
        public List<AudioClip> Clips = new List<AudioClip>();
    }
}
