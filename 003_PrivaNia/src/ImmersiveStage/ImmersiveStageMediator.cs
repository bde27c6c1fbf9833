/*
 * Wires the stage's components together so that none of them refers to the others directly. Start
 * subscribes handlers to the work-area toggle, the sprite selector's selection and movement events
 * and the clean button, and OnDestroy removes those same subscriptions. Selecting something stops
 * camera movement and shows the blur, and deselecting reverses both. Drag updates pass the dragged
 * flag on to camera auto-scroll. Every frame Update shows the word popup only while nothing is
 * selected and no tutorial is active.
 */
using PrivaNia.ImmersiveStage.Tutorial;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.ImmersiveStage {
	public class ImmersiveStageMediator : MonoBehaviour {
		[SerializeField] private WordPopupController wordPopupController = null;
		[SerializeField] private SpriteSelector spriteSelector = null;
		[SerializeField] private Blur blurEffect = null;
		[SerializeField] private TutorialControls tutorialControls = null;

		[SerializeField] private Toggle workAreaButton = null;
		[SerializeField] private CameraMovement cameraMovement = null;
		[SerializeField] private Button cleanButton = null;

		private void Start() {
			// Listener order matters. Deselection runs first, and its OnCharacterDeselected
			// re-enables the camera. MediateCameraMovementActivation then sees the camera enabled
			// and disables it. In the reverse order the camera would end up moving while the
			// toggle is on.
			workAreaButton.onValueChanged.AddListener(DeselectCharacterIfSelected);
			workAreaButton.onValueChanged.AddListener(MediateCameraMovementActivation);

			spriteSelector.OnCharacterSelected += cameraMovement.DisableCameraMovement;
			spriteSelector.OnCharacterSelected += ActivateBlur;
			spriteSelector.OnCharacterDeselected += cameraMovement.EnableCameraMovement;
			spriteSelector.OnCharacterDeselected += DeactivateBlur;
			spriteSelector.OnSelectedCharacterMovementUpdated += OnSelectedCharacterMovementUpdate;

			cleanButton.onClick.AddListener(spriteSelector.DeselectCharacter);
		}

		private void OnDestroy() {
			workAreaButton.onValueChanged.RemoveListener(DeselectCharacterIfSelected);
			workAreaButton.onValueChanged.RemoveListener(MediateCameraMovementActivation);

			spriteSelector.OnCharacterSelected -= cameraMovement.DisableCameraMovement;
			spriteSelector.OnCharacterSelected -= ActivateBlur;
			spriteSelector.OnCharacterDeselected -= cameraMovement.EnableCameraMovement;
			spriteSelector.OnCharacterDeselected -= DeactivateBlur;
			spriteSelector.OnSelectedCharacterMovementUpdated -= OnSelectedCharacterMovementUpdate;

			cleanButton.onClick.RemoveListener(spriteSelector.DeselectCharacter);
		}

		private void Update() {
			MediateWordPopupController();
		}

		/// <summary>
		/// The IsEnabled checks make repeated calls harmless. Turning the toggle on only stops a
		/// moving camera, and turning it off only restarts a stopped one.
		/// </summary>
		private void MediateCameraMovementActivation(bool toggleState) {
			if (toggleState && cameraMovement.IsEnabled()) cameraMovement.DisableCameraMovement();
			else if (!toggleState && !cameraMovement.IsEnabled()) cameraMovement.EnableCameraMovement();
		}

		private void DeselectCharacterIfSelected(bool toggleState) {
			if (toggleState && spriteSelector.CharacterSelected()) spriteSelector.DeselectCharacter();
		}

		/// <summary>
		/// This runs every frame. The IsActive guards make Activate and Deactivate fire only when
		/// the wanted state changes, not on each frame.
		/// </summary>
		private void MediateWordPopupController() {
			if (!spriteSelector.CharacterSelected() && !tutorialControls.HasActiveTutorial() && !wordPopupController.IsActive()) wordPopupController.Activate();
			else if ((spriteSelector.CharacterSelected() || tutorialControls.HasActiveTutorial()) && wordPopupController.IsActive()) wordPopupController.Deactivate();
		}

		private void ActivateBlur() {
			blurEffect.gameObject.SetActive(true);
			blurEffect.SetSortingOrder();
		}

		private void DeactivateBlur() {
			blurEffect.gameObject.SetActive(false);
		}

		private void OnSelectedCharacterMovementUpdate() {
			// The movement event fires both when a drag starts and when it stops. This passes true
			// while the selected object is being dragged and false once the drag ends.
			bool characterDragged = spriteSelector.CharacterDragged();
			cameraMovement.DetermineAutoScroll(characterDragged);
		}
	}
}
