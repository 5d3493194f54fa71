/*
 * Every half second, copies camLight_setup_script's lerpTime to this Animator's "Blend" and flips
 * its "underwater" bool when world_build_script reports this position entering or leaving water.
 * The underWater flag limits SetBool to real changes. A singleton missing at Start stays null, and
 * its branch is skipped.
 */
using UnityEngine;

public class fCam_anim_control : MonoBehaviour {
	private world_build_script wBuildScript;
	private camLight_setup_script wCamLight;
	private Animator animControl;
	private bool underWater = false;

	// Use this for initialization
	void Start () {
		wBuildScript = world_build_script.instance;
		wCamLight = camLight_setup_script.instance;
		animControl = this.GetComponent<Animator>();
		InvokeRepeating ("camAnim_State_Update", 0.5f, 0.5f);
	}
	
	// Update is called once per frame
	void Update () {
	}

	void camAnim_State_Update(){
		if (wCamLight) {
			animControl.SetFloat("Blend", wCamLight.lerpTime);
		}

		if (wBuildScript) {
			if (!underWater) {
				if (wBuildScript.IsInWater(transform.position)) {
					animControl.SetBool ("underwater", true);
					underWater = true;
				}
			} else if (underWater) {
				if (!wBuildScript.IsInWater (transform.position)) {
					animControl.SetBool ("underwater", false);
					underWater = false;
				}
			}
		}
	}
}
