/*
 * Drives the centre cockpit HUD. Each LateUpdate, arcs drift with the stick input and toward the
 * player's current target, smoothed with Lerp. Once the player controller exists, it listens for
 * target detection updates and keeps exactly one TargetHudRaderPointer per detected target. When
 * PhotonManager is present, it also adds a name HUD for each remote character that enters and
 * removes it on exit. Nothing is drawn until a camera tagged MainCamera is found.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Project.Networking;
using UnityEngine;

public class center_hud_script : MonoBehaviour
{
    private Camera mainCamera;
    [SerializeField]
    public Canvas canvas;

    [SerializeField]
    public RectTransform mainOuterArc;
    [SerializeField]
    public RectTransform mainArc;
    /// <summary>
    /// Rest positions are captured in Start, and every offset in HudUpdate is measured from them.
    /// </summary>
    private Vector3 innitMainArc;

    [SerializeField]
    public RectTransform angleFrameLine;
    private Vector3 innitAngleFrame;

    [SerializeField]
    public RectTransform centerMarkArc;
    private Vector3 innit_CenterMA;

    [SerializeField]
    public RectTransform horizonMark;
    public GameObject targetHud;
    public GameObject characterHudPrefab;

    public List<TargetHudRaderPointer> marcTargets = 
        new List<TargetHudRaderPointer>();

    public List<characterHudPositioner> hudPlayers = 
        new List<characterHudPositioner>();

    /// <summary>
    /// Set only after WaitPlayer has subscribed, so OnDestroy unsubscribes only when a subscription
    /// was made.
    /// </summary>
    private bool isPlayerAttach;
    private float detectionAngle;

    void Debug_Log()
    {
        string str = "CENTER HUD LOG : \n";
        debug_printer_script.debug_log.Add(str);
    }

    void Start ()
    {
        innitMainArc = mainArc.position;
        innitAngleFrame = angleFrameLine.position;
        innit_CenterMA = centerMarkArc.position;

        if (PhotonManager.instance)
        {
            inGame_manager_script
              .s_Instance
                .actionFuncEnterCharacter += OnEnterCharacter;

            inGame_manager_script
              .s_Instance
                .actionFuncExitCharacter += OnExitCharacter;
        }
        
        StartCoroutine(WaitPlayer());
    }

    private void OnDestroy()
    {
        if (isPlayerAttach && character_controller_script.instance)
        {
            character_controller_script
              .instance
                .GetComponentInChildren<target_detection_script>()
                  .actionUpdateTarget -= OnUpdateTarget;
        }
    }

    private IEnumerator WaitPlayer()
    {
        // Polls once per frame until the player exists. detectionAngle is copied before any target
        // update can arrive, so every marker created later receives it.
        while (character_controller_script.instance == null)
            yield return null;
        var detection = character_controller_script.instance.GetComponentInChildren<target_detection_script>();

        detection.actionUpdateTarget += OnUpdateTarget;
        detectionAngle = detection.detectAngle;
        isPlayerAttach = true;
    }

    private void Update()
    {
        // Looks up the camera by tag each frame until one is found; LateUpdate skips the HUD until
        // then.
        if (!mainCamera  && GameObject.FindGameObjectWithTag("MainCamera"))
        {
            mainCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        }
    }

    private void LateUpdate()
    {
        if (mainCamera)
        {
            HudUpdate();
        }


        if (debug_printer_script.debugLogicActive)
        {
            Debug_Log();
        }
    }

    private void HudUpdate()
    {
        // Target point is the rest position plus 5% of the canvas resolution per unit of input.
        // For example, canvasRes.x 1920 with turnDPad 1 gives 96 units to the right. The Lerp
        // factor 2.5 × deltaTime moves about 4% of the remaining distance per frame at 60 fps.
        Vector3 tempV = new Vector3(
          innitMainArc.x + canvas_script.canvasRes.x * 0.05f * input_control_script.InputRaw.turnDPad,
          innitMainArc.y + canvas_script.canvasRes.y * 0.05f * input_control_script.InputRaw.fowardDPad,
          0);
        mainOuterArc.position =
          Vector3.Lerp(mainOuterArc.position, tempV, Time.deltaTime * 2.5f);

        // The camera can come before the player spawns; until then the mark drifts back to rest.
        if (character_controller_script.instance && character_controller_script.instance.currentTarget)
        {
            Vector3 rMark = mainCamera.
             WorldToScreenPoint(character_controller_script.instance.currentTarget.transform.position);

            // WorldToScreenPoint returns depth in z, so it is zeroed to keep the mark on the
            // screen plane.
            rMark.z = 0;
            // A rate of 50 × deltaTime is about 0.83 at 60 fps, close to snapping. At frame times
            // above 20 ms, Lerp clamps the factor to 1 and the mark snaps fully.
            centerMarkArc.position =
               Vector3.Lerp(centerMarkArc.position, rMark, Time.deltaTime * 50f);
        }
        else
        {
         
            centerMarkArc.position =
               Vector3.Lerp(centerMarkArc.position, innit_CenterMA, Time.deltaTime * 1f);

        }

        Vector3 mOuter = mainOuterArc.position;

        // The main arc moves opposite to half the gap between the outer arc and the centre mark.
        // If the outer arc sits 100 right of the mark, the main arc heads to 50 left of its rest
        // point.
        tempV = new Vector3(
          (mOuter.x - centerMarkArc.position.x) * -0.5f + innitMainArc.x,
          (mainOuterArc.position.y - centerMarkArc.position.y) * -0.5f + innitMainArc.y,
          0);

        mainArc.position =
          Vector3.Lerp(mainArc.position, tempV, Time.deltaTime * 5f);

        Vector3 mOuter2 = mainOuterArc.position;

        // Same rule as the main arc, but anchored to the angle frame's own rest point and moved at
        // half the speed.
        tempV = new Vector3(
          (mOuter2.x - centerMarkArc.position.x) * -0.5f + innitAngleFrame.x,
          (mainOuterArc.position.y - centerMarkArc.position.y) * -0.5f + innitAngleFrame.y,
          0);

        angleFrameLine.position =
          Vector3.Lerp(angleFrameLine.position, tempV, Time.deltaTime * 2.5f);


        AngleUpdate();
    }

    private void AngleUpdate()
    {
   
        // Tilts toward turnDPad × 10 degrees, so 0.5 gives a 5-degree target. LerpAngle handles
        // wrap-around, because eulerAngles.z reports −5 as 355 and the shortest path is taken.
        Vector3 temp = new Vector3(0, 
                                    0, 
                                    Mathf.LerpAngle(angleFrameLine.rotation.eulerAngles.z, 
                                                          input_control_script.InputRaw.turnDPad * 10, 
                                    Time.deltaTime * 2));

        angleFrameLine.rotation = Quaternion.Euler(temp);


        temp = new Vector3(0, 
                    0, 
                    Mathf.LerpAngle(horizonMark.rotation.eulerAngles.z, 
                    input_control_script.InputRaw.turnDPad * 10, 
                    Time.deltaTime * 2));

        horizonMark.rotation = Quaternion.Euler(temp);
    }

    /// <summary>
    /// Works as a diff against marcTargets: new targets are collected first, then stale marks, and
    /// only afterwards is marcTargets changed. Altering the list inside its own foreach would
    /// throw.
    /// </summary>
    public void OnUpdateTarget(List<GameObject> detectedTargets)
    {
        List<GameObject> newTargets = 
          new List<GameObject>(detectedTargets.Count);

        List<TargetHudRaderPointer> lostMarks = 
          new List<TargetHudRaderPointer>(detectedTargets.Count);
 
        foreach(var target in detectedTargets)
        {
            // The Unity null check skips destroyed objects. Exists makes sure a target that
            // already has a marker gets no second one.
            if (target  && 
               !marcTargets.Exists(p => p.target && p.target.gameObject == target))
            {
                newTargets.Add(target);
                }
        }

        foreach (var p in marcTargets)
        {
            // A mark is dropped when its target was destroyed or is no longer in the detected
            // list.
            if (p.target == null ||
                !detectedTargets.Exists(target => p.target &&
                (target == p.target.gameObject)))
            {
                lostMarks.Add(p);
            }
        }

        foreach (var p in lostMarks)
        {
            marcTargets.Remove(p);
            Destroy(p.gameObject);
        }

        
        foreach(var target in newTargets)
        {
            // Markers are parented to this HUD and given the canvas rect and UI camera they need
            // to convert positions.
            var targetMark = Instantiate(targetHud, transform)
                                     .GetComponent<TargetHudRaderPointer>();

            targetMark.target = target.GetComponent<damage_system_script>();
            targetMark.canvasTransform = canvas.GetComponent<RectTransform>();
            targetMark.uiCamera = canvas.worldCamera;
            targetMark.detectionAngle = detectionAngle;
            marcTargets.Add(targetMark);
        
        }
    }

    private void OnEnterCharacter(GameObject character)
    {
        var script = character.GetComponent<character_controller_script>();

        // Only remote characters get a name HUD; the local player gets none.
        if (script.isNetworkRemote)
        {
            var characterHud = Instantiate(characterHudPrefab, transform)
                              .GetComponent<characterHudPositioner>();

            characterHud.target = script.transform;
            characterHud.displayName = script.playerName;
            characterHud.canvasTransform = canvas.GetComponent<RectTransform>();
            characterHud.uiCamera = canvas.worldCamera;
            hudPlayers.Add(characterHud);
        }
    }
    private void OnExitCharacter(GameObject character)
    {
        // Matched by transform; when nothing matches, Find returns null and nothing is removed.
        var characterHud = hudPlayers.Find(player => player.target == character.transform);

        if (characterHud)
        {
            hudPlayers.Remove(characterHud);
            Destroy(characterHud.gameObject);
        }
    }
}
