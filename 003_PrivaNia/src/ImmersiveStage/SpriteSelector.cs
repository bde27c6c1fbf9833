/*
 * Decides which stage object is selected from mouse clicks and reports changes through events.
 * Update times how long the left button is held. A release shorter than maxClickHoldTime, and not
 * over UI, counts as a click and hit-tests 2D colliders under the pointer. A hit selects that
 * SpriteTransformer, enabling the UI controls, limb controls for characters, and fading foreground
 * sprites. A miss deselects and restores the foreground sprites. Drag start and stop from the UI
 * controls set characterDragged and raise the movement event.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace PrivaNia.ImmersiveStage {
	public class SpriteSelector : MonoBehaviour {
		[SerializeField] private LimbsControlToggle limbsControls = null;
		[SerializeField] private SpriteUIControls uiControls = null;

		[SerializeField] private LayerMask hitLayers = default;
		[SerializeField] private LayerMask UILayer = default;

		/// <summary>
		/// Alpha given to every foreground sprite while something is selected. Deselection sets it
		/// back to 1.
		/// </summary>
		[SerializeField, Range(0, 1)] private float foregroundSpritesAlpha = 0f;

		/// <summary>
		/// Measured in seconds, since clickHold adds Time.deltaTime. With 0.2, a 0.15 s press
		/// selects, while a 0.3 s press is treated as a hold and ignored.
		/// </summary>
		[SerializeField] private float maxClickHoldTime = 0f;
		private bool isEnabled = true;
		private float clickHold = 0f;

		private bool characterSelected = false;
		private bool characterDragged = false;

		public SpriteRenderer[] ForegroundSprites { get; set; } = null;

		public event Action OnCharacterSelected = null;
		public event Action OnCharacterDeselected = null;
		public event Action OnSelectedCharacterMovementUpdated = null;

		private void Start() {
			uiControls.OnMoved += OnMoveCharacter;
			uiControls.OnMovementStopped += OnStopCharacterMovement;
		}

		private void OnDestroy() {
			uiControls.OnMoved -= OnMoveCharacter;
			uiControls.OnMovementStopped -= OnStopCharacterMovement;
		}

		private void Update() {
			if(Input.GetKey(KeyCode.Mouse0)) clickHold += Time.deltaTime;
			if(Input.GetKeyUp(KeyCode.Mouse0)) {
				if(clickHold < maxClickHoldTime && !EventSystem.current.IsPointerOverGameObject()) TrySelectCharacter();
				clickHold = 0f;
			}
		}

		private void OnMoveCharacter() {
			characterDragged = true;
			OnSelectedCharacterMovementUpdated?.Invoke();
		}

		private void OnStopCharacterMovement() {
			characterDragged = false;
			OnSelectedCharacterMovementUpdated?.Invoke();
		}

		private void TrySelectCharacter() {
			if(!isEnabled) return;
			Vector2 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			Collider2D objectHit = Physics2D.OverlapPoint(mousePos, hitLayers);
			// A miss, or a hit whose layer is in UILayer, deselects instead. The mask test shifts
			// 1 by the layer index, so layer 5 checks bit value 32.
			if(!objectHit || ((1 << objectHit.gameObject.layer) & UILayer) != 0) {
				DeselectCharacter();
				return;
			}

			SpriteTransformer objectTransform = objectHit.gameObject.GetComponent<SpriteTransformer>();
			SelectSpriteTransformer(objectTransform);
		}

		public void DeselectCharacter() {
			uiControls.DisableControls();
			limbsControls.DisableControls();
			limbsControls.DeactivateOthers();
			ResetForegroundAlpha();
			characterSelected = false;
			OnCharacterDeselected?.Invoke();
		}

		/// <summary>
		/// Raises clickHold to the threshold, so the release that ends this press fails the
		/// less-than check and neither selects nor deselects.
		/// </summary>
		public void StartedControlling() {
			clickHold = maxClickHoldTime;
		}

		public void Enable() {
			isEnabled = true;
		}

		public void Disable() {
			isEnabled = false;
		}

		public void SelectSpriteTransformer(SpriteTransformer spriteTransformer) {
			uiControls.EnableControls(spriteTransformer);
			characterSelected = true;
			// Only objects of type Character get limb controls. Any other object turns them off.
			if(spriteTransformer.GetObjectType() == StageObjectType.Character) {
				limbsControls.SetLimbsToControl(spriteTransformer);
				limbsControls.DeactivateOthers();
				limbsControls.EnableControls();
			}
			else {
				limbsControls.DisableControls();
				limbsControls.DeactivateOthers();
			}
			spriteTransformer.PutOnTop();
			ModifyForegroundAlpha();

			OnCharacterSelected?.Invoke();
		}

		public bool CharacterSelected() {
			return characterSelected;
		}

		public bool CharacterDragged() {
			return characterDragged;
		}

		private void ModifyForegroundAlpha() {
			// ForegroundSprites stays null until assigned, and until then alpha is left untouched.
			if(ForegroundSprites == null) return;
			foreach(SpriteRenderer sr in ForegroundSprites) {
				// Only alpha changes; the red, green and blue values are kept.
				sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, foregroundSpritesAlpha);
			}
		}

		private void ResetForegroundAlpha() {
			if(ForegroundSprites == null) return;
			foreach(SpriteRenderer sr in ForegroundSprites) {
				sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, 1);
			}
		}
	}
}
