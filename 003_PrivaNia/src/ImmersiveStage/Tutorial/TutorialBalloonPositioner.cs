/*
 * Each frame keeps this balloon beside target, placing it along its tail's direction with an extra
 * gap of one tail width, so the tail points at the target.
 */
using PrivaNia.ImmersiveStage.Tutorial;
using UnityEngine;

namespace PrivaNia.ImmersiveStage.Tutorial
{
    public class TutorialBalloonPositioner : MonoBehaviour
    {
        [SerializeField] private Transform target;

        RectTransform tip;


        private void Awake()
        {
            tip = (RectTransform)transform.Find("Tail");
        }

        private void Update()
        {
            Vector3 delta = transform.position - tip.position;
            delta += delta.normalized * tip.rect.width;
            transform.position = target.position + delta;
        }
    }
}
