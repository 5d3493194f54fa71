/*
 * Controls a single quest mission and decides when it counts as cleared. Its trigger collider
 * reacts to objects on detectLayer: entering or staying runs the objective check for the mission
 * type, and quest_manager_script then reads clearObjective to move on. Enemy-based missions gather
 * their child placers in Awake, number them and subscribe to their deaths, so the lists shrink as
 * enemies die and an empty list clears the objective. A radar icon loaded in Start is kept between
 * the player and the mission, and operator paths set by the manager play on start and on
 * deactivation.
 */
using System.Collections.Generic;
using UnityEngine;

public class quest_mission_base : quest_mission_class {

	public MissionType missionType;

	public List<enemy_placer_script> enemies;
	// Mid Boss
	public List<enemy_placer_script> midBosses;
	// Boss
	public List<enemy_placer_script> bosses;
	// Ranker
	public List<enemy_placer_script> ranker;

	// Operator SubPack
	public GameObject operatorPrefab;

	public int missionId;

	/// <summary>
	/// Placer ids start at 1 and are shared across all lists, including a ranker added later.
	/// </summary>
	int placerCount = 1;


	void OnTriggerEnter(Collider collider) {
		if (collider.gameObject.layer == detectLayerInt) {
			if (!clearObjective) {
				InMissionCollider();
			}
		}
	}

	void OnTriggerStay(Collider collider) {
		if (collider.gameObject.layer == detectLayerInt) {
			if (!clearObjective) {
				StayMissionCollider();
			}
		}
	}

	void OnTriggerExit(Collider collider) {
		if (collider.gameObject.layer == detectLayerInt) {
			OutMissionCollider();
		}
	}

	void RadarSpriteLoader() {
		radarSprite = Instantiate(Resources.Load("radar_nextLocation_prefab"), transform) as GameObject;
		radarSprite.transform.position = transform.position;
		radarSprite.transform.rotation = transform.rotation;

		SetLayerRecursively(radarSprite, 25);
	}

	void RadarPosUpdate() {
		if (radarSprite != null && world_event_script._eventPlayer != null) {
			// MoveTowards caps the step at _radarObjIconRange: with a range of 20 the icon sits 20
			// units from the player toward a target 100 away, but right on a target only 10 away.
			Vector3 targetPos = Vector3.MoveTowards(world_event_script._eventPlayer.transform.position, transform.position, world_event_script._radarObjIconRange);
			radarSprite.transform.position = targetPos;
			world_event_script._eventObjective = radarSprite;
		}
	}

	void SetLayerRecursively(GameObject obj, int newLayer)
	{
	    if (null == obj) return;
	    obj.layer = newLayer;
	                     
	    foreach (Transform child in obj.transform)
	    {
	        if (null == child) continue;
	        SetLayerRecursively(child.gameObject, newLayer);
	    }
	}

	/// <summary>
	/// Picks the game action state for the mission type; types without a case leave the state
	/// unchanged.
	/// </summary>
	void OnEnable() {
		if (inGame_manager_script.s_Instance) {
			switch (missionType) {
				case MissionType.Enter_Area:
					inGame_manager_script.s_Instance.gameState = inGame_manager_script.GameActionState.Standart;
					inGame_manager_script.s_Instance.changeTrack = true;
					break;
				case MissionType.Go_To_Position:
					inGame_manager_script.s_Instance.gameState = inGame_manager_script.GameActionState.Warning;
					inGame_manager_script.s_Instance.changeTrack = true;
					break;
				case MissionType.Eliminate_All:
					inGame_manager_script.s_Instance.gameState = inGame_manager_script.GameActionState.EnemySite;
					inGame_manager_script.s_Instance.changeTrack = true;
					break;
				case MissionType.Waypoint:
					inGame_manager_script.s_Instance.gameState = inGame_manager_script.GameActionState.Standart;
					inGame_manager_script.s_Instance.changeTrack = true;
					break;
			}
		}
	}


	void Awake() {
		// missionType must already be set when Awake runs; only Eliminate_All, Mid_Boss and Boss
		// gather placers, and children without a placer are skipped.
		foreach (Transform child in transform) {
			enemy_placer_script placer;
			switch (missionType) {
				case MissionType.Enter_Area: break;
				case MissionType.Go_To_Position: break;
				case MissionType.Eliminate_All:
					placer = child.GetComponent<enemy_placer_script>();
					if (placer) {
						enemies.Add(placer);
						placer.placerId = placerCount++;
						placer.missionId = missionId;
						placer.actionOnDeath += OnPlacerDeath;
					}
					break;
				case MissionType.Waypoint: break;
				case MissionType.Mid_Boss:
					placer = child.GetComponent<enemy_placer_script>();
					if (placer) {
						midBosses.Add(placer);
						placer.placerId = placerCount++;
						placer.missionId = missionId;
						placer.actionOnDeath += OnPlacerDeath;
					}
					break;
				case MissionType.Boss:
					placer = child.GetComponent<enemy_placer_script>();
					if (placer) {
						bosses.Add(placer);
						placer.placerId = placerCount++;
						placer.missionId = missionId;
						placer.actionOnDeath += OnPlacerDeath;
					}
					break;
			}
		}
	}

