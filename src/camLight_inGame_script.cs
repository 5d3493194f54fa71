using UnityEngine;

/// <summary>
/// camera light setup in game
/// </summary>
public class camLight_inGame_script : MonoBehaviour {
	
	/// <summary>
	/// Declared here but not referenced by this class.
	/// </summary>
	public enum LightState{
		Midday,
		Morning,
		Evenning,
		Night,
	}

	// Use this for initialization
	void Start () {
	}

	void Update () {
	}
}
