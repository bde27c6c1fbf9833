/*
 * Turns a press and release on this UI element into a rotation gesture. A press stores the screen
 * point, then raises OnRotateStart and the single press callback. While held, Update passes that
 * stored point to the single drag callback every frame until a release raises OnRotateEnd. The
 * Subscribe methods replace any earlier callback instead of adding one.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace PrivaNia.ImmersiveStage
{
    public class LimbRotationControl : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] private Transform limbToControl = null;

        private Action<Vector3> onPointerDrag;
        private Action onPointerDown;

        public event Action OnRotateStart;
        public event Action OnRotateEnd;

        private bool dragging = false;
        private Vector3 startRotPos = Vector2.zero;

        public Transform LimbToControl { set => limbToControl = value; }

        void Update()
        {
            if (dragging)
            {
                // The press point is passed, not the current pointer; the receiver reads the
                // current pointer itself.
                onPointerDrag?.Invoke(startRotPos);
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            startRotPos = eventData.position;
            dragging = true;
            OnRotateStart?.Invoke();
            onPointerDown?.Invoke();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            dragging = false;
            OnRotateEnd?.Invoke();
        }

        public void SubscribeToPointerDrag(Action<Vector3> callback)
        {
            onPointerDrag = callback;
        }

        public void SubscribeToPointerDown(Action callback)
        {
            onPointerDown = callback;
        }
    }
}
