using UnityEngine;

/// <summary>
/// Has no behaviour; it only requires a SphereCollider on its object.
/// </summary>
[RequireComponent(typeof(SphereCollider))]
public class quest_tutorial_script : MonoBehaviour {


	// Use this for initialization
	void Start () {

	}

	// Update is called once per frame
	void Update () {

	}
}
