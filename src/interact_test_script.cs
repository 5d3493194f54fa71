/*
 * Inspector toggles for testing: load spawns interactID at (0, -100, 0), and loadUpdate feeds it
 * to the spawned copy. Each flag resets after one use.
 */
using UnityEngine;

public class interact_test_script : MonoBehaviour
{
    public string interactID;
    public bool load;
    public bool loadUpdate;

    void Start()
    {
    }

    void Update()
    {
        if (load)
        {
            StartCoroutine(InteractBundler_Collector.instance.LoadInteractBundle(interactID, true, new Vector3(0, -100, 0)));
            load = false;
        }
        if (loadUpdate)
        {
            StartCoroutine(InteractBundler_Collector.instance.LoadInteractBundle(interactID, false, Vector3.zero));
            loadUpdate = false;
        }
    }
}
