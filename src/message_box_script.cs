using UnityEngine;
using UnityEngine.UI;

public class message_box_script : MonoBehaviour {
    public Text messageText;

	// Use this for initialization
	void Start () {
	
	}

	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Closing the message always goes back to the top screen.
    /// </summary>
    public void OnClose(){
        SingletonBehaviour<loading_scn_script>.instance._Load(SceneList.Start_TopScreen_000, null);
    }
}
