/*
 * Spawns the cloud prefab under this object. Once world_build_script exposes a player, it keeps
 * the clouds 60 units above that player each frame and passes the player's velocity to the
 * cloud_plane_wPosUv on each of the first three children.
 */
using UnityEngine;

public class cloud_holder_script : MonoBehaviour {
	public GameObject could_Prefab ;
	GameObject player;
	GameObject[] child = new GameObject[3];
	// Use this for initialization
	void Start () {
		could_Prefab = Instantiate (could_Prefab) as GameObject;
		could_Prefab.transform.parent = this.transform;

		for (int i = 0; i < child.Length; i++) {
			child [i] = could_Prefab.transform.GetChild (i).gameObject;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (player==null && world_build_script.instance) {
			player = world_build_script.instance.ply;
		}

		if (player) {
			could_Prefab.transform.position = player.transform.position + Vector3.up*60;

			for (int i = 0; i < child.Length; i++) {
				child [i].GetComponent<cloud_plane_wPosUv> ().vel = player.GetComponent<character_controller_script> ().velocity;
			}
		}
	}
}
