/*
 * Runs the in-game HUD as a scene singleton, covering the intro, the player's HP, shield and skill
 * bars, the weapon toggles, the game-over panel and the route back to the garage. Awake hides the
 * result panel, the game-over panel, the weapon buttons and all skill buttons. Start caches the
 * animators and plays the intro. WakeupCharacter then polls once per frame until the player
 * character reports ready, subscribes the bars and skill buttons to its events, and shows only the
 * controls that apply. OnDestroy removes those subscriptions again. Ending a quest goes through
 * returnGarage, which disconnects first and then reports to the server at most once, guarded by
 * updateResult.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using Project.Networking;
using Assets.UiItems.Scripts.Abilities;

/// <summary>
/// Other scripts reach this component through the static instance; copies of it created later
/// remove themselves in Awake.
/// </summary>
public class canvas_script : MonoBehaviour {
    public System.Action<int> actionAtkSkillDown;
    public System.Action<int> actionDefSkillDown;

    /// <summary>
    /// Assigned by whichever copy wakes first; any later copy sees it non-null and destroys its own
    /// GameObject.
    /// </summary>
    public static canvas_script instance;
    public static float canvasScale;
    public static Vector2 canvasRes;

    // INTRO CANVAS -------------------------------
    public GameObject intro_Canvas;
    Animator intro_Animator;

    // COMMUNICATOR CANVAS -----------------------------
    public GameObject com_Canvas;
    public bool inCall;

    // SIDE ACCESS CANVAS ---------------------------
    public GameObject access_Canvas;
    Animator access_Animator;
    /// <summary>
    /// True while the info panel is open through _Log_Info, so closing the access menu knows it
    /// must also close that panel.
    /// </summary>
    bool log_Info;

    // INFO CANVAS ---------------------------
    public GameObject info_Canvas;
    Animator info_Animator;

    public Text info_Text;
    public text_msg_box_script info_box;

    // PLAYE INFO CANVAS ----------------------------
    public bool open_Lobby;

    /// <summary>
    /// ply_Active keeps at most one of these three flags set, and the lowest-numbered flag that is
    /// true wins: with 1 and 3 both true, 3 is cleared.
    /// </summary>
    public bool ply_1X_Active = false;
    public bool ply_2X_Active = false;
    public bool ply_3X_Active = false;

    public GameObject user_Canvas;
    Animator user_Animator;

    /// <summary>
    /// Both bars take a fraction rather than raw points, e.g. 30 hp of 120 max is passed as 0.25.
    /// </summary>
    public UiBarAnimator hpBar;
    public UiBarAnimator shBar;

    public GameObject return_Garage_Menu;

    [System.Serializable]
    public class SkillUI {
        public UiBarAnimator animator;
        public Button button;
        public Coroutine updateTimeCoroutine;
        public Color defaultColor;
        public Text name;
    }

    /// <summary>
    /// Attack skills use slots 0 and 1, and defence skills use their index plus 2, so defence index
    /// 1 maps to slot 3.
    /// </summary>
    public List<inGameSpActionBtn> spActionBtns;

    // RESULT CANVAS -------------

    [Space, Header("Result Menu")]
    public GameObject resultMenu;
    [HideInInspector]
    public result_ui_script resultSript;
    /// <summary>
    /// Set as soon as a result is about to be reported, so that later returnGarage runs still
    /// disconnect but send nothing to the server.
    /// </summary>
    bool updateResult;

    public LobbyLoader lobbyLoader;

    /// <summary>
    /// Filled only when WakeupCharacter finds a ready character; until then the skill buttons stay
    /// hidden and the skill button handlers cannot be used.
    /// </summary>
    character_controller_script plyController;
    SkillManager plySkillManager;

    // GAME OVER PLAYER
    [Header("Game Over")]
    public GameObject gameOver_panel;

    [Header("Wep Set")]
    public Button wep_L_button;
    public Button wep_L_button_active;

    public Button wep_R_button;
    public Button wep_R_button_active;

    // ======================================================== Debug Log ========================================================

    private void Debug_Log() {
        // Adds one header line to the shared debug log on every LateUpdate while debug logic is
        // active.
        string debugLog = "CANVAS: \n";
        debug_printer_script.debug_log.Add(debugLog);
    }

    // ======================================================== Awake ========================================================
    private void Awake() {
        // A second canvas destroys itself here. Its OnDestroy still runs UnlinkCharacter, which
        // does nothing because that copy never linked a player.
        if (instance != null) {
            Destroy(gameObject);
            return;
        }

        instance = this;

        // At this point plySkillManager is still unset, so SetupSkillButtons hides every skill
        // button; WakeupCharacter calls it again once a player is linked.
        resultSript = resultMenu.GetComponent<result_ui_script>();
        resultMenu.SetActive(false);
        SetupSkillButtons();

        WepBtnInit();

        gameOver_panel.SetActive(false);
    }

    private void OnDestroy() {
        // Removes the bar and skill handlers so the character's events stop calling into a
        // destroyed canvas.
        UnlinkCharacter();
    }

    // ======================================================== Start ========================================================
    // 인게임 시작, 초반데이터 셋업.
    private void Start() {
        // The animators must be cached before StartIntro, because WaitIntroAnim reads
        // intro_Animator from the next frame on.
        intro_Animator = intro_Canvas.GetComponent<Animator>();
        access_Animator = access_Canvas.GetComponent<Animator>();
        info_Animator = info_Canvas.GetComponent<Animator>();
        user_Animator = user_Canvas.GetComponent<Animator>();
        
        StartIntro(null);
        // With the intro turned off the character wakes without delay; otherwise the wait is
        // wakeupTime scaled by the game's time multiplier.
        StartCoroutine(WakeupCharacter((intro_Anim == false) ? 0 : wakeupTime));

        updateResult = false;
    }

    public bool intro_Anim = true;

    /// <summary>
    /// Even when intro_Anim is false, the com canvas is shown only after WaitIntroAnim sees the
    /// game reach the Playing state.
    /// </summary>
    void StartIntro(Action finishAction) {
        if (intro_Anim) {
            intro_Canvas.SetActive(true);
            com_Canvas.SetActive(false);
        }

        StartCoroutine(WaitIntroAnim(finishAction));
    }

    [Header("Player Status")]
    public float wakeupTime = 5.0f;

    // ======================================================== LateUpdate ========================================================
    private void LateUpdate() {
        if (debug_printer_script.debugLogicActive) {
            Debug_Log();
        }

        // One-shot request flag: other code sets it, and it is cleared here after the lobby start
        // is triggered.
        if (open_Lobby) {
            OnLobbyMenuOpen();
            open_Lobby = false;
        }

        // The activeSelf check stops the panel from being reopened on every frame for as long as
        // the state stays GameOver.
        if (inGame_manager_script.s_Instance.gameState == inGame_manager_script.GameActionState.GameOver
            && !gameOver_panel.activeSelf) {
            OpenGameOverPanel();
        }
    }

    void OpenGameOverPanel() {
        // In multiplay the button label key becomes "Continue", matching
        // _On_GameoverReturn2Garage, which respawns the player there instead of leaving the
        // mission. In single play the label keeps the key it already has.
        var localization = Transform_Helper.FindChild(gameOver_panel.transform, "button_text").GetComponent<UILocalization>();
        if (world_coord_info.instance.isMultiplay) {
            localization.Key = "Continue";
        }
        gameOver_panel.SetActive(true);
    }

    // ======================================================== Other ========================================================
    public void _Access_Menu_Open() {
        access_Animator.SetBool("open", true);
    }

    /// <summary>
    /// Closing the access menu also slides the info panel shut when it was open, but it leaves
    /// log_Info unchanged.
    /// </summary>
    public void _Access_Menu_Closen() {
        access_Animator.SetBool("open", false);
        if (log_Info) {
            info_Animator.SetBool("open", false);
        }
    }

    /// <summary>
    /// Toggles the info panel. Opening it shows the description of the first quest in the current
    /// world block, so that quest collection needs at least one entry.
    /// </summary>
    public void _Log_Info() {
        if (!log_Info) {
            info_Animator.SetBool("open", true);
            info_Text.text = world_build_script.instance.currentBlock.quest_Colleciton[0].GetComponent<quest_manager_script>().questDescription;
            log_Info = true;
        } else {
            info_Animator.SetBool("open", false);
            log_Info = false;
        }
    }

    private void ply_Active() {
        if (ply_1X_Active) {
            user_Animator.SetBool("ply_01_act", true);
            ply_2X_Active = false;
            ply_3X_Active = false;
        } else {
            user_Animator.SetBool("ply_01_act", false);
        }

        if (ply_2X_Active) {
            user_Animator.SetBool("ply_02_act", true);
            ply_1X_Active = false;
            ply_3X_Active = false;
        } else {
            user_Animator.SetBool("ply_02_act", false);
        }

        if (ply_3X_Active) {
            user_Animator.SetBool("ply_03_act", true);
            ply_1X_Active = false;
            ply_2X_Active = false;
        } else {
            user_Animator.SetBool("ply_03_act", false);
        }
    }

    /// <summary>
    /// Finishes only once the game state is Playing and either the intro canvas is hidden or its
    /// animator has reached the intro_logo_end state. It then swaps the intro canvas for the
    /// communicator canvas and runs the optional callback.
    /// </summary>
    IEnumerator WaitIntroAnim(Action finishAction) {
        while (true) {
            if (inGame_manager_script.s_Instance.state == inGame_manager_script.GameState.Playing 
                && (!intro_Canvas.activeSelf || intro_Animator.GetCurrentAnimatorStateInfo(0).IsName("intro_logo_end"))) {
                break;
            }
            yield return null;
        }
        intro_Canvas.SetActive(false);
        com_Canvas.SetActive(true);

        if (finishAction != null) {
            finishAction();
        }
    }

    /// <summary>
    /// Keeps polling after the delay because the player character may spawn or finish loading
    /// later. Bars are set before the HP and shield events are subscribed, and the skill manager is
    /// linked before SetupSkillButtons, so the buttons reflect the player's skills.
    /// </summary>
    IEnumerator WakeupCharacter(float waitTime) {
        yield return new WaitForSeconds(waitTime / time_manager_script.time_Multiply);

        while (true) {
            plyController = character_controller_script.instance;
            if (plyController != null && plyController.isReady) {
                hpBar.SetValue(plyController.damageSystem.hp / plyController.damageSystem.maxHp, true);
                shBar.SetValue(plyController.damageSystem.shield / plyController.damageSystem.maxShield, true);
                plyController.damageSystem.actionChangeHp += OnChangePlayerHp;
                plyController.damageSystem.actionChangeShield += OnChangePlayerShield;
                plyController.OnWakeup();

                plySkillManager = plyController.GetComponent<SkillManager>();
                plySkillManager.actionSkillStart += OnSkillStart;
                plySkillManager.actionSkillFinish += OnSkillFinish;
                plySkillManager.actionSkillRateChanged += OnSkillRateChanged;

                SetupSkillButtons();
                WepBtnStart();
                break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Fetches the SkillManager again from the controller instead of relying on the cached field.
    /// </summary>
    void UnlinkCharacter() {
        if (plyController) {
            plyController.damageSystem.actionChangeHp -= OnChangePlayerHp;
            plyController.damageSystem.actionChangeShield -= OnChangePlayerShield;
            plySkillManager = plyController.GetComponent<SkillManager>();
            plySkillManager.actionSkillStart -= OnSkillStart;
            plySkillManager.actionSkillFinish -= OnSkillFinish;
            plySkillManager.actionSkillRateChanged -= OnSkillRateChanged;
        }
    }

    /// <summary>
    /// Converts the new absolute HP into the bar's fraction using the sender's current maxHp.
    /// </summary>
    void OnChangePlayerHp(damage_system_script damageSystem, float newHp) {
        hpBar.SetValue(newHp / damageSystem.maxHp, true);
    }

    void OnChangePlayerShield(damage_system_script damageSystem, float newShield) {
        shBar.SetValue(newShield / damageSystem.maxShield, true);
    }

    inGameSpActionBtn GetSkillUI(SkillController skill) {
        return GetSkillUI(skill.upType, skill.index);
    }

    /// <summary>
    /// Any upType other than attack is treated as defence and offset by 2 into spActionBtns.
    /// </summary>
    inGameSpActionBtn GetSkillUI(SkillUpType upType, int index) {
        if (upType == SkillUpType.attack) {
            return spActionBtns[index];
        }
        else {
            return spActionBtns[index + 2];
        }
    }

    /// <summary>
    /// With no linked skill manager every button is hidden. Otherwise all are shown, and only
    /// skills that have a holder get a name, an icon and the enabled state.
    /// </summary>
    public void SetupSkillButtons() {
        if (plySkillManager) {
            spActionBtns.ForEach(ui => ui.gameObject.SetActive(true));
            foreach (var skill in plySkillManager.skillList) {
                // A skill the collection has no holder for stays disabled and gets no button.
                if (skill.holder == null) continue;
                var ui = GetSkillUI(skill);
                ui.nameText.text = skill.holder.displayName;
                ui.icon.sprite = skill.holder.icon;
                ui.enable = true;
            }
        }
        else {
            spActionBtns.ForEach(ui => ui.gameObject.SetActive(false));
        }
    }

    /// <summary>
    /// Looks up the attack skill by its slot index; when no controller matches, the press is
    /// ignored.
    /// </summary>
    public void OnSkillAtkButtonDown(int idx) {
        var skillController = plySkillManager.FindSkillController(SkillUpType.attack, idx);
        if (skillController) {
            skillController.StartSkill();
        }
    }

    public void OnSkillDefButtonDown(int idx) {
        var skillController = plySkillManager.FindSkillController(SkillUpType.defence, idx);
        if (skillController) {
            skillController.StartSkill();
        }
    }

    /// <summary>
    /// Pushes the skill's rate to its bar and lets the button be pressed only while the skill
    /// reports it is available.
    /// </summary>
    void OnSkillRateChanged(SkillController skill) {
        GetSkillUI(skill).animator.SetValue(skill.rate, true);
        GetSkillUI(skill).button.interactable = skill.IsSkillAvailable();
    }

    void OnSkillStart(SkillController skill) {
        var ui = GetSkillUI(skill.upType, skill.index);
        ui.StartSkill(skill);
    }

    void OnSkillFinish(SkillController skill) {
        var ui = GetSkillUI(skill);
        ui.StopSkill();
    }

    public void OnLobbyMenuOpen() {
        if (lobbyLoader) {
            lobbyLoader.StartNetworkLobby();
        }
    }

    /// <summary>
    /// Waits each frame until the disconnect callback fires; with no PhotonManager it finishes at
    /// once.
    /// </summary>
    IEnumerator StopNetwork() {
        var networkInst = PhotonManager.instance;
        if (networkInst) {
            bool isDisconnect = false;
            networkInst.Disconnect(true, () => {
                isDisconnect = true;
            });
            while (!isDisconnect) yield return null;
        }
    }

    /// <summary>
    /// When a network manager exists, the confirm menu's label is switched to the back-to-quest
    /// text before the menu is shown.
    /// </summary>
    public void OnHome() {
        if (PhotonManager.instance) {
            var label = Transform_Helper.FindChild<UILocalization>(return_Garage_Menu.transform, "mission_report_label");
            if (label != null) {
                label.Key = "inGame_backToQuest";
            }
        }
        return_Garage_Menu.SetActive(true);
    }

    public void OnResult(bool isClear, int questReward) {
        StartCoroutine(returnGarage(isClear, questReward));
    }

    /// <summary>
    /// Disconnects before anything else, then reports at most once. A positive reward ends the
    /// quest through the single or multi endpoint and opens the result menu. Zero reward abandons
    /// the quest through _returnGarageQuest and loads InGame_000 in multi mode, otherwise
    /// Hangar_000.
    /// </summary>
    public IEnumerator returnGarage(bool isClear, int questReward) {
        yield return StartCoroutine(StopNetwork());

        if (updateResult == false) {
            if (questReward > 0) {
                character_controller_script plyController = character_controller_script.instance;
                damage_system_script dmgScript = plyController.GetComponent<damage_system_script>();
                float plyTotalArmor = dmgScript.maxHp;
                float plyArmor = dmgScript.hp;

                // The cast truncates, so 44 of 60 armor (73.3%) gives 73. With recoveryCount 2 the
                // cost is then (100 - 73) + 200 = 227.
                int hpPercent = (int)((plyArmor / plyTotalArmor) * 100);
                int armorCost = (100 - hpPercent) + (plyController.recoveryCount * 100);
                // Each recovery adds 100 to the cost once and is then cleared, so it is not
                // charged again.
                plyController.recoveryCount = 0;
                // Set before the server call, so a second trigger while the report is in flight
                // does nothing.
                updateResult = true;
                
                // In single mode the target count comes from the current quest's entry, and the
                // destroyed enemy ids and unlock list are sent along. In multi mode the player's
                // score is passed in both score positions.
                if (inGame_manager_script.s_Instance.isMultiMode == false) {
                    yield return StartCoroutine(
                        DB_Manager.instance._endQuest(
                            false,
                            uManager_script.instance.playerObj.questInfo.singleTransactionId,
                            uManager_script.instance.playerObj.seasonInfo.eventId,
                            uManager_script.instance.playerObj.seasonInfo.seasomCount,
                            uManager_script.instance.plyCollection.questIDList[uManager_script.instance.playerObj.questInfo.questIndex].MissionTargetCount,
                            armorCost,
                            uManager_script.instance.playerObj.rankerDestroyed,
                            character_controller_script.instance.enmIds,
                            world_event_script.instance.currentQuest.unlockQuests
                        )
                    );
                } else {
                    yield return StartCoroutine(DB_Manager.instance._endMultiQuest(false,
                                                               uManager_script.instance.playerObj.questInfo.singleTransactionId,
                                                               uManager_script.instance.playerObj.questInfo.multiTransactionId,
                                                               uManager_script.instance.playerObj.seasonInfo.eventId,
                                                               uManager_script.instance.playerObj.seasonInfo.seasomCount,
                                                               armorCost,
                                                               character_controller_script.instance.score,
                                                               character_controller_script.instance.score
                                                               ));
                }

                resultMenu.SetActive(true);
            }
            else {
                // Set before the server call, for the same reason as in the reward branch.
                updateResult = true;
                yield return StartCoroutine(
                        DB_Manager.instance._returnGarageQuest(
                           uManager_script.instance.playerObj.questInfo.singleTransactionId,
                            uManager_script.instance.playerObj.seasonInfo.eventId,
                            uManager_script.instance.playerObj.seasonInfo.seasomCount,
                            uManager_script.instance._unlockedQuest
                        )
                    );
                if (inGame_manager_script.s_Instance && inGame_manager_script.s_Instance.isMultiMode) {
                    loading_scn_script.instance._Load(SceneList.InGame_000, null);
                }
                else {
                    loading_scn_script.instance._Load(SceneList.Hangar_000, null);
                }
            }
        }
    }

    /// <summary>
    /// Uses the same scene choice as returnGarage but sends no report and does not disconnect
    /// first.
    /// </summary>
    public void On_MenuOpen() {
        if (inGame_manager_script.s_Instance && inGame_manager_script.s_Instance.isMultiMode) {
            loading_scn_script.instance._Load(SceneList.InGame_000, null);
        }
        else {
            loading_scn_script.instance._Load(SceneList.Hangar_000, null);
        }
    }

    /// <summary>
    /// Replays the current mission's intro operator interaction, if the mission defines a path for
    /// it.
    /// </summary>
    public void _OnOperatorCall() {
        if (world_event_script.instance.currentQuest) {
            var questMission = world_event_script.instance.currentQuest.currentMissionScript;
            if (questMission.introOpPath != null) {
                questMission.LoadInteractBundler(questMission.introOpPath);
            }
        }
    }

    /// <summary>
    /// In multiplay this respawns the player in place: it hides the panel, restores the character
    /// and resets the state to Standart so LateUpdate does not reopen the panel, then replays the
    /// intro before waking the character. In single play it leaves with zero reward, which takes
    /// the abandon path of returnGarage.
    /// </summary>
    public void _On_GameoverReturn2Garage() {
        if (world_coord_info.instance.isMultiplay) {
            gameOver_panel.SetActive(false);
            character_controller_script.instance.Recovery();
            inGame_manager_script.s_Instance.gameState = inGame_manager_script.GameActionState.Standart;
            StartIntro(() => {
                character_controller_script.instance.OnWakeup();
            });
        } else {
            StartCoroutine(returnGarage(false, 0));
        }
    }

    public void _On_Return2Garage() {
        StartCoroutine(returnGarage(false, 0));
    }

    /// <summary>
    /// Only hides the confirm menu; no network or scene state has changed at this point.
    /// </summary>
    public void _On_CancelReturn() {
        return_Garage_Menu.SetActive(false);
    }

    // 무기 장착 버튼
    void WepBtnInit() {
        wep_L_button.gameObject.SetActive(false);
        wep_R_button.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows a weapon button only for a side that has an equipped set, labelled with that set's
    /// name.
    /// </summary>
    void WepBtnStart() {
        // 무기 exsit 체크
        U_MechCollection_Holder mechHolder = character_controller_script.instance.mechController.chrAssembler.mechHolder;
        if (mechHolder.currentWepLSet != null) {
            wep_L_button.gameObject.SetActive(true);
            wep_L_button.GetComponentInChildren<Text>().text = $"L: {mechHolder.currentWepLSet.uName}";
        }
        if (mechHolder.currentWepRSet != null) {
            wep_R_button.gameObject.SetActive(true);
            wep_R_button.GetComponentInChildren<Text>().text = $"R: {mechHolder.currentWepRSet.uName}";
        }
    }

    /// <summary>
    /// Turning the left weapon off makes its button non-interactable, shows the active overlay and
    /// makes the character ignore that weapon. The interactable check turns repeated presses into
    /// no-ops.
    /// </summary>
    public void _On_WepL_Deactive() {
        if (wep_L_button.interactable) {
            wep_L_button.interactable = false;
            wep_L_button_active.gameObject.SetActive(true);
            character_controller_script.instance.ignoreWepL = true;
        }
    }

    /// <summary>
    /// Reverses _On_WepL_Deactive and does nothing unless the weapon is currently switched off.
    /// </summary>
    public void _On_WepL_Active() {
        if (!wep_L_button.interactable) {
            wep_L_button.interactable = true;
            wep_L_button_active.gameObject.SetActive(false);
            character_controller_script.instance.ignoreWepL = false;
        }
    }

    /// <summary>
    /// Same switch-off as the left side, for the right weapon and its ignoreWepR flag.
    /// </summary>
    public void _On_WepR_Deactive() {
        if (wep_R_button.interactable) {
            wep_R_button.interactable = false;
            wep_R_button_active.gameObject.SetActive(true);
            character_controller_script.instance.ignoreWepR = true;
        }
    }

    /// <summary>
    /// Reverses _On_WepR_Deactive and does nothing unless the right weapon is currently switched
    /// off.
    /// </summary>
    public void _On_WepR_Active() {
        if (!wep_R_button.interactable) {
            wep_R_button.interactable = true;
            wep_R_button_active.gameObject.SetActive(false);
            character_controller_script.instance.ignoreWepR = false;
        }
    }

}
