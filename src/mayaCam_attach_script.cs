/*
 * Parents this camera to the first child of an animated rig, then each frame sets its field of
 * view from the local X rotation of that child's own first child, using 180 minus X whenever the Y
 * rotation is above zero.
 */
using UnityEngine;

public class mayaCam_attach_script : MonoBehaviour {
	public GameObject animCam;

	private Transform baseJoint;
	private Transform fovJoint;

	// Use this for initialization
	void Start () {
		baseJoint = animCam.transform.GetChild(0);
		fovJoint = baseJoint.transform.GetChild(0);

		
		transform.parent = baseJoint.transform;
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
	}
	
	// Update is called once per frame
	void Update () {
		float angle = 0;
		if(fovJoint.transform.localEulerAngles.y > 0 ){
			angle = 180 - fovJoint.transform.localEulerAngles.x;
		}else{
			angle = fovJoint.transform.localEulerAngles.x;
		}

		GetComponent<Camera>().fieldOfView = angle;
	}
}
