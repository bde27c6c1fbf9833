/*
 * Lets the minimap slider move the main camera horizontally. Pressing the slider disables camera
 * anchoring, camera movement and the background handler, then starts a drag. While dragging,
 * Update maps the slider value onto the camera's current x range and moves the camera. Release
 * re-enables the three components and ends the drag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using PrivaNia.ImmersiveStage;

public class MinimapControls : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
	[SerializeField]
	private MiniMapBackground miniMapBackground = null;

	private Camera cam = null;
	private CameraAnchoring cameraAnchoring = null;
	private CameraMovement cameraMovement = null;
	private Slider miniMap = null;

	private float minCameraPos = 0;
	private float maxCameraPos = 0;

	private bool dragging = false;

	void Awake() {
		cam = Camera.main;
		cameraAnchoring = cam.GetComponent<CameraAnchoring>();
		cameraMovement = cam.GetComponent<CameraMovement>();
		miniMap = GetComponent<Slider>();
	}

	void Update() {
		if(dragging) {
			// The bounds are read again every frame, so the mapping follows a range that changes
			// mid-drag.
			minCameraPos = cameraAnchoring.GetCameraMinPos();
			maxCameraPos = cameraAnchoring.GetCameraMaxPos();
			// Lerp clamps the slider value to 0..1. For example, min -10, max 30 and value 0.25
			// give x = 0.
			float newCameraPos = Mathf.Lerp(minCameraPos, maxCameraPos, miniMap.value);

			// Only x changes; the camera keeps its y and z.
			Vector3 targetPosition = new Vector3(newCameraPos, cam.transform.position.y, cam.transform.position.z);
			Camera.main.transform.position = targetPosition;
		}
	}

	public Slider GetSlider() {
		return miniMap;
	}

	public void OnPointerDown(PointerEventData eventData) {
		minCameraPos = cameraAnchoring.GetCameraMinPos();
		maxCameraPos = cameraAnchoring.GetCameraMaxPos();

		cameraAnchoring.enabled = false;
		cameraMovement.enabled = false;
		miniMapBackground.enabled = false;
		dragging = true;
	}

	public void OnPointerUp(PointerEventData eventData) {
		cameraAnchoring.enabled = true;
		cameraMovement.enabled = true;
		miniMapBackground.enabled = true;
		dragging = false;
	}
}
