/*
 * In LateUpdate, after this frame's Update moves, snaps this RectTransform onto target and sets
 * its sizeDelta to target's plus sizeOffset. For example, 200×50 plus (20,20) gives 220×70.
 */
using UnityEngine;

namespace PrivaNia.ImmersiveStage.Tutorial
{
    public class TutorialMaskHoleResizer : MonoBehaviour
    {
        [SerializeField] private RectTransform target;
        [SerializeField] private Vector2 sizeOffset;

        private void LateUpdate()
        {
            var rectTransform = transform as RectTransform;
            if (rectTransform)
            {
                rectTransform.position = target.position;
                rectTransform.sizeDelta = target.sizeDelta + sizeOffset;
            }
        }
    }
}
