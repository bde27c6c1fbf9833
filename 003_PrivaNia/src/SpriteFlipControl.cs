/*
 * Forwards a pointer press on this UI element to two callbacks, the click callback first. Each
 * Subscribe call replaces the stored callback rather than adding to it.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class SpriteFlipControl : MonoBehaviour, IPointerDownHandler {
	private Action onPointerClick = null;
	private Action onPointerDown = null;

	public void OnPointerDown(PointerEventData eventData) {
		onPointerClick?.Invoke();
		onPointerDown?.Invoke();
	}

	public void SubscribeToPointerClick(Action callback) {
		onPointerClick = callback;
	}

	public void SubscribeToPointerDown(Action callback) {
		onPointerDown = callback;
	}
}
