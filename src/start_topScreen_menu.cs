using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Title screen controller. Only the first instance survives; later copies destroy themselves in
/// Awake.
/// </summary>
public class start_topScreen_menu : MonoBehaviour {
    public static start_topScreen_menu instance;

    public Image blackPane;
    [Space(10)]
    public Text versionInfoText;
    public Text userIdLabel;

    public bool accountCheck = false;
    public bool userIDRequest = false;
    [Space(10)]
    public Animator logoAnimControl;
    // audio Files 
    public AudioClip ambienceClip;
    public AudioClip introClip;
    public AudioClip logoClip;
    private AudioSource aSourceLogo; // logoAudio
    private AudioSource aSourceStartButton;
    public AudioClip startButtonClip;
    public GameObject startButton;
    public GameObject startButtonParticle;
    private bool startInnit = false;
    public GameObject messageBox;
    [Space(10)]
    public Text dataInfoText;
    public GameObject loadGaugue;
    public Image loadFill;

    private bool faded = false;

    /// <summary>
    /// Plays the logo, hides the start button after one second, then fades to black and sets faded
    /// so Update can leave the scene.
    /// </summary>
    IEnumerator LogoSequence()
    {
        aSourceStartButton.Play();
        aSourceLogo.Play();
        // logo animation begins 
        logoAnimControl.gameObject.SetActive(true);
        logoAnimControl.SetTrigger("playLogo");
        // wait until logo anim is over
        yield return new WaitForSeconds(1f * Time.timeScale);
        // hide click on game button
        startButton.SetActive(false);
        // wait until animation is done
        yield return new WaitForSeconds(5f * Time.timeScale);
        // fade the black pane in
        yield return StartCoroutine(FadeIn());
        // set faded to true
        faded = true;
    }


   

    /// <summary>
    /// Raises the pane alpha by 0.01 per frame, so a full fade from 0 takes about 100 frames after
    /// the one-second delay.
    /// </summary>
    IEnumerator FadeIn()
    {
        // Getting current black pane color
        Color alphaV = blackPane.color;
        yield return new WaitForSeconds(1f);
        // change color to values ranging 0 to 1
        while (alphaV.a < 1f)
        {
            // Alpha can end slightly above 1 after float steps; the loop only stops once it
            // reaches 1.
            alphaV.a += 0.01f;
            // set color alpha value
            blackPane.color = alphaV;
            yield return alphaV;
        }
    }

    IEnumerator FadeOut()
    {
        // Getting current black pane color
        Color alphaV = blackPane.color;
        yield return new WaitForSeconds(1f);
        // Lowers alpha by 0.01 per frame until it is at or below zero.
        while (alphaV.a > 0f)
        {
            alphaV.a -= 0.01f;
            blackPane.color = alphaV;
            yield return alphaV;
        }
    }

    void Awake()
    {
        // Keeps a single instance; the return stops the destroyed copy from overwriting the
        // labels.
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;

        // Loaded before the labels are set so later steps see the stored data.
        DataFormat.Load();

        faded = false;
        versionInfoText.text = "ver. " + Application.version;
        userIdLabel.text = "user Id: " + uManager_script.instance.deviceObj.encryptUserID;

        startButton.SetActive(false);
        messageBox.SetActive(false);
        loadGaugue.SetActive(false);
    }

    void Start()
    {
        // judge whether agreement is deal with or not
        if (!uManager_script.instance.deviceObj.agreement || uManager_script.instance.deviceKey.key == null)
        {
            // show the service aggrement
            Instantiate(uManager_script.instance.agreementCanvas);
            // hide the loge start button
            startButton.SetActive(false);
        }
        else // show the logo start button
        {
            startButton.SetActive(true);
        }
        // intro audio & ambience
        AudioSource aSourceStart = gameObject.AddComponent<AudioSource>();
        aSourceStart.clip = introClip;
        aSourceStart.outputAudioMixerGroup = mixer_manager_script.instance.efxMixer;
        aSourceStart.Play();

        AudioSource aSourceBGM = gameObject.AddComponent<AudioSource>();
        aSourceBGM.clip = ambienceClip;
        aSourceBGM.loop = true;
        aSourceBGM.outputAudioMixerGroup = mixer_manager_script.instance.ambientMixer;
        aSourceBGM.Play();

        // logo audio 
        aSourceLogo = gameObject.AddComponent<AudioSource>();
        aSourceLogo.clip = logoClip;
        aSourceLogo.outputAudioMixerGroup = mixer_manager_script.instance.efxMixer;
        // click start button audio 
        aSourceStartButton = gameObject.AddComponent<AudioSource>();
        aSourceStartButton.clip = startButtonClip;
        aSourceStartButton.outputAudioMixerGroup = mixer_manager_script.instance.interfaceMixer;

    }

    void OnEnable()
    {

    }

    void Update()
    {
        // Shows the start button once agreement is given, even while data is still loading, but
        // not again after it was pressed.
        if (uManager_script.instance.deviceObj.agreement && !startButton.activeSelf && !startInnit)
        {
            startButton.SetActive(true);
        }

        // startInnit keeps the button hidden after it was pressed and LogoSequence turned it off.
        if (DB_Manager.IsNetworkConnection() && DB_Manager.instance.dataLoaded && !startButton.activeSelf && !startInnit)
        {
            loadGaugue.SetActive(false);
            startButton.SetActive(true);
        }

        dataInfoText.text = DB_Manager.instance.dataInfoText;
        loadFill.fillAmount = DB_Manager.instance.dataInfoPerc;

        // if it is faded
        if (faded && uManager_script.instance.mechCollectionLoaded)
        {
            LoadScene();
        }
    }

    /// <summary>
    /// Start button handler: blocks a second press and starts the account check, fade and logo
    /// sequence together.
    /// </summary>
    public void OnLogin()
    {
        startInnit = true;
        startButtonParticle.SetActive(true);
        loadGaugue.SetActive(true);
        // check accunt variation
        StartCoroutine(uManager_script.instance.CheckAccountVariant());
        // FadeOut and FadeIn in LogoSequence both write blackPane.color, so their timing decides
        // the final alpha.
        StartCoroutine(FadeOut());
        // switch on logo animation
        StartCoroutine(LogoSequence());
        // disable start interaction
        startButton.GetComponentInChildren<Button>().interactable = false;
    }

    // load next Scene
    public void LoadScene()
    {
        loading_scn_script.instance._Load(SceneList.Hangar_000, null);
    }

    // skip logo
    public void OnSkip()
    {
        loading_scn_script.instance._Load(SceneList.InGame_000, null);
    }
    public void OnMessage(string message)
    {
        messageBox.SetActive(true);
        messageBox.GetComponent<message_box_script>().messageText.text = message;
    }
}
