using UnityEngine;

// Renders at a fixed height, the width following the screen's aspect; the UI uses this size as its reference.
public class render_size_script : MonoBehaviour
{
	public static int screenWidth = 1280;
	public static int screenHeight = 720;

	void Awake()
	{
		if (Screen.height > 0)
			screenWidth = Mathf.RoundToInt(Screen.width * (float)screenHeight / Screen.height);
		Screen.SetResolution(screenWidth, screenHeight, true);
	}
}
