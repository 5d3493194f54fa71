using UnityEngine;

/// <summary>
/// Spectator map camera script with no behaviour yet.
/// </summary>
public class map_cam_script : MonoBehaviour {

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
