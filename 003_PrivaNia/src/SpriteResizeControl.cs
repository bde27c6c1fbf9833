/*
 * Follows the same press-and-drag pattern as SpriteMoveControl, but without start or end events.
 * After a press, each frame passes the pointer's world position to the drag callback until
 * release. Subscribe calls replace the stored callback.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class SpriteResizeControl : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
	private bool dragging = false;
	private Action<Vector3> onPointerDrag = null;
	private Action onPointerDown = null;

	private void Update() {
		if(dragging) onPointerDrag?.Invoke(Camera.main.ScreenToWorldPoint(Input.mousePosition));
	}

	public void OnPointerDown(PointerEventData eventData) {
		dragging = true;
		onPointerDown?.Invoke();
	}

	public void OnPointerUp(PointerEventData eventData) {
		dragging = false;
	}

	public void SubscribeToPointerDrag(Action<Vector3> callback) {
		onPointerDrag = callback;
	}

	public void SubscribeToPointerDown(Action callback) {
		onPointerDown = callback;
	}
}
