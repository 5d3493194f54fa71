/*
 * Loads the prefabs of all child placers and keeps this object in world_build_script's
 * loadingObjects until they finish. By default, each child's load coroutine is yielded in turn, so
 * the loads run one after another. With isFastLoading, all loads start at once, and readySet on
 * every child is polled each frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class prefab_batching_script : MonoBehaviour {
    public bool isFastLoading;

    IEnumerator LoadSequencer() {
        if( !isFastLoading ) {
            foreach (Transform child in transform) {
                yield return child.GetComponent<prefab_placer_script>().LoadPrefab();
            }
        } else {
            // The flag is cleared once used, so a later run would load the children one at a time.
            isFastLoading = false;
            foreach (Transform child in transform) {
                child.GetComponent<prefab_placer_script>().LoadPrefab();
            }

            while(true) {
                bool isFinished = true;
                
                foreach (Transform child in transform) {
                    if(!child.GetComponent<prefab_placer_script>().readySet) {
                        isFinished = false;
                    }
                }

                if(isFinished) {
                    break;
                }

                yield return null;
            }
        }

        if(world_build_script.instance)
            world_build_script.instance.loadingObjects.Remove( gameObject );
    }

	// Use this for initialization
	void Start () {
        if(world_build_script.instance)
            world_build_script.instance.loadingObjects.Add( gameObject );
        StartCoroutine(LoadSequencer());
	}
	
	// Update is called once per frame
	void Update () {

	}
}
