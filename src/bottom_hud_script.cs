/*
 * Animates a bottom HUD and an on-screen joystick from touch state, and turns booster button
 * touches into shoulder-button input. Update polls InputUtl each frame and flips joyClick and the
 * "touch_Control" animator flag when touch starts or ends. While touched with no menu open, the
 * joystick eases toward the touch point; otherwise it eases back to its local origin. LateUpdate
 * copies the cutscene state into the "cutScene" flag, but only when that state changes.
 */
using UnityEngine;

public class bottom_hud_script : MonoBehaviour {

	public Transform joystickHud ;

	bool joyClick , boostL = true , boostR = true;

	Vector3 joyInnitPos ;

	Animator animator ;

	bool cutUpdate ;
	
	// Use this for initialization
	void Start () {

		animator = GetComponent < Animator >();

	}
	
	// Update is called once per frame
	void Update () {

		UpdateTouchEnabled();

		if (joyClick && !character_controller_script._menuState){

			// Vector3.zero marks "not yet recorded", so the start position is captured on the
			// first touched frame.
			if (joyInnitPos == Vector3.zero) joyInnitPos = joystickHud.position;

			JoystickPosUpdate();
		}

		else if (!joyClick || character_controller_script._menuState){

			JoystickPosReset();

		}


	}

	void LateUpdate() {

		bool cutSceneBool = cutScene_Manager_script.inCutScene;

		if (cutSceneBool && !cutUpdate){
			
			animator.SetBool("cutScene" , true);
			
			cutUpdate = true;
		}
		
		else if (!cutSceneBool && cutUpdate){
			
			animator.SetBool("cutScene" , false);
			
			cutUpdate = false;
		}
		
	}

	void UpdateTouchEnabled () {

		if (!joyClick && InputUtl.IsTouch()){
			
			animator.SetBool("touch_Control" , true);
			
			joyClick = true ;
		}
		
		else if (joyClick && !InputUtl.IsTouch()){
			
			animator.SetBool("touch_Control" , false);
			
			joyClick = false ; 
		}

	}

	public void OnJoystickTouch () {

	}

	public void OnJoystickRelease () {
	
	}

	public void JoystickPosUpdate () {

		if (InputUtl.GetTouch() != TouchPhase.Canceled){
			
			Vector3 temp_TouchPos = InputUtl.GetTouchPosition();

			// At 60 fps with time_Multiply 1 the factor is 30/60 = 0.5, halving the gap each
			// frame.
			joystickHud.position = Vector3.Lerp( joystickHud.position , temp_TouchPos, 30f * Time.deltaTime * time_manager_script.time_Multiply);

		}
	}

	public void JoystickPosReset () {

		// This compares distances from the world origin, not positions, and does nothing until a
		// start position has been recorded.
		if (joystickHud.position.sqrMagnitude != joyInnitPos.sqrMagnitude && joyInnitPos != Vector3.zero) {

			joystickHud.localPosition = Vector3.Lerp(joystickHud.localPosition, Vector3.zero, 10f * Time.deltaTime * time_manager_script.time_Multiply);
		}
	}

	public void OnBoosterLTouch () {

		// If touch fires again before release, the flag is cleared, so shoulderLB is true for one
		// call.
		if (boostL){

			input_control_script.InputRaw.shoulderLB = true;

			boostL =  false;
		}

		else input_control_script.InputRaw.shoulderLB = false;

	}

	public void OnBoosterLRelease () {

		input_control_script.InputRaw.shoulderLB = false;

		boostL =  true;
	}

	public void OnBoosterRTouch () {

		if (boostR){
			
			input_control_script.InputRaw.shoulderRB = true;
			
			boostR =  false;
		}

		else input_control_script.InputRaw.shoulderRB = false;

	}

	public void OnBoosterRRelease () {

		input_control_script.InputRaw.shoulderRB = false;

		boostR =  true;

	}


}
