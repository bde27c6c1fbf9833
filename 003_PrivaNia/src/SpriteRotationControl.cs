/*
 * Reports a rotation drag. A press records its screen position and raises OnRotateStart, then the
 * down callback. Until release, each frame passes that fixed start position to the drag callback,
 * not the current pointer. Release raises OnRotateEnd.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class SpriteRotationControl : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
	public event Action OnRotateStart = null;
	public event Action OnRotateEnd = null;

	private bool dragging = false;
	private Vector3 startRotPos = Vector2.zero;
	private Action<Vector3> onPointerDrag = null;
	private Action onPointerDown = null;

	private void Update() {
		if(dragging) onPointerDrag?.Invoke(startRotPos);
	}

	public void OnPointerDown(PointerEventData eventData) {
		// eventData.position is a screen-space Vector2, stored with z set to 0 and not converted
		// to world space.
		startRotPos = eventData.position;
		dragging = true;
		OnRotateStart?.Invoke();
		onPointerDown?.Invoke();
	}

	public void OnPointerUp(PointerEventData eventData) {
		dragging = false;
		OnRotateEnd?.Invoke();
	}

	public void SubscribeToPointerDrag(Action<Vector3> callback) {
		onPointerDrag = callback;
	}

	public void SubscribeToPointerDown(Action callback) {
		onPointerDown = callback;
	}
}
