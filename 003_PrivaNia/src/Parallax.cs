/*
 * Moves this object horizontally by the main camera's x times parallaxEffect, measured from its
 * starting x. With 0.5 and the camera at 10, it sits 5 units right of its start. At 0 it stays
 * fixed, and at 1 it moves with the camera.
 */
using UnityEngine;

public class Parallax : MonoBehaviour {
    private float startpos = 0;
    private Transform cam = null;
    [SerializeField]
    private float parallaxEffect = 0f;

    void Start() {
        startpos = transform.position.x;
        cam = Camera.main.transform;
    }

    void Update() {
        float distance = cam.position.x * parallaxEffect;
        transform.position = new Vector3(startpos + distance, transform.position.y, transform.position.z);
    }
}
