using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Text fields for the quest detail popup; it has no logic of its own.
/// </summary>
public class quest_infoBox_script : MonoBehaviour {
    public Text questTitle;
    public Text questRequire;
    public Text questReward;
    public Text questDescription;

	// Use this for initialization
	void Start () {
        
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
