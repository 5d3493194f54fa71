/*
 * Plays one interaction. It shows dialog lines on a timer in a spawned UI canvas while the clip
 * plays, and passes each line's mood to the child operator. OnEnable wires the audio and the
 * operator script, then calls OperatorInnit. OperatorInnit resets the timer, builds the canvas on
 * first load and starts the clip. Update then steps through dialogText. After the last line, once
 * the audio stops, a non-pausable interaction clears the call flag and destroys itself with its
 * canvas.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class interact_chr_manager : MonoBehaviour
{
    public List<DialogSequencer> dialogText;

    public bool isPauseble;
    [HideInInspector]public bool opLoaded;

    public GameObject ui_Canvas;

    [HideInInspector] public AudioSource audioSource;
    public AudioClip audioClip;

    [HideInInspector] public bool updateConsole;
    public float timeSec;
    [HideInInspector]public int nextInt;

    public InteractSceneType sceneCut;

    public Animator oper_animControl;

    console_oper_script oper_react_scritp;
    com_collector_script ui_Collector_script;

    bool set;
    void OnEnable()
    {
        audioSource = GetComponent<AudioSource>();
        audioSource.outputAudioMixerGroup = mixer_manager_script.instance.interfaceMixer;

        oper_react_scritp = GetComponentInChildren<console_oper_script>();

        if(canvas_script.instance)
        {
            canvas_script.instance.com_Canvas.SetActive(true);
        }

        OperatorInnit();
    }

    /// <summary>
    /// Can be called again with new data: with opLoaded already true it skips the canvas and only
    /// restarts the timer and audio. The first line is shown at once, so dialogText must not be
    /// empty.
    /// </summary>
    public void OperatorInnit()
    {
        timeSec = 0;
        nextInt = 0;

        if (!opLoaded && sceneCut == InteractSceneType._hangar && hangar_canvas_script.instance)
        {
            // Replaces the prefab reference with its spawned copy, so all later code works on the
            // instance.
            ui_Canvas = Instantiate(ui_Canvas, hangar_canvas_script.instance.interactCanvas.transform);
            ui_Collector_script = ui_Canvas.GetComponent<com_collector_script>();
            ui_Collector_script.text.text = dialogText[0].text;

            if (ui_Collector_script)
            {
                if(dialogText[0].type == DialogSequencer.CutType._fullscreen)
                {
                    ui_Collector_script.uiAnimator.SetTrigger("fullscreen_mode");
                }
                if (dialogText[0].type == DialogSequencer.CutType._playerStatus)
                {
                    ui_Collector_script.uiAnimator.SetTrigger("cut_playerStatus_mode");
                }
                if (dialogText[0].type == DialogSequencer.CutType._bottomMenu)
                {
                    ui_Collector_script.uiAnimator.SetTrigger("cut_bottomMenu_mode");
                }
            }
        }
        else if (!opLoaded && sceneCut == InteractSceneType._inGame && canvas_script.instance != null)
        {
            ui_Canvas = Instantiate(ui_Canvas, canvas_script.instance.com_Canvas.transform);
            ui_Collector_script = ui_Canvas.GetComponent<com_collector_script>();
            ui_Collector_script.text.text = dialogText[0].text;
        }
        
        audioSource.clip = audioClip;
        audioSource.Play();

        opLoaded = true;
        updateConsole = true;
        set = true;
    }

    void Update()
    {
        // set is raised only by OperatorInnit, so nothing advances before the first setup.
        if(opLoaded && ui_Collector_script && set)
        {
            OpConsole_Update();
        }
    }
    void OpConsole_Update()
    {
        timeSec += Time.deltaTime * time_manager_script.time_Multiply;
            if (nextInt < dialogText.Count)
            {
                // At most one line appears per frame. With sec 2, multiplier 1 and timeScale 1, a
                // line shows once the accumulated time reaches 2. Entry 0 passes through here as
                // well, after already showing during setup.
                if (timeSec >= dialogText[nextInt].sec * time_manager_script.time_Multiply * Time.timeScale)
                {
                    ui_Collector_script.text.text = dialogText[nextInt].text;

                    if(sceneCut == InteractSceneType._hangar)
                    {
                        if (dialogText[nextInt].type == DialogSequencer.CutType._fullscreen)
                        {
                            ui_Collector_script.uiAnimator.SetTrigger("fullscreen_mode");
                        }
                        if (dialogText[nextInt].type == DialogSequencer.CutType._playerStatus)
                        {
                            ui_Collector_script.uiAnimator.SetTrigger("cut_playerStatus_mode");
                        }
                        if (dialogText[nextInt].type == DialogSequencer.CutType._bottomMenu)
                        {
                            ui_Collector_script.uiAnimator.SetTrigger("cut_bottomMenu_mode");
                        }
                    }
                    else if(sceneCut == InteractSceneType._inGame)
                    {

                    }
                

                    // The operator's expression eases toward this value.
                    oper_react_scritp.mood_In = dialogText[nextInt].mood;

                    nextInt++;
                    oper_animControl.SetTrigger("tut_Trigger");
            }
            }
            else if (ui_Canvas && !audioSource.isPlaying && !isPauseble)
            {
                // Runs only after every line is shown. It waits for the clip to end and skips
                // pausable interactions. Clearing inCall lets LoadInteractBundle accept loads
                // again.
                updateConsole = true;
                // The hangar has no in-game canvas.
                if (canvas_script.instance) canvas_script.instance.inCall = false;
                Destroy(ui_Canvas.gameObject);
                Destroy(this.gameObject);
            }
    }
}
