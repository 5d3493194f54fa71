/*
 * Sets the camera viewport once in Awake so its image keeps the aspectX:aspectY ratio, centred
 * with bars on the spare sides.
 */
using UnityEngine;

public class ui_particle_Camera_ratio : MonoBehaviour {
	public float aspectX;
	public float aspectY;
	private float targetAspect;

	void Awake() {
		SetAspect (new Vector2(Screen.width, Screen.height));
	}

	void SetAspect(Vector2 screenSize) {
		Camera cam = GetComponent<Camera> ();
		if (cam) {
			targetAspect = aspectX / aspectY;
			float currentAspect = screenSize.x / screenSize.y;
			float letterBox = currentAspect / targetAspect;
			// Example with a 16:9 target: at 1920×1440, letterBox is 0.75, so the height becomes
			// 0.75 and y 0.125. At 2560×1080, pillarBox is 0.75, so the width becomes 0.75 and x
			// 0.125.
			if (letterBox < 1) {
				Rect r = cam.rect;
				r.width = 1;
				r.height = letterBox;
				r.x = 0;
				r.y = (1 - letterBox) / 2;
				cam.rect = r;
			} else {
				float pillarBox = 1 / letterBox;
				Rect r = cam.rect;
				r.width = pillarBox;
				r.height = 1;
				r.x = (1 - pillarBox) / 2;
				r.y = 0;
				cam.rect = r;
			}
		}
	}
}
