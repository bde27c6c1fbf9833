/*
 * Editor-created music content asset pairing an id with its audio clip.
 */
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(menuName = "ScriptableObjects/Content/Audio/Music Content Data", fileName = "Music Content Data")]
    public class MusicContentData : ScriptableObject
    {
        public int id;
        public AudioClip audioClip;
    }
}
