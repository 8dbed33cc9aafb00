/*
 * Centers this camera's viewport at a fixed height-to-width ratio once at startup, then removes
 * itself.
 */
using UnityEngine;

public class UICamera : MonoBehaviour {
	void Awake() {
		Camera camera = gameObject.GetComponent<Camera>();
		float x = 1.775f;
		float y = (float)Screen.height/Screen.width;
		// Wider screens narrow the width; taller ones narrow the height.
		if (x > y) {
			float fx = y/x;
			camera.rect = new Rect( (1.0f-fx)*0.5f, 0.0f, fx, 1.0f );
		} else {
			float fy = x/y;
			camera.rect = new Rect( 0.0f, (1.0f-fy)*0.5f, 1.0f, fy);
		}
		Destroy(this);
	}
}
