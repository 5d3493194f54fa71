/*
 * Raises actionTriggerChanged with true when an object on the player layer enters this trigger box
 * and false when it leaves, and mirrors that state in col_Enter.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class world_blockCol_script : MonoBehaviour {
	public Color default_color;
	public Color enter_color;

	public bool col_Enter;
	public LayerMask plyLayer;
	private int detectLayerInt;
	public event System.Action<bool> actionTriggerChanged;

	// Use this for initialization
	void Start () {
		// Log base 2 turns a one-layer mask into its layer number; for example, 256 gives 8.
		detectLayerInt = (int)Mathf.Log (plyLayer.value, 2);
	}

	void OnTriggerEnter(Collider other){
		if (other.gameObject.layer == detectLayerInt) {
			col_Enter = true;
			if (actionTriggerChanged != null) {
				actionTriggerChanged (true);
			}
		}
	}

	void OnTriggerExit(Collider other){
		if (other.gameObject.layer == detectLayerInt) {
			col_Enter = false;
			if (actionTriggerChanged != null) {
				actionTriggerChanged (false);
			}
		}
	}
}
