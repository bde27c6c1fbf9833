/*
 * Sets this sprite's sorting order one below SpriteTransformer.topSortingOrder, so it draws just
 * beneath that top order.
 */
using UnityEngine;

namespace PrivaNia.ImmersiveStage
{
    public class Blur : MonoBehaviour
    {
        private SpriteRenderer blurRenderer = null;

        public void SetSortingOrder()
        {
            if(blurRenderer == null)
                blurRenderer = GetComponent<SpriteRenderer>();

            blurRenderer.sortingOrder = SpriteTransformer.topSortingOrder - 1;
        }
    }
}
