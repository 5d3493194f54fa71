/*
 * Runs the hangar menu scene. A single instance parks the player's mech on an attach point, turns
 * off player input, and swaps lighting, post-processing and music according to currentState.
 * Update runs a one-time scene setup on its first frame. After that, each frame it pins the mech
 * to mechAttach and, when _updateTrack is raised and no cut is pending, calls StateUpdate.
 * StateUpdate picks a clip and animator flags for the state and passes the clip to SetAudioSource,
 * which alternates between two looping AudioSources so the new track starts at the old one's
 * playback time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.PostProcessing;

public class hangar_manager_script : MonoBehaviour
{
    //Post Settings
    public PostProcessingProfile hangarPost;

    //Skybox Settings
    public GameObject hangarSkyBox;

    //World Settings
    public GameObject worldLight;
    private Animator worldLightAnim;

    //Coordinate System 
    [HideInInspector]
    public bool _updateTrack;
    /// <summary>
    /// Set by StateUpdate and cleared by StopPlayback half a second later. While it is true, Update
    /// skips StateUpdate, so a new _updateTrack request waits and is not lost.
    /// </summary>
    private bool _waitToCut;

    //State Info
    [Space(10)]
    public Hangar_State currentState;

    //Track Info
    private AudioSource aSourceCurrent;
    private AudioSource aSourceAmbient;
    [Space(10)]
    public AudioClip ambientTrackClip;

    /// <summary>
    /// Selects the source for the next track: 1 means aSourceB, 0 means aSourceA. It flips on every
    /// SetAudioSource call. Start sets it to 1 because aSourceA already holds the default track.
    /// </summary>
    private int currentASource;
    private AudioSource aSourceA;
    private AudioSource aSourceB;

    ///Tracks 
    [Space(10)]
    public AudioClip defaultTrackClip;
    public AudioClip interactTrackClip;
    public AudioClip customTrackClip;
    public AudioClip shopTrackClip;
    public AudioClip questTrackClip;

    //Singleton Pattern Variables 
    public static hangar_manager_script instance;

    //UI Reference
    public GameObject Title_Canvases;
    public GameObject Hangar_Canvas;

    //Mech
    public Transform mechAttach;
    [HideInInspector]
    public GameObject plyMech;

    //State variables
    private bool setupScn;

    /// <summary>
    /// Keeps the outgoing source playing for 0.5 s after the new one is handed to the mixer, then
    /// stops it. Only then does it clear _waitToCut so the next state change can run.
    /// </summary>
    private IEnumerator StopPlayback(AudioSource aSource)
    {
        yield return new WaitForSeconds(0.5f);
        aSource.Stop();

        _waitToCut = false;
    }

    /// <summary>
    /// Called from Update rather than Start, so the Player-tagged mech found in Start is available.
    /// If no mech was found, only the camera-light part runs, and setupScn is still set, so it is
    /// not retried.
    /// </summary>
    void Setup_Scn()
    {
        if (plyMech)
        {
            plyMech.transform.parent = mechAttach;
            plyMech.transform.position = mechAttach.position;
            plyMech.transform.rotation = mechAttach.rotation;

            //Force player controls off
            character_controller_script._nullControl = true;
            input_control_script.InputRaw.forwardInput = 0f;
            input_control_script.InputRaw.turnInput = 0f;
            input_control_script.InputRaw.turnDPad = 0f;
            input_control_script.enableInput = false;
            input_control_script.enableGiro = false;

            character_controller_script._menuState = true;
            character_controller_script.instance.refProbe.gameObject.SetActive(false);

            // Gives the mech's foreground camera prefab the hangar post-processing profile.
            camera_setup_script camSet = plyMech.GetComponentInChildren<camera_setup_script>();
            PostProcessingBehaviour ppb = camSet.cam_forePrefab.GetComponent<PostProcessingBehaviour>();
            ppb.profile = hangarPost;
        }

        // Moves the camera light under this manager and sets its timings and menu flag.
        camLight_setup_script.instance.gameObject.transform.parent = transform;
        camLight_setup_script.instance.fadeTime = 0f;
        camLight_setup_script.instance.lerpTime = 0.5f;
        camLight_setup_script.instance.lightAnim.SetBool("menu_bool", true);

        setupScn = true;
    }


    //MonoBehaviour Methods 
    void Awake()
    {
        currentState = Hangar_State.Default;
        character_controller_script._menuState = true;

        //Loadin check
        loading_scn_script.instance._readyToUnload = true;

        // Before the game is initialised the title canvases show; afterwards the hangar canvas
        // shows.
        if (!SingletonBehaviour<uManager_script>.instance.playerObj.isGameInnit)
        {
            Title_Canvases.SetActive(true);
            Hangar_Canvas.SetActive(false);
        }
        else
        {
            Title_Canvases.SetActive(false);
            Hangar_Canvas.SetActive(true);
        }

        //Set up coord ref pos
        world_coord_info.instance.ResetLastPosition();

        uManager_script.instance.UpdateAccount();
    }



    void Start()
    {
        //Setup singleton pattern 
        if (instance != null)
        {
            // A duplicate removes its whole GameObject before creating any audio sources, but its
            // Awake has already run.
            Destroy(gameObject);
            return;
        }

        instance = this;

        //Attach player mech
        plyMech = GameObject.FindGameObjectWithTag("Player");

        //Setup track duplication
        aSourceAmbient = gameObject.AddComponent<AudioSource>();
        aSourceAmbient.clip = ambientTrackClip;
        aSourceAmbient.loop = true;
        aSourceAmbient.playOnAwake = false;
        aSourceAmbient.outputAudioMixerGroup = mixer_manager_script.instance.ambientMixer;
        aSourceAmbient.Play();

        aSourceA = gameObject.AddComponent<AudioSource>();
        aSourceA.clip = defaultTrackClip;
        aSourceA.loop = true;
        aSourceA.playOnAwake = false;

        // Registers aSourceA with the mixer manager as channel 0; aSourceB uses channel 1 in
        // SetAudioSource.
        mixer_manager_script.instance.TrackChange(aSourceA, 0, false);

        aSourceCurrent = aSourceA;
        currentASource = 1;

        aSourceB = gameObject.AddComponent<AudioSource>();
        aSourceB.loop = true;
        aSourceB.playOnAwake = false;

        worldLightAnim = worldLight.GetComponent<Animator>();
    }


    void Update()
    {
        if (!setupScn) { Setup_Scn(); }

        //Player
        if (plyMech)
        {
            // Re-pinning every frame keeps the mech on mechAttach even if something else moves it.
            plyMech.transform.position = mechAttach.position;
            plyMech.transform.rotation = mechAttach.rotation;
        }
        
        //Coord Control
        if (_updateTrack && !_waitToCut)
        {
            StateUpdate();
        }
    }

    private void StateUpdate()
    {
        _waitToCut = true;

        // Interact, Shop and Map pass interact as true. Custom and Map share customTrackClip. Only
        // Default and Custom set the camera light's menu_custom flag.
        switch (currentState)
        {
            case Hangar_State.Default:
                SetAudioSource(defaultTrackClip, false);

                camLight_setup_script.instance.lightAnim.SetBool("menu_custom", false);
                worldLightAnim.SetBool("menu_bool", true);
                worldLightAnim.SetBool("menu_custom", false);

                break;
            case Hangar_State.Interact:
                SetAudioSource(interactTrackClip, true);

                worldLightAnim.SetBool("menu_custom", false);

                break;
            case Hangar_State.Custom:
                SetAudioSource(customTrackClip, false);

                camLight_setup_script.instance.lightAnim.SetBool("menu_custom", true);
                worldLightAnim.SetBool("menu_custom", true);

                break;
            case Hangar_State.Shop:
                SetAudioSource(shopTrackClip, true);

                worldLightAnim.SetBool("menu_custom", true);

                break;
            case Hangar_State.Quest:
                SetAudioSource(questTrackClip, false);

                worldLightAnim.SetBool("menu_custom", false);

                break;
            case Hangar_State.Map:
                SetAudioSource(customTrackClip, true);

                worldLightAnim.SetBool("menu_custom", false);

                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Example: with currentASource at 1 and aSourceA at 12.3 s, the new clip goes into aSourceB
    /// starting at 12.3 s. aSourceA stops 0.5 s later, and currentASource becomes 0, so the next
    /// call reuses aSourceA.
    /// </summary>
    private void SetAudioSource(AudioClip clip, bool interact)
    {
        if (currentASource == 0)
        {
            aSourceA.clip = clip;
            aSourceA.time = aSourceCurrent.time;
            aSourceA.loop = true;

            if (interact)
            {
                mixer_manager_script.instance.TrackChange(aSourceA, 0, true);
            }
            else
            {
                mixer_manager_script.instance.TrackChange(aSourceA, 0, false);
            }

            aSourceCurrent = aSourceA;

            StartCoroutine(StopPlayback(aSourceB));

            currentASource = 1;
        }
        else if (currentASource == 1)
        {
            aSourceB.clip = clip;
            aSourceB.time = aSourceCurrent.time;
            aSourceB.loop = true;

            if (interact)
            {
                mixer_manager_script.instance.TrackChange(aSourceB, 1, true);
            }
            else
            {
                mixer_manager_script.instance.TrackChange(aSourceB, 1, false);
            }

            aSourceCurrent = aSourceB;

            StartCoroutine(StopPlayback(aSourceA));

            currentASource = 0;
        }

        // Clearing the request here, while _waitToCut stays true until StopPlayback ends, allows
        // only one track change per request.
        _updateTrack = false;
    }
}
