/*
 * Marks a player spawn point with a radar marker prefab placed as a child at its position and
 * rotation. Start loads the marker from Resources, shrinks it to 5 percent of its scale and moves
 * it and all its descendants onto layer 25.
 */
using UnityEngine;

[RequireComponent(typeof(SphereCollider))]
public class ply_spawn_script : MonoBehaviour {
    [HideInInspector] GameObject radarSprite;

	// Use this for initialization
	void Start () {
        RadarSpriteLoader();
	}
	
	// Update is called once per frame
	void Update () {
	}

    void RadarSpriteLoader()
    {
        radarSprite = Instantiate( Resources.Load( "home_interact_prefab" ) , transform ) as GameObject;
        radarSprite.transform.position = transform.position;
        radarSprite.transform.rotation = transform.rotation;
        radarSprite.transform.localScale *= 0.05f;
        SetLayerRecursively( radarSprite , 25 );
    }

    void SetLayerRecursively( GameObject obj , int newLayer )
    {
        if ( null == obj )
        {
            return;
        }

        obj.layer = newLayer;

        // The recursion reaches every descendant, not just the direct children.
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
