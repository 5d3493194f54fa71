/*
 * Runs the hangar header menu: it keeps a start button matched to whether a quest is selected,
 * opens and closes the customize and console canvases, and starts the in-game scene. Each open or
 * close sets the hangar manager's state where needed and raises its _updateTrack flag. Both load
 * paths first pull up the player status panel. They then wait for DB_Manager._beginQuest to finish
 * before asking loading_scn_script to load InGame_000.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class header_menu_script : MonoBehaviour {

    /// <summary>
    /// Holds header_player_script; its status panel is pulled up before any other panel opens or a
    /// load begins.
    /// </summary>
    public GameObject plyCanvas;
    public GameObject customizeCanvas;
    public GameObject consoleCanvas;

	/// <summary>
	/// Pairs the two objects shown for a usable and an unusable start button, and records which
	/// pair is showing.
	/// </summary>
	[System.Serializable]
	public class ButtonHolder
	{
		public GameObject enable;
		public GameObject disable;
		/// <summary>
		/// Starts false, so the first check only changes objects if a quest is already selected.
		/// </summary>
		public bool isEnable=false;
	}
	public ButtonHolder startButton;
	
	// Use this for initialization
	void Awake () {
		customizeCanvas.SetActive(false);
		consoleCanvas.SetActive(false);
	}

    void Start () {
		UpdateStartButton();
	}
	
	// Update is called once per frame
	void Update () {
		UpdateStartButton();
	}

	private void UpdateStartButton()
	{
		// A quest counts as selected when its index is zero or more; -1 gives false.
		bool validQuestIndex=(uManager_script.instance.playerObj.questInfo.questIndex >=0);
		// This runs every frame, but the objects are switched only when the state flips. If the
		// index is negative on the first call, both objects keep their scene state.
		if(startButton.isEnable != validQuestIndex)
		{
			startButton.isEnable = validQuestIndex;
			startButton.enable.SetActive(validQuestIndex);
			startButton.disable.SetActive(!validQuestIndex);
		}
	}

    // Player Customize
    public void Custom_OnOpen() {
        plyCanvas.GetComponent<header_player_script>().plyStats_OnPullUp();
        customizeCanvas.SetActive(true);
        // Custom is set before the flag is raised, so the two always change together.
        hangar_manager_script.instance.currentState = Hangar_State.Custom;
        hangar_manager_script.instance._updateTrack = true;
    }

    public void Custom_OnClose() {
        // The close trigger is set only when the canvas has an Animator. The canvas is then turned
        // off in the same call.
        if (customizeCanvas.GetComponent<Animator>()) {
            Animator _closeAnim = customizeCanvas.GetComponent<Animator>();
            _closeAnim.SetTrigger("close_trigger");
        }
        customizeCanvas.SetActive(false);
        hangar_manager_script.instance.currentState = Hangar_State.Default;
        hangar_manager_script.instance._updateTrack = true;
    }

	/// <summary>
	/// Opening the console leaves currentState as it is, while closing it sets Default.
	/// </summary>
	public void _OnOpenConsole()
	{
		plyCanvas.GetComponent<header_player_script>().plyStats_OnPullUp();
		consoleCanvas.SetActive(true);
		hangar_manager_script.instance._updateTrack = true;
	}
	public void _OnCloseConsole()
	{
		consoleCanvas.SetActive(false);
		hangar_manager_script.instance.currentState = Hangar_State.Default;
		hangar_manager_script.instance._updateTrack = true;
	}

    public void InTutGame_OnLoad() {
        plyCanvas.GetComponent<header_player_script>().plyStats_OnPullUp();
        StartCoroutine(loadTutInGame());
    }

    IEnumerator loadTutInGame() {
        // The tutorial flag is cleared and saved before the server call, so it stays cleared even
        // if the load that follows never happens.
        uManager_script.instance.playerObj.isTutorial = false;
        DataFormat.Save();
		// The selected quest, if any, is cleared as new before the call, so _beginQuest always
		// receives false here.
		if (uManager_script.instance.playerObj.questInfo.questIndex >= 0)
			uManager_script.instance.plyCollection.questIDList[uManager_script.instance.playerObj.questInfo.questIndex]._isNew = false;
		
        // The scene load waits until the server call finishes.
        yield return StartCoroutine(DB_Manager.instance._beginQuest(
            false,
            1,
            uManager_script.instance.playerObj.seasonInfo.eventId, 
            uManager_script.instance.playerObj.seasonInfo.seasomCount,
            uManager_script.instance._unlockedQuest));

        loading_scn_script.instance._Load(SceneList.InGame_000, null);
    }

    public void InGame_OnLoad() {
        plyCanvas.GetComponent<header_player_script>().plyStats_OnPullUp();
        StartCoroutine(loadInGame());
    }

    IEnumerator loadInGame() {
		// With no quest selected, no server call is made and the scene loads at once.
		if(uManager_script.instance.playerObj.questInfo.questIndex >=0)
		{
			uManager_script.instance.plyCollection.questIDList[uManager_script.instance.playerObj.questInfo.questIndex]._isNew = false;

			yield return StartCoroutine(DB_Manager.instance._beginQuest(
				uManager_script.instance.plyCollection.questIDList[uManager_script.instance.playerObj.questInfo.questIndex]._isNew, 
				uManager_script.instance.plyCollection.questIDList[uManager_script.instance.playerObj.questInfo.questIndex].questID,
				uManager_script.instance.playerObj.seasonInfo.eventId, 
				uManager_script.instance.playerObj.seasonInfo.seasomCount,
				uManager_script.instance._unlockedQuest));
		}

		loading_scn_script.instance._Load(SceneList.InGame_000, null);
		yield return null;
	}
}
