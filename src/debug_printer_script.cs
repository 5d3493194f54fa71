using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Shows the lines other scripts logged since the last frame, then clears them.
public class debug_printer_script : MonoBehaviour
{
	public static List<string> debug_log = new List<string>();
	public static bool debugLogicActive;
	public static bool debugSystemActive;

	public Text logText;

	void Update()
	{
		if (logText)
			logText.text = string.Join("", debug_log);
		debug_log.Clear();
	}
}