	public void LoadInteractBundler(string path) {
		// Run by the collector, so a mission switched off right after (Deactivate) still plays it.
		SingletonBehaviour<InteractBundler_Collector>.instance.StartCoroutine(SingletonBehaviour<InteractBundler_Collector>.instance.LoadInteractBundle(path,true,Vector3.zero));
	}

	void Start () {
		parentManager = transform.parent.GetComponent<quest_manager_script>();
		// Turns the layer mask into a layer number, so a mask of 256 gives layer 8; this holds
		// only for a mask with exactly one bit set.
		detectLayerInt = (int)Mathf.Log(detectLayer.value, 2);
		// Without an intro path the method returns early, so such a mission gets no radar icon.
		if (introOpPath != null) {
			LoadInteractBundler(introOpPath);
		} else return;


		RadarSpriteLoader();
	}

	public void Deactivate() {
		// A mission that is inactive or has no post path is left as it is; only an active mission
		// with a post path is switched off here.
		if (gameObject.activeSelf && postOpPath != null) {
			LoadInteractBundler(postOpPath);
		} else return;

		gameObject.SetActive(false);
	}

	// Update is called once per frame
	void Update () {
		if (radarSprite) {
			RadarPosUpdate();
		}
	}

	void InMissionCollider() {
		// Entering an Eliminate_All area while the quest has a ranker model and no ranker has
		// engaged yet gives an even chance of turning this mission into a Ranker mission with one
		// spawned ranker; rankerEngage then keeps the quest's other missions from doing the same.
		if (missionType == MissionType.Eliminate_All && parentManager.rankerModel && !parentManager.rankerEngage) {
			bool isRanker = Random.value > 0.5f;
			if (isRanker && ranker.Count <= 0) {
				missionType = MissionType.Ranker;
				ranker.Add(Instantiate(parentManager.rankerModel, transform.position, transform.rotation).GetComponent<enemy_placer_script>());
				ranker[0].placerId = placerCount++;
				ranker[0].missionId = missionId;
				ranker[0].actionOnDeath += OnPlacerDeath;
				parentManager.rankerEngage = true;
			}
		}


		switch (missionType) {
			case MissionType.Enter_Area:
				MissionAreaIn();
				break;
			case MissionType.Go_To_Position:
				MissionAreaIn();
				break;
			case MissionType.Eliminate_All:
				MissionEnemyIn();
				break;
			case MissionType.Waypoint:
				break;
			case MissionType.Mid_Boss:
				MidBossIn();
				break;
			case MissionType.Boss:
				BossIn();
				break;
			case MissionType.Ranker:
				Ranker();
				break;
		}
	}

	void OutMissionCollider() {
		switch (missionType) {
			case MissionType.Enter_Area:
				break;
			case MissionType.Go_To_Position:
				break;
			case MissionType.Eliminate_All:
				break;
			case MissionType.Waypoint:
				break;
			case MissionType.Mid_Boss:
				break;
			case MissionType.Boss:
				break;
		}
	}

	void StayMissionCollider() {
		switch (missionType) {
			case MissionType.Enter_Area:
				break;
			case MissionType.Go_To_Position:
				break;
			case MissionType.Eliminate_All:
				MissionEnemyIn();
				break;
			case MissionType.Waypoint:
				break;
			case MissionType.Mid_Boss:
				MidBossIn();
				break;
			case MissionType.Boss:
				BossIn();
				break;
			case MissionType.Ranker:
				Ranker();
				break;
		}
	}

	void MissionAreaIn() {
		clearObjective = true;
	}

	void MissionAreaOut() {

	}

	void MissionEnemyIn() {

		// An empty list means every placer has died or none was found in Awake, so entering an
		// area that has no placers clears it at once.
		if (enemies.Count == 0) {
			clearObjective = true;
		}
	}

	void MidBossIn() {
		if (midBosses.Count == 0) {
			clearObjective = true;
		}
	}

	void BossIn() {
		if (bosses.Count == 0) {
			clearObjective = true;
		}
	}

	void Ranker() {
		// A Ranker mission needs the regular enemies dead as well as the ranker.
		if (ranker.Count == 0 && enemies.Count == 0) {
			SingletonBehaviour<uManager_script>.instance.playerObj.rankerDestroyed = true;
			clearObjective = true;
		}
	}

	/// <summary>
	/// A dead placer leaves whichever list holds it.
	/// </summary>
	void OnPlacerDeath(enemy_placer_script placer) {
		if (enemies.Contains(placer)) {
			enemies.Remove(placer);
		}
		if (ranker.Contains(placer)) {
			ranker.Remove(placer);
		}
		// List.Remove simply returns false when the placer is not in the list.
		midBosses.Remove(placer);
		bosses.Remove(placer);
	}

	public enemy_placer_script FindPlacer(int placerId) {
		// Searches only the regular enemy list, so bosses and rankers are not found here.
		return enemies.Find(placer => placer.placerId == placerId);
	}
}
