/*
 * Runs an in-game cutscene. Start raises the shared cutscene flag, zeroes and disables input,
 * hides the EventSystem, spawns the canvas as a child and starts a timer of cutLenght seconds.
 * When the timer ends, the component either restores input and destroys itself, or, with
 * tutorialGiro set, hides its children and moves on to the giro tutorial and then the stick
 * tutorial. Those tutorial canvases are spawned as children and report back by setting _giroCheck
 * and _stickCheck on this component. While teleportPlyTrans or resetPlyTrans is set, the
 * Player-tagged object is moved every frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class inGameCutscn_trigger_script : MonoBehaviour {
	GameObject inputControl;
	GameObject eventSys;

	public GameObject _canvas;
	GameObject _plyPrefab;
	public Vector3 initialPos;
	public Quaternion initialRot;

	public bool teleportPlyTrans;
	public Transform teleportSpot;
	public bool resetPlyTrans;

	bool seqFinish;

	public float cutLenght = 5f;

	public bool tutorialGiro;
	public bool tutorialStick;

	public List<GameObject> childPrefab;

	public GameObject _giroCanvas;
	bool _giroInitiate;
	public bool _giroCheck;

	public GameObject _stickCanvas;
	bool _stickInitiate;
	public bool _stickCheck;

	IEnumerator Wait_Sec(float sec){
		yield return new WaitForSeconds(sec);
		if(tutorialGiro){
			seqFinish = true;
			DeactiveChild();
		}else{
			input_control_script.enableInput = true;
			input_control_script.enableGiro = true;
			if (eventSys) {
				eventSys.SetActive (true);
			}
			cutScene_Manager_script.inCutScene = false;
			DestroyImmediate(this.gameObject);
		}
	}

	void TeleportPlyTrans(){
		if(_plyPrefab && teleportSpot){
			_plyPrefab.transform.position = teleportSpot.position;
			_plyPrefab.transform.rotation = teleportSpot.rotation;
		}
	}

	void ResetPlyTrans(){
		if(_plyPrefab){
			// Eases the player toward a point 1.45 units above this object. The factor deltaTime ×
			// time_Multiply is about 1/60 at 60 fps with a multiplier of 1, so each frame closes
			// that fraction of the remaining gap.
			_plyPrefab.transform.position = Vector3.Lerp(_plyPrefab.transform.position,transform.position+(Vector3.up*1.45f),1*Time.deltaTime*time_manager_script.time_Multiply);
			_plyPrefab.transform.rotation = Quaternion.Lerp(_plyPrefab.transform.rotation,transform.rotation,1*Time.deltaTime*time_manager_script.time_Multiply);
		}
	}

	void Start () {
		cutScene_Manager_script.inCutScene = true;

		input_control_script.InputRaw.forwardInput = 0f;
		input_control_script.InputRaw.turnInput = 0f;
		input_control_script.InputRaw.turnDPad = 0;

		input_control_script.enableInput = false;
		input_control_script.enableGiro = false;

		eventSys = GameObject.Find ("EventSystem");
		if (eventSys) {
			eventSys.SetActive (false);
		}

		if (_canvas != null) {
			// The canvas is spawned before the child scan below, so it ends up in childPrefab and
			// DeactiveChild hides it too.
			_canvas = Instantiate (_canvas, transform)as GameObject;
		}

		for(int i=0; i< transform.childCount; i++){
			childPrefab.Add(transform.GetChild(i).gameObject);
		}

		_plyPrefab = GameObject.FindGameObjectWithTag("Player");
		// Throws if no object carries the Player tag.
		initialPos = _plyPrefab.transform.position;
		initialRot = _plyPrefab.transform.rotation;

		StartCoroutine(Wait_Sec(cutLenght));
	}

	void Update () {
		if (tutorialGiro && seqFinish) {
			GiroTest ();
		}

		if (tutorialStick && _giroCheck) {
			StickTest ();
		}

		if (teleportPlyTrans) {
			TeleportPlyTrans ();
		}

		if (resetPlyTrans) {
			ResetPlyTrans ();
		}
	}

	void DeactiveChild(){
		for(int i=0; i< childPrefab.Count; i++){
			childPrefab[i].SetActive(false);
		}
	}

	void GiroTest() {
		if (!_giroInitiate && !_giroCheck) {
			input_control_script.enableInput = false;
			input_control_script.enableGiro = true;

			// The clone replaces the prefab reference, so the _giroCheck branch below destroys the
			// clone; _giroInitiate stops a second spawn.
			_giroCanvas = Instantiate (_giroCanvas, transform)as GameObject;

			_giroInitiate = true;
		}
		else if(_giroCheck && _giroCanvas){
			DestroyImmediate (_giroCanvas.gameObject);
		}
	}

	void StickTest() {
		if (!_stickInitiate && !_stickCheck) {
			input_control_script.enableInput = false;
			input_control_script.enableGiro = false;
			_stickCanvas = Instantiate (_stickCanvas, transform)as GameObject;

			_stickInitiate = true;
		}
		else if(_stickCheck){
			// The final step: once the stick check is done, the same restore as the non-tutorial
			// ending runs, and the trigger removes itself.
			DestroyImmediate (_stickCanvas.gameObject);

			input_control_script.enableInput = true;
			input_control_script.enableGiro = true;
			if (eventSys) {
				eventSys.SetActive (true);
			}
			cutScene_Manager_script.inCutScene = false;
			DestroyImmediate(this.gameObject);
		}
	}
}
