/*
 * Editor-created element content asset pairing an id with a full-size sprite and a sound clip.
 */
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(menuName = "ScriptableObjects/Content/Elements/Element Content Data", fileName = "Element Content Data")]
    public class ElementContentData : ScriptableObject
    {
        public int id;
        public Sprite fullSprite;
        public AudioClip sound;
    }
}
