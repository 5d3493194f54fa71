/*
 * Drives the in-game camera rig, handing control between an Animator and code-driven tracking of
 * the player. Update sets Animator flags when the menu state changes and plays the intro until the
 * Animator reaches LR_Blend, then re-enables player control. From then on, while outside the menu,
 * it aims the camera from the player's acceleration. LateUpdate eases the rig after the player
 * each frame and feeds the forward, side and left/right blend floats to the Animator. It reads all
 * movement values from the player's character_controller_script.
 */
using UnityEngine;

public class camera_inGame_script : MonoBehaviour {

	public enum CameraState
	{
		Forward,
		Boost,
		StrafeR,
		StageL,
		Backward,
		AimR,
		AimL,
		AimRL
	}
	
	public string playerTag;

	public Transform player;
	public Transform mainCam;
	
	//normal sequence
	public Animator cam_Anim;
	
	//cam fixupdate setting
	public Vector3 offset_cam_pos;
	public Transform target_cam;
	
	private Vector3 previousPos;
	public bool rawReset;
	public bool editTarget;
	
	character_controller_script characterController;
	public bool isIntro;
	public bool isHangar;
	bool introStarted;
	public float damping = 1;
	/// <summary>
	/// Starts at -1. FixUpdateCam pushes it toward the sign of its current value, so it settles
	/// near -1 or 1 before being written to L_R_float.
	/// </summary>
	public float side_pos_buffer = - 1;
	
	void Awake()
	{
		// Blocks player control before any Start runs; control is handed back in Update once the
		// intro reaches LR_Blend.
		character_controller_script.DisableControl (true, false);
	}
	
	void Start () 
	{
		if(player == null)
		{
			player = GameObject.FindGameObjectWithTag (playerTag).transform;
		}

		if(player)
		{
			characterController = player.GetComponent<character_controller_script>();
		}
		
		if(target_cam == null)
		{
			target_cam = GameObject.FindGameObjectWithTag ("cam_Target").transform;
		}
	}
	
	
	void Update () 
	{
		// The intro starts once outside the menu; isIntro is cleared in the frame LR_Blend is
		// reached, and from then on normal camera tracking takes over.
		if(character_controller_script._menuState == false && !introStarted)
		{
			introStarted = true;
			cam_Anim.SetBool("intro_begin", true);
			isIntro = true;
			//happenning on intro
			cam_Anim.SetInteger("intro_id", 0);
		}
		else if (character_controller_script._menuState == true && !isHangar) 
		{
			cam_Anim.SetBool("menu_bool", true);
			// isHangar is set once and nothing in this class clears it, so from here on LateUpdate
			// stops tracking the rig.
			isHangar = true;
		}

		
		if(player != null && mainCam != null)
		{
			// During the menu or the intro the Animator owns the camera; code tracking runs only
			// when both are over.
			if(!character_controller_script._menuState && !isIntro)
			{
				UpdateCamera();
			}
			else
			{
				AnimatorStateInfo animatorInfo = cam_Anim.GetCurrentAnimatorStateInfo(0);
				
				if(animatorInfo.IsName("LR_Blend") && isIntro)
				{
					//introduction end here
					character_controller_script.EnableControl();
					isIntro = false;
					
				}
				else if(cam_Anim.GetCurrentAnimatorStateInfo(0).IsName("intro_01") && isIntro)
				{
					// intro_begin is cleared once the Animator has entered intro_01, so the flag
					// is only held for the transition into it.
					cam_Anim.SetBool("intro_begin", false);
				}
			}
		}
		else
		{
			Debug.Log ("No Main Camera finded!");
		}
	}
	
	void LateUpdate () 
	{
		if(characterController != null && cam_Anim != null && !isHangar)
		{
			FixUpdateCam();
		}
		else if(!isHangar)
		{
			Debug.Log ("No Animator finded!");
		}
	}
	
	void UpdateCamera()
	{
		// Rotating (0, -accelForward, 0) into camera space shifts the look point down the camera's
		// up axis. For example, accelForward 2 aims 2 units below target_cam, tilting the view.
		Vector3 rawVelRot = mainCam.rotation * new Vector3 (0, characterController.accelForward * -1, 0);
		mainCam.LookAt (target_cam.position + rawVelRot);
		
		if(!rawReset)
		{
			//side vel
			mainCam.Rotate (Vector3.forward, characterController.accelTurn * -30);
			
			//while it looking at 'something' ,it will lerp player toward it
			this.transform.rotation = Quaternion.Lerp (transform.rotation, mainCam.rotation, damping * Time.deltaTime * time_manager_script.time_Multiply);
		}
	}
	
	void FixUpdateCam()
	{
		//change dis,because the object pool had a bug
		cam_Anim.SetFloat ("forward_float", Mathf.Lerp (cam_Anim.GetFloat ("forward_float"), characterController.velocity.z / 100, Time.deltaTime * 5));
		
		cam_Anim.SetFloat ("side_float", Mathf.Lerp (cam_Anim.GetFloat ("side_float"), characterController.camVel.x / characterController.moveSetting.forwardVel, Time.deltaTime * 1.5f));
		
		// The target sits 0.75 below the player and shifted against camVel: 0.025 per unit of z
		// along the rig's forward and 0.05 per unit of x along its right. For example, camVel.z 20
		// places it 0.5 units back.
		transform.position = Vector3.Lerp(transform.position, player.transform.position + 0.05f * transform.forward *-characterController.camVel.z * 0.5f + 0.05f * transform.right * -characterController.camVel.x + Vector3.up * -0.75f, damping * Time.deltaTime * time_manager_script.time_Multiply * 3);
		
		// The buffer follows the current side ratio only while turning or strafing; otherwise it
		// keeps its last side.
		if(characterController.accelTurn != 0 || characterController.accelSideWay != 0)
		{
			side_pos_buffer = Mathf.Lerp (side_pos_buffer, characterController.camVel.x / characterController.moveSetting.forwardVel, Time.deltaTime * 5);
		}
		
		// The buffer is then driven to a full -1 or 1 by its sign; an exact 0 stays 0.
		if(side_pos_buffer > 0)
		{
			side_pos_buffer = Mathf.Lerp (side_pos_buffer, 1, Time.deltaTime * 1.5f);
		}
		else if(side_pos_buffer < 0)
		{
			side_pos_buffer = Mathf.Lerp (side_pos_buffer, -1, Time.deltaTime * 1.5f);
		}
		
		cam_Anim.SetFloat ("L_R_float", side_pos_buffer);
	}
	
}
