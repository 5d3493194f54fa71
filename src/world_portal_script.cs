/*
 * Trigger on a block's gate: when an object on the player layer enters, it passes gateDirection to
 * the block script two levels up.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class world_portal_script : MonoBehaviour {
	public Color color;
	private bool col_Enter = false;
	public Vector2 gateDirection;

	private world_block_script wBlockScript;
	public LayerMask plyLayer;
	private int detectLayerInt;
	// Use this for initialization
	void Start() {
		// Converts the mask to a layer number with log base 2, which matches a mask with a single
		// bit set: value 256 gives layer 8.
		detectLayerInt = (int)Mathf.Log(plyLayer.value, 2);
		if (transform.parent.parent != null) {
			wBlockScript = transform.parent.parent.GetComponent<world_block_script>();
		}
	}

	void OnTriggerEnter(Collider other) {
		if (other.gameObject.layer == detectLayerInt) {
			col_Enter = true;
			if (wBlockScript != null) {
				wBlockScript.updatePortal(gateDirection);
			}
		}
	}

	void OnTriggerExit(Collider other) {
		if (other.gameObject.layer == detectLayerInt) {
			col_Enter = false;

		}
	}
}
