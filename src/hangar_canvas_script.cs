using UnityEngine;

public class hangar_canvas_script : MonoBehaviour {
	static public hangar_canvas_script instance;

	public GameObject interactCanvas;

	void Awake () {
		// The first instance stays; any later copy destroys its whole GameObject.
		if(instance==null)	instance=this;
		else Destroy(this.gameObject);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
