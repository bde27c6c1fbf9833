/*
 * Renders this object's camera into its target texture and copies the pixels into a new Texture2D,
 * exposed as StageScreen. The camera must have a targetTexture, and StageScreen stays null until
 * the first Capture.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class StageScreenCapture : MonoBehaviour {
	private Camera captureCamera;
	private Texture2D outputTexture = null;
	public Texture2D StageScreen => outputTexture;

	private void Awake() {
		captureCamera = GetComponent<Camera>();
	}

	public void Capture() {
		// ReadPixels copies from RenderTexture.active, so the target is made active before
		// rendering and reading.
		RenderTexture.active = captureCamera.targetTexture;
		captureCamera.Render();

		// Each capture creates a new texture and overwrites the previous reference.
		outputTexture = new Texture2D(captureCamera.targetTexture.width, captureCamera.targetTexture.height);
		outputTexture.ReadPixels(new Rect(0, 0, captureCamera.targetTexture.width, captureCamera.targetTexture.height), 0, 0);
		outputTexture.Apply();
	}
}
