/*
 * Holds a mission's detect layer, clear flag, radar marker and operator paths, requires a
 * SphereCollider, and has no behavior of its own.
 */
using UnityEngine;

[RequireComponent( typeof( SphereCollider ) )]
public class quest_mission_class : MonoBehaviour {
    public LayerMask detectLayer;
    public int detectLayerInt;
    [HideInInspector] public quest_manager_script parentManager;
    public bool clearObjective;
    [HideInInspector] public GameObject radarSprite;
    public string introOpPath;
    public interact_chr_SObj introOp;
    public string postOpPath;
    public interact_chr_SObj postOp;

    // Use this for initialization
    void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	}
}
