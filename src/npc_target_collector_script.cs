using System.Collections.Generic;
using UnityEngine;

//Simple script to add non hierarchy game objects as aimedTarget for npc_simple_follow_script
//Add this script to scene, add the game objects to aimedTarget list from npc_simple_follow_script

[RequireComponent(typeof(SphereCollider))]

public class npc_target_collector_script : MonoBehaviour
{
    public LayerMask detectLayer;
    int detectLayerInt;
    public List<GameObject> enemies;

    public GameObject messageCanvas; //Instantiate EXTRA GUI when activated
    public bool initiated;

    void OnTriggerEnter(Collider collider)
    {
        //Detect if entering area was objective target
        if (collider.gameObject.layer == detectLayerInt)
        {
            //Activate objectives visibility
            ActiveSendAll(collider.gameObject);

            //Instantiate obective message
            if (messageCanvas && initiated == false)
            {
                Instantiate(messageCanvas);
                // The flag keeps the message to a single spawn, even across repeated entries.
                initiated = true;
            }
        }

    }

    /// <summary>
    /// Start turns the mask into one layer index, e.g. mask 256 gives layer 8, so only a single-bit
    /// mask matches exactly.
    /// </summary>
    void Start ()
    {
        //Convert layer mask to layer int
        detectLayerInt = (int)Mathf.Log(detectLayer.value, 2);

        int enemyCount = 0;
        //Put all objectives in list so they can be activated
        foreach (Transform childDecoy in transform)
        {
            // Every child is hidden here and stays hidden until a matching unit enters the
            // trigger.
            enemies.Add(childDecoy.gameObject);
            enemies[enemyCount].SetActive(false);
            enemyCount += 1;

        }
    }

    void ActiveSendAll (GameObject agent)
    {
        //Activate all aimedTarget
        for (int i = 0; i <  enemies.Count; i++)
        {
            enemies[i].SetActive(true);
            // The entering unit must carry npc_simple_follow_script; an objective it already aims
            // at is not added again on a repeat entry.
            if (!agent.GetComponent<npc_simple_follow_script>().aimedTarget.Contains(enemies[i]))
                agent.GetComponent<npc_simple_follow_script>().aimedTarget.Add(enemies[i]);
        }
    }

}
