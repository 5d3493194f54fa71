/*
 * Shows a list of messages one after another on a text component, each for its own number of
 * seconds; Wait_Sec clears nextText so only one timer starts per message. After the last message,
 * while close is set, the close animation is triggered and, if selfClose is set, the object is
 * destroyed at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class text_collector_script : MonoBehaviour {
	CanvasScaler cvScaler;

	public Text textComponent;
	public bool close;

	public bool selfClose;

	private Animator canvasControl;

	private int index;

	[System.Serializable]
	public class Message_Collection{
		public string text;
		public float sec;	
	}

	public List<Message_Collection> message;
	private bool nextText=true;

	IEnumerator Wait_Sec(float sec){
		nextText=false;
		yield return new WaitForSeconds(sec);
		index++;
		nextText=true;
	}

	void Awake(){
		cvScaler=this.GetComponent<CanvasScaler>();
		cvScaler.referenceResolution = new Vector2(render_size_script.screenWidth,render_size_script.screenHeight);
	}

	void Start () {
		canvasControl = this.GetComponent<Animator> ();
	}
	
	// Update is called once per frame
	void Update () {
		if (message.Count > 0) {
			if (nextText && index < message.Count) {
				textComponent.text = message [index].text;
				StartCoroutine (Wait_Sec (message [index].sec));
			} else if (close && index >= message.Count) {
				canvasControl.SetTrigger ("close");
				if(selfClose)	DestroyImmediate (this.gameObject);
			}
		}
	}
}
