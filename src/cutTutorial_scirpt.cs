/*
 * Plays a list of tutorial messages on a canvas and reports back to the parent trigger once they
 * are done. Update shows the current message and starts Wait_Sec, which sets nextText to false at
 * once so only one timer runs per message, and advances index when that message's seconds have
 * passed. In giroTutorial mode a message whose condition is set stays until the turn value,
 * measured from its Start reading, passes +1 or -1. In stickTutorial mode every message is timed,
 * and its condition only switches the shared cutscene flag and the "stickTut" animator bool. When
 * the list is used up and close is set, the close trigger fires and the parent trigger's matching
 * check flag is raised.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class cutTutorial_scirpt : MonoBehaviour {
	CanvasScaler cvScaler;

	public Text textComponent;
	public bool close;

	private Animator canvasControl;

	private int index;

	[System.Serializable]
	public class Message_Collection{
		public string text;
		public float sec;
		public bool condition;
	}

	public List<Message_Collection> message;
	private bool nextText=true;

	/// <summary>
	/// A stick message whose condition is still set when its time runs out is cleared here, so
	/// every stick message ends on the timer even without input.
	/// </summary>
	IEnumerator Wait_Sec(float sec){
		nextText=false;
		yield return new WaitForSeconds(sec);
		if (stickTutorial && message[index].condition) {
			message[index].condition = false;
		}
		index++;
		nextText=true;
	}

	float initialAngle;
	public bool giroTutorial;
	public bool stickTutorial;

	void Awake(){
		cvScaler=this.GetComponent<CanvasScaler>();
		cvScaler.referenceResolution = new Vector2(render_size_script.screenWidth,render_size_script.screenHeight);
	}

	void Start () {
		canvasControl = this.GetComponent<Animator> ();
		// Baseline for the turn value: a baseline of 0.2 and a later reading of 1.5 give a
		// curAngle of 1.3, which clears message 2's condition.
		initialAngle = input_control_script.InputRaw.turnDPad;
	}
	
	// Update is called once per frame
	void Update () {
		float curAngle = input_control_script.InputRaw.turnDPad - initialAngle;

		if (giroTutorial && index < message.Count) {
			if(message[index].condition){
				if (index == 2) {
					canvasControl.SetBool ("giroR", true);
					canvasControl.SetBool ("giroL", false);
					if (curAngle > 1f) {
						message [index].condition = false;
					}
					
				} else if (index == 3) {
					canvasControl.SetBool ("giroR", false);
					canvasControl.SetBool ("giroL", true);
					if (curAngle < -1f) {
						message [index].condition = false;
					}
				}
			}else{		
				canvasControl.SetBool ("giroR", false);
				canvasControl.SetBool ("giroL", false);
			}
		}

		if (stickTutorial && index < message.Count) {
			print(index +" || "+ message[index].condition);
			if (message [index].condition) {
				cutScene_Manager_script.inCutScene = false;
				canvasControl.SetBool ("stickTut", true);
			} else if (!message [index].condition) {
				cutScene_Manager_script.inCutScene = true;
				canvasControl.SetBool ("stickTut", false);
			}
		}

		if (message.Count > 0) {
			if (nextText && index < message.Count) {
				textComponent.text = message[index].text;

				// A giro message with its condition set starts no timer, so it stays on screen
				// until the block above clears the condition; the next frame then starts the
				// timer.
				if (giroTutorial && !message[index].condition) {
					StartCoroutine (Wait_Sec (message [index].sec));
				}


				if (stickTutorial) {
					character_controller_script._nullControl = true;
					// Works only while this canvas is a direct child of the trigger object.
					transform.parent.gameObject.GetComponent<inGameCutscn_trigger_script> ().resetPlyTrans = true;
					StartCoroutine (Wait_Sec (message [index].sec));
				}
			} else if (close && index >= message.Count) {
				canvasControl.SetTrigger ("close");

				if(giroTutorial){
					transform.parent.gameObject.GetComponent<inGameCutscn_trigger_script>()._giroCheck = true;
				}

				if (stickTutorial) {
					character_controller_script._nullControl = false;
					transform.parent.gameObject.GetComponent<inGameCutscn_trigger_script> ().resetPlyTrans = false;
					transform.parent.gameObject.GetComponent<inGameCutscn_trigger_script>()._stickCheck = true;
				}
			}
		}
	}
}
