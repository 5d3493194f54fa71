/*
 * After waitSecond seconds of scaled time, loads sceneTitle through the loading singleton; a zero
 * or negative waitSecond loads nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class waitAndLoad_script : MonoBehaviour
{
    public float waitSecond;
    public SceneList sceneFisrtTime, sceneTitle;
    // Start is called before the first frame update
    void Start()
    {
        if (waitSecond > 0)
        {
            StartCoroutine(WaitAndLoad(waitSecond));
        }
    }

    IEnumerator WaitAndLoad(float sec)
    {
        yield return new WaitForSeconds(sec);
            loading_scn_script.instance._Load(sceneTitle);

    }
}
