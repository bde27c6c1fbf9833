/*
 * Each frame moves this popup beside the first active target in array order, so its tail points at
 * the target with a gap of one tail width. For example, popup (100,0), tail (80,0), width 10 and
 * target (500,200) give the popup (530,200).
 */
using UnityEngine;

namespace PrivaNia.ImmersiveStage.Tutorial
{
    public class CharacterPopupPositioner : MonoBehaviour
    {
        [SerializeField] private Transform[] targets;

        RectTransform tip;


        private void Awake()
        {
            tip = (RectTransform)transform.Find("Tail");
        }

        private void Update()
        {
            foreach (Transform target in targets)
            {
                if (target.gameObject.activeInHierarchy)
                {
                    Vector3 delta = transform.position - tip.position;
                    delta += delta.normalized * tip.rect.width;
                    transform.position = target.position + delta;
                    break;
                }
            }
        }
    }
}
