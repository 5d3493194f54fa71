/*
 * Waits until the world builder and its current block exist, then reparents this object under that
 * block's spawn joint and switches itself off.
 */
using UnityEngine;
using System.Collections;

public class WorldBlockRegister : MonoBehaviour {
	void Start() {
		StartCoroutine(Registration());
	}

	IEnumerator Registration() {
		yield return new WaitUntil(() => world_build_script.instance && world_build_script.instance.currentBlock);
		transform.parent = world_build_script.instance.currentBlock.spawnJoint.transform;
		this.enabled = false;
	}
}
