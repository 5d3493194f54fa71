/*
 * Reparents the main camera under this object at zero local offset and sets its Animator's
 * menu_bool on every physics step.
 */
using UnityEngine;

public class camera_inMenu_script : MonoBehaviour {

	public enum CameraState
	{
		Main,
		Console,
		Customize,
		Head,
		Body,
		Leg,
		Arm
	}

	public Transform mainCam;
	public Animator cam_Anim;

	void Start () 
	{
		mainCam = GameObject.FindGameObjectWithTag ("MainCamera").transform;
		
		cam_Anim = mainCam.gameObject.GetComponent<Animator>();
		
		if(mainCam != null)
		{
			mainCam.parent = this.transform;
			mainCam.localPosition = Vector3.zero;
			mainCam.localRotation = Quaternion.identity;
		}
		else
		{
			Debug.Log ("No Main Camera finded!");
		}
	}
	
	void OnDestroy()
	{
		// Only this method clears the flag that FixedUpdate keeps setting.
		cam_Anim.SetBool ("menu_bool", false);
	}
	
	void Update () 
	{

	}
	
	void FixedUpdate () 
	{
		if(mainCam != null)
		{
			FixUpdateCam();
		}
	}
	
	void FixUpdateCam()
	{
		cam_Anim.SetBool("menu_bool", true);
	}
	
}
