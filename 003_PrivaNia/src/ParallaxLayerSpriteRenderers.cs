/*
 * A serializable SpriteRenderer array for parallax layers; its indexer and Length pass straight
 * through to that array.
 */
using UnityEngine;

namespace PrivaNia
{
    [System.Serializable]
    public struct ParallaxLayerSpriteRenderers
    {
        [SerializeField]
        private SpriteRenderer[] layerRenderers;

        public SpriteRenderer this[int index]
        {
            get { return layerRenderers[index]; }
            set { layerRenderers[index] = value; }
        }

        public int Length { get { return layerRenderers.Length; } }
    }
}
