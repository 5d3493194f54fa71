/*
 * Keeps a trigger sphere's child objects hidden until an object on the detect layer enters, then
 * shows the children whose placer has not died, and hides all of them again on exit. Start
 * collects and deactivates the children and places a radar marker, which the first entry hides.
 * The optional message canvas is spawned only once, guarded by initiated.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(SphereCollider))]
public class area_action_trigger_script : MonoBehaviour {
    public bool fitGrount;
    public LayerMask detectLayer;

    int detectLayerInt;
    public List<GameObject> enemies;

    public GameObject messageCanvas;

    public bool initiated;

    [HideInInspector] GameObject radarSprite;

    void OnTriggerEnter(Collider collider) {
        if (collider.gameObject.layer == detectLayerInt) {
            ActiveAll();
            // Widens the sphere after entry so the exit fires farther out; the growth compounds on
            // every entry, e.g. radius 10 becomes 13, then 16.9.
            transform.GetComponent<SphereCollider>().radius *= 1.3f;
            radarSprite.SetActive(false);
            if (messageCanvas && !initiated) {
                Instantiate(messageCanvas);
                initiated = true;
            }
        }
    }

    void OnTriggerExit(Collider collider) {
        if (collider.gameObject.layer == detectLayerInt) {
            DeactiveAll();
        }
    }

    // Use this for initialization
    void Start() {
        // Turns a one-bit mask into a layer index that can be compared with GameObject.layer, e.g.
        // mask value 256 gives layer 8.
        detectLayerInt = (int)Mathf.Log(detectLayer.value, 2);
        var count = 0;
        foreach (Transform t in transform) {
            enemies.Add(t.gameObject);
            enemies[count].SetActive(false);
            count += 1;
        }
        RadarSpriteLoader();
    }

    // Update is called once per frame
    void Update() {

    }

    void ActiveAll() {
        foreach (var e in enemies) {
            var count = 0;
            // Each child must carry an enemy_placer_script; children whose placer is dead stay
            // hidden.
            if (!e.GetComponent<enemy_placer_script>()._death) {
                e.SetActive(true);
                count += 1;
            }
        }
    }

    void DeactiveAll() {
        if (enemies != null && enemies.Count > 0) {
            foreach (var e in enemies) {
                e.SetActive(false);
            }
        }
    }

    void RadarSpriteLoader()
    {
        radarSprite = Instantiate( Resources.Load( "danger_interact_prefab" ) , transform ) as GameObject;
        radarSprite.transform.position = transform.position;
        radarSprite.transform.rotation = transform.rotation;
        radarSprite.transform.localScale *= 0.001f;
        SetLayerRecursively( radarSprite , 25 );
    }

    void SetLayerRecursively( GameObject obj , int newLayer )
    {
        if ( null == obj )
        {
            return;
        }

        obj.layer = newLayer;

        foreach ( Transform child in obj.transform )
        {
            if ( null == child )
            {
                continue;
            }
            SetLayerRecursively( child.gameObject , newLayer );
        }
    }
}
