/*
 * Runs the hangar tutorial as a chain of interaction sequences named in tutorialSequencesBundle,
 * stepping an index through _Proceed. OnEnable spawns the first sequence and schedules the
 * player-status prompt; every later step only updates that spawned interaction. Delayed coroutines
 * reveal UI masks and raise changeName or changeIcon. Update calls _Proceed when the matching
 * nameChanged or iconSelected is also set, or when proceed is set. _OnStart ends the tutorial,
 * saves and loads the first in-game scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class begin_Tutorial_script : MonoBehaviour
{
    public static begin_Tutorial_script instance;
    public Transform hangarMesh;

    public GameObject playerStatusCanvas;
    public GameObject playerStatusMask;
    public GameObject playerNameMask;
    public GameObject playerIconMask;
    public GameObject playerStartMask;

    public bool changeName;
    public bool nameChanged;
    public bool changeIcon;
    public bool iconSelected;

    public string[] tutorialSequencesBundle;
    private int sequenceInt;

    private bool ready;
    public bool proceed;

    IEnumerator _AutoProceed(float t)
    {
        yield return new WaitForSeconds(t);
        Debug.Log("AUTO");
        _Proceed();
    }
    /// <summary>
    /// Freezes the camera after half a second, then shows the status mask once t seconds have
    /// passed in total.
    /// </summary>
    IEnumerator _PlayerStatus(float t)
    {
        yield return new WaitForSeconds(.5f);
        camera_setup_script.instance.FreezeCamera();

        yield return new WaitForSeconds(t - .5f);
        playerStatusMask.SetActive(true);
        changeName = true;
    }
    IEnumerator _NameInput(float t)
    {
        yield return new WaitForSeconds(t);
        playerNameMask.SetActive(true);
        changeName = true;
    }
    IEnumerator _LogoStatus(float t)
    {
        yield return new WaitForSeconds(t);
        playerIconMask.SetActive(true);
        changeIcon = true;
    }
    IEnumerator _StartStatus(float t)
    {
        yield return new WaitForSeconds(t);
        playerStartMask.SetActive(true);
    }

    void Awake()
    {
        playerStatusMask.SetActive(false);
        playerNameMask.SetActive(false);
        playerIconMask.SetActive(false);
        playerStartMask.SetActive(false);
    }
    private void Start()
    {
        if(instance != null)
        {
            Destroy(this.gameObject);
            return;
        }
        instance = this;
    }

    private void OnEnable()
    {
        StartCoroutine(InteractBundler_Collector.instance.LoadInteractBundle(tutorialSequencesBundle[sequenceInt], true, hangarMesh.position));
        // WaitForSeconds counts scaled time, so multiplying by timeScale keeps real delays fixed:
        // at timeScale 2, 43 becomes 86 scaled seconds, still 43 real seconds.
        StartCoroutine(_PlayerStatus(43f * Time.timeScale));
    }

    void Update()
    {
        if (ready)
        {

            ready = false;
        }
        if (proceed)
        {
            _Proceed();
            proceed = false;
        }
        if(changeName && nameChanged)
        {
            playerNameMask.SetActive(false);
            changeName = false;
            _Proceed();
        }
        if (changeIcon && iconSelected)
        {
            playerIconMask.SetActive(false);
            changeIcon = false;
            _Proceed();
        }

    }

    /// <summary>
    /// Each call advances sequenceInt and loads that index as an update. Trace: step 1 loads index
    /// 1 and opens name input. Step 2 loads index 2, jumps to 4 and auto-proceeds to 5, so indices
    /// 3 and 4 are never loaded. Step 5 loads index 5 and opens the icon picker. Step 6 loads 6 or
    /// 7, jumps to 8 and auto-proceeds to 9. Step 9 loads index 9 and shows the start prompt. Any
    /// other step just loads its own index.
    /// </summary>
    public void _Proceed()
    {
        sequenceInt++;
        if (sequenceInt == 1)
        {
            StartCoroutine(InteractBundler_Collector.instance.LoadInteractBundle(tutorialSequencesBundle[sequenceInt], false, Vector3.zero));
            StartCoroutine(_NameInput(3.5f * Time.timeScale));
        }
        else if (sequenceInt == 2)
        {
            StartCoroutine(InteractBundler_Collector.instance.LoadInteractBundle(tutorialSequencesBundle[sequenceInt], false, Vector3.zero));
            sequenceInt+=2;
            StartCoroutine(_AutoProceed(3.5f * Time.timeScale));
        }
        else if (sequenceInt == 5)
        {
            StartCoroutine(InteractBundler_Collector.instance.LoadInteractBundle(tutorialSequencesBundle[sequenceInt], false, Vector3.zero));
            StartCoroutine(_LogoStatus(4f * Time.timeScale));
        }
        else if (sequenceInt == 6)
        {
            // The int overload of Random.Range excludes its upper bound, so r is 6 or 7.
            int r = Random.Range(sequenceInt, sequenceInt + 2);
            StartCoroutine(InteractBundler_Collector.instance.LoadInteractBundle(tutorialSequencesBundle[r], false, Vector3.zero));
            sequenceInt+=2;
            StartCoroutine(_AutoProceed(3f * Time.timeScale));
        }
        else if (sequenceInt == 9)
        {
            StartCoroutine(InteractBundler_Collector.instance.LoadInteractBundle(tutorialSequencesBundle[sequenceInt], false, Vector3.zero));
            StartCoroutine(_StartStatus(5f * Time.timeScale));
        }
        else
        {
            StartCoroutine(InteractBundler_Collector.instance.LoadInteractBundle(tutorialSequencesBundle[sequenceInt], false, Vector3.zero));
        }
    }

    /// <summary>
    /// Setting proceed makes the next Update call _Proceed, moving the tutorial to step 1.
    /// </summary>
    public void _OnPlayerStatusOpen()
    {
        playerStatusMask.SetActive(false);
        playerStatusCanvas.SetActive(true);
        proceed = true;
    }
    public void _OnStart()
    {
        // The flag is cleared before saving so the saved data marks the tutorial finished.
        uManager_script.instance.playerObj.isTutorial = false;
        DataFormat.Save();
        loading_scn_script.instance._Load(SceneList.InGame_000);
    }
}
