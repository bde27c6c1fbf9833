/*
 * Sizes a second, sliced SpriteRenderer to this object's sprite bounds scaled per axis by an
 * offset, at Start and on each offset change.
 */
using UnityEngine;

namespace PrivaNia.Tests
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class SpriteBoundsAdapter : MonoBehaviour
    {
        #region Variables

        [SerializeField]
        private Vector2 boundSizeOffset = Vector2.one;

        [SerializeField]
        private SpriteRenderer targetSpriteRenderer = null;
        private SpriteRenderer originalSpriteRenderer = null;

        #endregion


        #region MonoBehaviour Callbacks

        private void Start()
        {
            // Cache the sprite component
            originalSpriteRenderer = GetComponent<SpriteRenderer>();

            // Apply the sprite changes
            targetSpriteRenderer.drawMode = SpriteDrawMode.Sliced;
            // Sliced mode is what makes size apply; bounds.size is narrowed to Vector2 and
            // multiplied per component, so bounds of 2x4 with an offset of (1.5, 0.5) give 3x2.
            targetSpriteRenderer.size = originalSpriteRenderer.bounds.size * boundSizeOffset;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Needs Start to have run first, since originalSpriteRenderer is only cached there.
        /// </summary>
        public void SetBoundSizeOffset(Vector2 value)
        {
            // Update the bound size
            boundSizeOffset = value;

            // Update the sliced sprite
            targetSpriteRenderer.size = originalSpriteRenderer.bounds.size * boundSizeOffset;
        }

        #endregion
    }
}
