/*
 * Drives a quest as a sequence of missions held as child objects. After the in-game state reaches
 * PlayerLoading, LateUpdate starts the current mission, polls its clearObjective, and on success
 * ends it: the mission is marked clear, progress is sent to the server for non-final single-player
 * missions, missionCount advances, and every child mission is asked to deactivate. Once
 * missionCount reaches the number of missions, QuestClear switches to the result state, shows the
 * result with the reward, logs an analytics event and raises actionQuestClear, doing this a single
 * time. While enabled, the quest also registers itself as world_event_script's current quest.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class quest_manager_script : quest_base_script {
	public bool questClear;
	public bool activateQuest;

	[HideInInspector]
	public int questID;
	[HideInInspector]
	public string questTextKey;

	public int questRequire;
	public int questReward;

	bool isPlay;

	[NonSerialized]
	public quest_mission_base currentMissionScript;

	public event Action<quest_manager_script> actionQuestClear;

	public List<string> unlockQuests;

	public GameObject rankerModel;
	public bool rankerEngage;

	public bool dontDieMode;

	[Space(20)]
	public int areaID;
	public int blockID;


	public string questTitle
	{
		get{
			var key = string.Format("{0}_name", questTextKey);
			return LocalizationHelper.GetTextByKey(LocCSV.Quest, key);
		}
	}

	public string questDescription
	{
		get{
			var key = string.Format("{0}_description", questTextKey);
			return LocalizationHelper.GetTextByKey(LocCSV.Quest, key);
		}
	}

	/// <summary>
	/// When rankers are unlocked, picks the ranker prefab by the player's ranker index;
	/// quest_mission_base uses it to possibly turn an Eliminate_All mission into a ranker fight.
	/// </summary>
	void OnEnable() {
		// 한명이라도 실수로 살아남았을경우 대비
	    SingletonBehaviour<uManager_script>.instance.playerObj.rankerDestroyed = false;


	    if (world_event_script.instance) {
	    	world_event_script.instance.currentQuest = this;
	    }

	    if (SingletonBehaviour<uManager_script>.instance.playerObj.rankerUnlocked) {
	    	rankerModel = SingletonBehaviour<enemiesId_table_list>.instance.rankerTable.rankers[SingletonBehaviour<uManager_script>.instance.playerObj.ranker];
	    }
	}

	void OnDisable() {
	    if (world_event_script.instance && world_event_script.instance.currentQuest == this) {
	    	world_event_script.instance.currentQuest = null;
	    }
	}

	public override void Awake() {
		base.Awake();
		if (inGame_manager_script.s_Instance != null) {
			// This is a plain assignment, not +=, so this quest replaces any handler set before
			// it.
			inGame_manager_script.s_Instance.actionFuncChangeStatus = OnInGameStateChanged;
		}

		// Without a character_controller_script.instance there is no player to set.
		if (dontDieMode && character_controller_script.instance) {
			character_controller_script.instance.damageSystem.isSurviveMode = true;
		} else if (character_controller_script.instance) {
			character_controller_script.instance.damageSystem.isSurviveMode = false;
		}
	}

	void Start () {
		if (isActiveAndEnabled && world_event_script.instance) {
			world_event_script.instance.currentQuest = this;
		}

		// Every child mission is switched off before play begins; LateUpdate activates the first
		// one later.
		MissionSetDiactive();

		if (inGame_manager_script.s_Instance) {
			inGame_manager_script.s_Instance.gameState = inGame_manager_script.GameActionState.Start;
			inGame_manager_script.s_Instance.changeTrack = true;
		}
	}

	void OnInGameStateChanged(inGame_manager_script.GameState state) {
		if (state == inGame_manager_script.GameState.PlayerLoading) {
			isPlay = true;
		}
	}

	void LateUpdate () {
		if (!isPlay) return;

		// An inactive current mission has not been started yet, while an active one is polled each
		// frame; both steps also wait for the player controller to be ready.
		if (missionCount < missions.Count && character_controller_script.instance.isReady) {
			if (!missions[missionCount].missionPrefab.activeSelf) {
				Debug.Log("Activate");
				MissionInitiate();
			} else {
				MissionProgress();
			}
		} else if (missionCount >= missions.Count) {
			QuestClear();
		}
	}

	public void QuestClear() {
		// The questClear flag makes this body run once, even though LateUpdate keeps calling
		// QuestClear after the last mission.
		if (!questClear) {
			// Time Controll
			inGame_manager_script.s_Instance.gameState = inGame_manager_script.GameActionState.Result;
			inGame_manager_script.s_Instance.changeTrack = true;
			
			questClear = true;
			canvas_script.instance.OnResult(true,questReward);

			Analytics.CustomEvent("questClear", new Dictionary<string, object>
			{
				{ "questId", questID },
				{ "questTitle", questTitle },
			});

			if (actionQuestClear != null) {
				actionQuestClear(this);
			}
		}
	}

	void MissionInitiate() {
		// The operator paths are copied before SetActive, so the mission's OnEnable and Start
		// already see them.
		if (missions[missionCount].opIntro) {
			missions[missionCount].missionPrefab.GetComponent<quest_mission_base>().introOpPath = missions[missionCount].opIntroPath.path;
		}
		if (missions[missionCount].opPost) {
			missions[missionCount].missionPrefab.GetComponent<quest_mission_base>().postOpPath = missions[missionCount].opPostPath.path;
		}

		missions[missionCount].missionPrefab.SetActive(true);
		currentMissionScript = missions[missionCount].missionPrefab.GetComponent<quest_mission_base>();
	}

	void MissionProgress() {
		if (currentMissionScript.clearObjective) {
			MissionEnd();
		}
	}

	void MissionEnd() {
		if (missions[missionCount].postScene && missions[missionCount].cutOutPrefab != null) {
			Debug.Log("post_scene");
			Instantiate(missions[missionCount].cutOutPrefab);
			missions[missionCount].postScene = false; 
		}

		missions[missionCount].clear = true;

		// The server receives the index of the next mission, for example 1 after mission 0
		// finishes; the last mission sends nothing here.
		if (missionCount < missions.Count - 1 && !SingletonBehaviour<world_coord_info>.instance.isMultiplay) {
			StartCoroutine(DB_Manager.instance._missionUpdateQuest(
				SingletonBehaviour<uManager_script>.instance.playerObj.questInfo.singleTransactionId,
				
				SingletonBehaviour<uManager_script>.instance.playerObj.seasonInfo.eventId,
				SingletonBehaviour<uManager_script>.instance.playerObj.seasonInfo.seasomCount,

				missionCount + 1,
				SingletonBehaviour<uManager_script>.instance.playerObj.area,
				SingletonBehaviour<uManager_script>.instance.playerObj.section,
				character_controller_script.instance.enmIds,
				SingletonBehaviour<uManager_script>.instance._unlockedQuest
			));
		}
		world_event_script._eventObjective = null;
		missionCount++;
		// Through Deactivate, the finished mission plays its post path and is hidden if it has
		// one, which leaves the next mission inactive for LateUpdate to start.
		MissionSetDiactive();
	}

	void MissionSetDiactive() {
		foreach (Transform eachMission in transform) {
			eachMission.gameObject.GetComponent<quest_mission_base>().Deactivate();
		}
	}

}
