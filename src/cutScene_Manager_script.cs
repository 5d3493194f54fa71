/*
 * Copies the static cutscene flag into an Inspector-visible field every frame.
 */
using UnityEngine;

public class cutScene_Manager_script : MonoBehaviour {
	static public bool inCutScene;

	public bool inCut;

	void Update() {
		inCut = inCutScene;
	}
}
