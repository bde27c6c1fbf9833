/*
 * Editor-created body content asset holding a rig prefab and a mask sprite, with its id exposed
 * through ICharacterContent's Id.
 */
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(menuName = "ScriptableObjects/Content/Characters/Body Content", fileName = "Body Content Data")]
    public class CharacterBodyContentData : ScriptableObject, ICharacterContent
    {
        public int id;
        public GameObject rigPrefab;
        public Sprite mask;

        public int Id => id;
    }
}
