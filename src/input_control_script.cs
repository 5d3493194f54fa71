/*
 * Turns touch gestures and device tilt into shared static values in InputRaw for other scripts to
 * read. Each frame, Update runs touch handling and tilt sensing unless the static enableInput or
 * enableGiro switch is off. While any InputInhibiter is enabled, gestures are cancelled and tilt
 * reads zero, and a touch that begins over an EventSystem hit is ignored. A drag gives forward and
 * turn values in [-1, 1], and a tap gives a one-frame jump. A fast swipe on release sets a
 * shoulder or thrust flag that holds until the smoothed swipe speed falls below swipeRange.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;


//USING STATIC CLASS HERE
public class input_control_script : MonoBehaviour {

	public static bool enableInput = true;
	public static bool enableGiro = true;

	/// <summary>
	/// Static fields, so every instance shares them and they keep their values across scenes.
	/// </summary>
	public static class InputRaw
	{
		public static float inputDelay;
		
		// Raw input
		public static float forwardInput;
		public static float turnInput;
		
		public static float fowardDPad;
		public static float turnDPad;
		
		public static bool jumpInput; // Input for jumping
		
		public static bool shoulderRB; 
		public static bool shoulderLB;
		public static bool thrust_forward; 
		public static bool thrust_backward;
	}
	
	[System.Serializable]
	public class InputSettings
	{
		public string FORWARD_AXIS = "Vertical"; // Axis for moving forward
		public string TURN_AXIS = "Horizontal"; // Axis for turning
		public string JUMP_AXIS = "Jump"; // Buttom for jump
		
		public string FORWARD_DPAD = "Vertical-DPad"; // Axis for moving forward
		public string TURN_DPAD = "Horizontal-DPad"; // Axis for turning
		
		public string SHOULDER_RB = "Shoulder-RB";
		public string SHOULDER_LB = "Shoulder-LB";
		
		public string L_PAD = "PAD_L"; // Axis for left gamepad stick
		
	}
	public InputSettings inputSetting = new InputSettings(); //super important, since i divide it a bit nicer for input later
	/// <summary>
	/// In Touch_Control this is the tap threshold in pixels: a release less than this far from the
	/// origin counts as a jump.
	/// </summary>
	public float inputMinimum = 0.1f;
	
	//additional things
	public float accelFilter = 0.5f;
	/// <summary>
	/// A swipe's smoothed per-frame touch speed, in pixels, must exceed this. The values are
	/// compared squared, so only size matters, not sign.
	/// </summary>
	public float swipeRange = 15.0f;
	
	public float touchYMultiply;
	public float touchXMultiply;
	
	/// <summary>
	/// Per-frame touch deltas, each smoothed by averaging with the newest delta; their signs give
	/// the swipe direction.
	/// </summary>
	float magnitudeX;
	float magnitudeY;
	bool swipeInput;
	
	private Vector2 touchOrigin = -Vector2.one; //missleading position start, should at 0
	private Vector2 touchCurrent = -Vector2.one; //missleading position start, should at 0
	private Vector2 touchPrevious = -Vector2.one; //missleading position start, should at 0
	
	/// <summary>
	/// The tilt baseline captured in Start: x comes from acceleration x and y from acceleration z.
	/// </summary>
	public Vector2 accelInnitRot;
	public Vector2 accelMultiply;
	private bool isTouchDown;

	//use debug for testing purpose only
	void Debug_Log()
	{
		string input = "INPUT LOG : \n";
		input += "\tFORWARD : " + InputRaw.forwardInput.ToString () + "\n";
		input += "\tTURN : " + InputRaw.turnInput.ToString () + "\n";
		input += "\tJUMP : " + InputRaw.jumpInput + "\n";
		input += "\tACCEL INNIT X: " + accelInnitRot.x.ToString ("#.00") + " || Y: " + accelInnitRot.y.ToString ("#.00") + "\n";
		input += "\tACCELEROMETER X: " + Input.acceleration.x.ToString ("#.00") + " || Y: " + Input.acceleration.y.ToString ("#.00") + " || Z: " + Input.acceleration.z.ToString ("#.00") + "\n";
		input += "\tDPAD　　X: " + InputRaw.turnDPad.ToString ("#.00") + " || Y: " + InputRaw.fowardDPad.ToString ("#.00") + "\n";
		input += "\tShoulder LB : " + InputRaw.shoulderLB + " || Shoulder RB : " + InputRaw.shoulderRB + "\n";
		input += "\tMAGNITUDE : " + magnitudeX.ToString() + "\n";
		debug_printer_script.debug_log.Add (input);
	}

	void Start()
	{
		//Setup implosion input 
		InputRaw.inputDelay = inputMinimum;
		
		accelInnitRot = new Vector2 (Input.acceleration.x, Input.acceleration.z);
	}

	void Update () 
	{
		//new touch,check for inhibiters
		if(enableInput)
		{
			Touch_Control ();
		}
		
		if(enableGiro)
		{
			AccelMeter_Sense ();
		}
		
		//for game dignostic
		if(debug_printer_script.debugSystemActive)
		{
			Debug_Log();
		}
	}
	
	
	//disable if on UI menu
	bool IsPointerOverUIObject()
	{
		// Uses the first touch's screen position. A hit from any raycaster of the current
		// EventSystem counts.
		Vector3 touch = InputUtl.GetTouchPosition ();
		PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
		eventDataCurrentPosition.position = new Vector2 (touch.x, touch.y);
		List<RaycastResult> results = new List<RaycastResult>();
		EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
		return results.Count > 0;
	}
	
	
	//17/07, bugs when entering menu
	void TouchCancel()
	{
		// Clearing isTouchDown makes later Moved, Stationary and Ended phases of the same touch be
		// ignored until a new touch begins.
		isTouchDown = false;
		swipeInput = false;
		
		InputRaw.forwardInput = 0;
		InputRaw.turnInput = 0;
		InputRaw.thrust_forward = false;
		InputRaw.thrust_backward = false;
		
		InputRaw.shoulderLB = false;
		InputRaw.shoulderRB = false;
	}
	
	void Touch_Control ()
	{
		// Cleared first in every call, so a jump set at Ended lasts exactly one frame.
		InputRaw.jumpInput = false;
		
		// Handle native touch events
		switch (InputUtl.GetTouch()) 
		{
		case TouchPhase.Began:
			
			//just a function if over UI thing, and make sure it not trigger anyway
			if (IsPointerOverUIObject() || InputInhibiter.isInhibit)   
			{
				// A rejected touch leaves isTouchDown false, so the rest of that touch is ignored.
				break;
			}
			
			isTouchDown = true;
			
			magnitudeX = 0;
			magnitudeY = 0;
			
			// All three start at the touch point, so the first deltas are zero.
			touchOrigin = touchCurrent = touchPrevious = InputUtl.GetTouchPosition();

			break;
			
		case TouchPhase.Moved:
			
			if(!isTouchDown )
			{
				break;
			}
			
			if(InputInhibiter.isInhibit)
			{
				TouchCancel ();
				break;
			}
			
			touchCurrent = InputUtl.GetTouchPosition();
			
			//forward and side value
			InputRaw.forwardInput = Mathf.Clamp ((touchCurrent.y - touchOrigin.y) / (Screen.width * 0.25f) * touchYMultiply, -1, 1);
			InputRaw.turnInput = Mathf.Clamp ( (touchCurrent.x - touchOrigin.x) / (Screen.width * 0.5f) * touchXMultiply, -1, 1);;
			
			break;
			
		case TouchPhase.Stationary:
			
			if(!isTouchDown )
			{
				break;
			}
			
			if(InputInhibiter.isInhibit)
			{
				TouchCancel ();
				break;
			}
			
			//stop the ball
			touchCurrent = InputUtl.GetTouchPosition();
			break;
			
		case TouchPhase.Ended:
			
			//just to make sure
			if(!isTouchDown)
			{
				break;
			}
			
			if(InputInhibiter.isInhibit)
			{
				TouchCancel ();
				break;
			}
			
			isTouchDown = false;
			// touchCurrent is not refreshed at Ended, so this measures to the last Moved or
			// Stationary position, not the release point.
			float distance = (touchCurrent - touchOrigin).magnitude;
			
			//jump trigger
			if( distance < inputMinimum)
			{
				InputRaw.jumpInput = true;
			}
			else
			{
				// A tap barely moves, so only a drag needs forward and turn zeroed on release.
				InputRaw.forwardInput = 0;
				InputRaw.turnInput = 0;
			}
			
			//boost trigger
			if(!swipeInput)
			{
				// The larger axis wins. With magnitudeX 20, magnitudeY -5 and swipeRange 15, 400 >
				// 25 and 400 > 225, so shoulderRB is set.
				if(magnitudeX * magnitudeX > magnitudeY * magnitudeY)
				{
					if(magnitudeX * magnitudeX > swipeRange * swipeRange)
					{	
						if(magnitudeX > 0)
						{
							InputRaw.shoulderRB = true;
						}
						else
						{
							InputRaw.shoulderLB = true;
						}
						
						swipeInput = true;
					}
				}
				else if(magnitudeY * magnitudeY > swipeRange * swipeRange)
				{
					if(magnitudeY > 0)
					{
						InputRaw.thrust_forward = true;
					}
					else
					{
						InputRaw.thrust_backward = true;
					}
					
					swipeInput = true;
				}
			}
			
			break;
		}
		
		
		//Disable boost trigger
		if(swipeInput && magnitudeX*magnitudeX < swipeRange *swipeRange && magnitudeY*magnitudeY < swipeRange *swipeRange)
		{
			swipeInput = false;
			
			InputRaw.shoulderRB = false;
			InputRaw.shoulderLB = false;
			InputRaw.thrust_forward = false;
			InputRaw.thrust_backward = false;
		}
		
		//Store touch delta for buffering magnitude
		magnitudeX = Mathf.Lerp (magnitudeX, touchCurrent.x - touchPrevious.x, 0.5f);
		magnitudeY = Mathf.Lerp (magnitudeY, touchCurrent.y - touchPrevious.y, 0.5f);
		
		// Store touch position
		touchPrevious = touchCurrent;
		
	}
	
	
	//give input variable a double for accel sense
	void AccelMeter_Sense ()
	{
		if(InputInhibiter.isInhibit)
		{
			// While inhibited, tilt is zeroed at once rather than eased.
			InputRaw.fowardDPad = 0;
			InputRaw.turnDPad = 0;
			return;
		}
		
		//2015/01/15
		InputRaw.fowardDPad = Mathf.Lerp (InputRaw.fowardDPad, (Input.acceleration.z - accelInnitRot.y) * accelMultiply.y, accelFilter * Time.deltaTime * time_manager_script.time_Multiply);
		InputRaw.turnDPad = Mathf.Lerp (InputRaw.turnDPad, (Input.acceleration.x - accelInnitRot.x) * accelMultiply.x, accelFilter * Time.deltaTime * time_manager_script.time_Multiply);
	}
	
	
	
	
	//old version of input
	void Joystick_Control ()
	{
		// The same inhibit reset as TouchCancel, plus jump.
		if(InputInhibiter.isInhibit)
		{
			InputRaw.forwardInput = 0;
			InputRaw.turnInput = 0;
			InputRaw.jumpInput = false;
			
			InputRaw.thrust_forward = false;
			InputRaw.thrust_backward = false;
			
			InputRaw.shoulderLB = false;
			InputRaw.shoulderRB = false;
			
			swipeInput = false;
			
			return;
		}
		
		//raw joystick input & cancel is nececssary
		if(InputUtl.GetTouch() == TouchPhase.Canceled)
		{
			InputRaw.forwardInput = Input.GetAxis (inputSetting.FORWARD_AXIS);
			InputRaw.turnInput = Input.GetAxis (inputSetting.TURN_AXIS);
			
			if (Input.GetButtonDown(inputSetting.JUMP_AXIS))
			{
				InputRaw.jumpInput = true;
			}
			else
			{
				InputRaw.jumpInput = false;
			}
			
			//some use style
			if(!swipeInput)
			{
				if(Input.GetButton("Boost"))
				{
					if(Input.GetAxis (inputSetting.FORWARD_AXIS) > inputMinimum)
					{
						InputRaw.thrust_forward = true;
					}
					else if(Input.GetAxis (inputSetting.FORWARD_AXIS) < -inputMinimum)
					{
						InputRaw.thrust_backward = true;
					}
					else if(Input.GetAxis (inputSetting.TURN_AXIS) < -inputMinimum)
					{
						InputRaw.shoulderLB = true;
					}
					else if(Input.GetAxis (inputSetting.TURN_AXIS) > inputMinimum)
					{
						InputRaw.shoulderRB = true;
					}
					
					swipeInput = true;
					
				}
			}
		}
		
		//2015/01/15
		InputRaw.fowardDPad = Input.GetAxis(inputSetting.FORWARD_DPAD);
		InputRaw.turnDPad = Input.GetAxis(inputSetting.TURN_DPAD);
		
	}
	
}
