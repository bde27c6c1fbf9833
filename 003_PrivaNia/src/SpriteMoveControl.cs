/*
 * Reports a move drag. A press starts dragging and raises OnMoveStart, then the down callback.
 * Until release, each frame passes the pointer's world position from Camera.main to the drag
 * callback. Release raises OnMoveEnd. Subscribe calls replace the single stored callback.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class SpriteMoveControl : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
	public event Action OnMoveStart = null;
	public event Action OnMoveEnd = null;

	private bool dragging = false;
	private Action<Vector3> onPointerDrag = null;
	private Action onPointerDown = null;

	private void Update() {
		if(dragging) onPointerDrag?.Invoke(Camera.main.ScreenToWorldPoint(Input.mousePosition));
	}

	public void OnPointerDown(PointerEventData eventData) {
		dragging = true;
		OnMoveStart?.Invoke();
		onPointerDown?.Invoke();
	}

	public void OnPointerUp(PointerEventData eventData) {
		dragging = false;
		OnMoveEnd?.Invoke();
	}

	public void SubscribeToPointerDrag(Action<Vector3> callback) {
		onPointerDrag = callback;
	}

	public void SubscribeToPointerDown(Action callback) {
		onPointerDown = callback;
	}
}
