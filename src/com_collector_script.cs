using UnityEngine;
using UnityEngine.UI;
using PlayerData;

public class com_collector_script : MonoBehaviour {
    public Text text;
    public Animator uiAnimator;

    public DialogSequencer dialogSequencer;

    // Use this for initialization
    void Awake () {
        // An Animator on this object replaces the one set in the inspector.
        if (GetComponent<Animator>()) {
            uiAnimator = GetComponent<Animator>();
        }

    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
