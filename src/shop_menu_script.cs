using UnityEngine;

/// <summary>
/// Has no logic of its own.
/// </summary>
public class shop_menu_script : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
	}
}
