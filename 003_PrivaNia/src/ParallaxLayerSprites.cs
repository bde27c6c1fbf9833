/*
 * A serializable Sprite array for parallax layers; its indexer and Length pass straight through to
 * that array.
 */
using UnityEngine;

namespace PrivaNia
{
    [System.Serializable]
    public struct ParallaxLayerSprites
    {
        [SerializeField]
        private Sprite[] layerSprites;

        public Sprite this[int index]
        {
            get { return layerSprites[index]; }
            set { layerSprites[index] = value; }
        }

        public int Length { get { return layerSprites.Length; } }
    }
}
