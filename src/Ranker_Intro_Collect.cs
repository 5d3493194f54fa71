/*
 * Plays a ranker intro. Start spawns the canvas and camera prefabs 1.5 units below ownerPrefab,
 * fills in the name and logo, and pauses play through the in-game manager. A coroutine later hides
 * both objects and unpauses.
 */
using UnityEngine;
using System.Collections;

public class Ranker_Intro_Collect : MonoBehaviour {

    public string rankerName;
    public Texture rankerLogo;
    public GameObject introCanvas;
    public GameObject introCam;

    public GameObject ownerPrefab;

    public float introLentgh = 6f;

    // Use this for initialization
    void Awake () {
        
    }

    void Start()
    {
        // The prefab fields are replaced by their instances, so SequenceTimer hides the spawned
        // objects.
        introCanvas = Instantiate(introCanvas, ownerPrefab.transform.position + Vector3.down * 1.5f, ownerPrefab.transform.rotation);
        introCam = Instantiate(introCam, ownerPrefab.transform.position + Vector3.down * 1.5f, ownerPrefab.transform.rotation);

        introCanvas.GetComponent<Ranker_Intro_Canvas>().ranker_Name.text = rankerName;
        introCanvas.GetComponent<Ranker_Intro_Canvas>().ranker_Logo.texture = rankerLogo;

        inGame_manager_script.s_Instance.IntroPause(true);

        StartCoroutine(SequenceTimer());
    }
    
    IEnumerator SequenceTimer()
    {
        // The intro ends at 85% of its length, which is 5.1 s with the default of 6.
        yield return new WaitForSeconds(introLentgh * 0.85f);

        introCanvas.SetActive(false);
        introCam.SetActive(false);

        inGame_manager_script.s_Instance.IntroPause(false);
    }

    // Update is called once per frame
    void Update () {
	
	}
}
