/*
 * Each frame projects the first child of target to screen space with the main camera and moves
 * this element so its tail lands on that point. It does nothing while target has no children.
 */
using UnityEngine;

namespace PrivaNia.ImmersiveStage.Tutorial
{
    public class CharacterPositioner : MonoBehaviour
    {
        [SerializeField] private Transform target;

        RectTransform tip;


        private void Awake()
        {
            tip = (RectTransform)transform.Find("Tail");
        }

        private void Update()
        {
            if (target.childCount == 0) return;
            Transform targetObject = target.GetChild(0);
            Vector3 screenPoint = RectTransformUtility.WorldToScreenPoint(Camera.main, targetObject.position);
            Vector3 delta = transform.position - tip.position;
            transform.position = screenPoint + delta;
        }
    }
}
