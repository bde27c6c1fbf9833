/*
 * While the pointer is held on the minimap background, turns off camera anchoring, camera movement
 * and the minimap slider controls, and turns all three back on at release. Start reads the first
 * two from Camera.main, so the main camera must carry both.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using PrivaNia.ImmersiveStage;

public class MiniMapBackground : MonoBehaviour, IPointerDownHandler, IPointerUpHandler{
	[SerializeField]
	private MinimapControls minimapControls = null;

	private CameraAnchoring cameraAnchoring;
	private CameraMovement cameraMovement;
	
	void Start() {
		cameraAnchoring = Camera.main.GetComponent<CameraAnchoring>();
		cameraMovement = Camera.main.GetComponent<CameraMovement>();
	}

	public void OnPointerDown(PointerEventData eventData) {
		cameraAnchoring.enabled = false;
		cameraMovement.enabled = false;
		minimapControls.enabled = false;
	}

	public void OnPointerUp(PointerEventData eventData) {
		cameraAnchoring.enabled = true;
		cameraMovement.enabled = true;
		minimapControls.enabled = true;
	}
}
