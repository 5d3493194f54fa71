using UnityEngine;

public class time_manager_script : MonoBehaviour
{
	// Game speed: 1 is normal, lower is slow motion.
	public static float time_Multiply = 1f;

	// Frame time scaled by the game speed (the fixed step inside FixedUpdate).
	public static float deltaTime
	{
		get { return Time.deltaTime * time_Multiply; }
	}
}
