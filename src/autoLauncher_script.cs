/*
 * Fires missiles at objects on detectLayer that stay inside this trigger, at most one volley per
 * fireRate seconds of scaled time.
 */
using UnityEngine;
using Project.Utility;
using Project.Networking;
using Project.GameModel;
using PlayerData;

public class autoLauncher_script : MonoBehaviour
{
    public LayerMask detectLayer;

    float timer;
    public GameObject weaponMissile;
    public int fireAmount = 1;
    private float fireplacem = 1;
    
    public float fireRate = 0.5f;    // fire rate in second

    void OnTriggerEnter(Collider collider)
    {

            
    }

    private void OnTriggerStay(Collider collider)
    {
        // Shifts 1 by the layer number to test that layer's bit in the mask; layer 8, for example,
        // checks bit 256.
        if (((1 << collider.gameObject.layer) & detectLayer) != 0)
        {
            Fire(collider.gameObject);
        }
    }

    void Start ()
	{
        timer = fireRate;
    }


    void Update ()
	{
        timer += Time.deltaTime * time_manager_script.time_Multiply;

        
    }

    void Fire(GameObject target)
    {
        // The timer starts at fireRate, so the first volley fires once any scaled time has passed;
        // each volley resets it to 0.
        if (timer > fireRate)
        {
            for (int i = 0; i < fireAmount; i++)
            {
                // Each missile is placed fireplacem units further right per index, so fireAmount 3
                // gives offsets 0, 1 and 2.
                var launcher = Instantiate(weaponMissile, transform.position + transform.right * fireplacem * i, transform.rotation);
                var missile = launcher.GetComponent<hoaming_missile_script>();
                missile.targetT = target ? target.GetComponent<damage_system_script>() : null;
                missile.owner = gameObject;
            }


            timer = 0f;
        }
    }
}
