/*
 * Drives one in-game scene from loading to finish. Assigning state raises actionFuncChangeStatus,
 * and Update runs the handler for the current state. The states advance WorldLoading,
 * PlayerLoading, NetworkPlayerWaiting (multiplayer only), Playing, QuestClear,
 * NetworkDisconnected, Finish. Characters register through AddCharacter. Every registered
 * character must report ready before play starts, and in multiplayer every connected player too. A
 * separate gameState, applied when changeTrack is set, picks the music and operator voice. Shield
 * and HP changes of the local player trigger warning voices.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.Audio;

using Project.Networking;

public class inGame_manager_script : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is only valid while this scene is alive.
	/// </summary>
	public static inGame_manager_script s_Instance = null;

	public System.Action<GameState> actionFuncChangeStatus = null ;
	public System.Action<GameObject> actionFuncEnterCharacter = null;
	public System.Action<GameObject> actionFuncExitCharacter = null;
	public System.Action<GameObject> actionButtleStarted = null;

	private GameObject evSys;

	// State
	public List<GameObject> characters = new List<GameObject>();

	public enum GameActionState
	{
		Start,
		Standart,
		Static,
		EnemySite,
		Warning,
		GameOver,
		Result,
	}

	/// <summary>
	/// Kept separate from the lifecycle state. It only selects music and voices, and only takes
	/// effect on a frame where changeTrack is true.
	/// </summary>
	public GameActionState gameState = GameActionState.Start;

	public AudioClip[] startTracks;
	public AudioClip[] standartTracks;
	public AudioClip[] enemyTracks;
	public AudioClip[] warningTracks;
	public AudioClip[] resultTracks;

	AudioSource trackASource;
	AudioSource trackBSource;
	/// <summary>
	/// Tells which of the two track sources gets the next clip. It toggles between 0 and 1 so the
	/// sources alternate.
	/// </summary>
	int currentMixer = 0;
	/// <summary>
	/// One-shot request: Update resets it and applies gameState once.
	/// </summary>
	public bool changeTrack = false;
	AudioSource opeSource;

	[System.Serializable]
	public class operatorVoices
	{
		public string message;
		public AudioClip voiceTracks;
	}
	// 開始
	public operatorVoices[] opVoicesStart;
	// 戦闘終了(勝利)
	public operatorVoices[] opVoicesWinEnd;
	// 戦闘終了(敗北)
	public operatorVoices[] opVoicesOverEnd;
	// VIGRATION 1
	public operatorVoices[] opVoicesParam; // 0:シールド50%以下 1:シールド30%以下 2:シールド10%以下 3:シールド0
	// WARNING 2
	public operatorVoices[] opVoicesWarnRange;
	// 敵を察知した
	public operatorVoices[] opVoicesWarnNotice; 
	// 辺りに反応がない
	public operatorVoices[] opVoicesActionRadar;
	// 敵機を撃破した
	public operatorVoices[] opVoicesActionKill;
	// 被害を受けた
	public operatorVoices[] opVoicesActionDamage;
	// 体当たり
	public operatorVoices[] opVoicesActionExtra;

	/// <summary>
	/// The setter invokes the listener on every assignment, even when the value does not change.
	/// </summary>
	public GameState state
	{
		get { return _state; }
		set
		{
			_state = value;
			if (actionFuncChangeStatus != null)
			{
				actionFuncChangeStatus(value);
			}
		}
	}

	[System.NonSerialized]
	public PauseManager pauseManager = null;

	[HideInInspector]
	public Transform mainLight;

	private GameState _state = GameState.Inactive;

	private Project.Networking.PhotonManager netManager = null;
	private character_controller_script plyControl = null;

	/// <summary>
	/// Highest HP and shield warning levels already voiced, from 0 (above 50%) upward. A voice
	/// plays only when a new change goes above the stored level.
	/// </summary>
	private int currentHpOpe = 0;
	private int currentShOpe = 0;

	/// <summary>
	/// True only when a PhotonManager instance exists and it reports a connection.
	/// </summary>
	public bool isNetworking
	{
		get
		{
			return Project.Networking.PhotonManager.instance != null
				&& Project.Networking.PhotonManager.isConnected;
		}
	}

	public bool isMultiMode = false;

	void Awake()
	{
		SingletonBehaviour<loading_scn_script>.instance._readyToUnload = true;
		character_controller_script.DisableControl(true, false);

		s_Instance = this;

		// Two looping sources let SoundtrackUpdate switch between them when the track changes.
		trackASource = gameObject.AddComponent<AudioSource>() as AudioSource;
		trackASource.playOnAwake = true;
		trackASource.loop = true;

		trackBSource = gameObject.AddComponent<AudioSource>() as AudioSource;
		trackBSource.playOnAwake = true;
		trackBSource.loop = true;

		pauseManager = gameObject.AddComponent<PauseManager>();
	}

	void OnDestroy()
	{
		if (world_event_script.instance && world_event_script.instance.currentQuest)
		{
			world_event_script.instance.currentQuest.actionQuestClear -= OnQuestClear;
		}
		// Unsubscribes the damage handlers from the player before the instance is cleared.
		OnExitPlayer();

		s_Instance = null;
	}

	// Use this for initialization
	void Start()
	{
		netManager = Project.Networking.PhotonManager.instance;

		opeSource = gameObject.AddComponent<AudioSource>() as AudioSource;
		opeSource.outputAudioMixerGroup = mixer_manager_script.instance.interfaceMixer;

		evSys = GameObject.FindGameObjectWithTag("Event_System");
		if (evSys)
		{
			// Parenting the event system and the main light under this object makes them be
			// destroyed together with it.
			evSys.transform.parent = transform;
		}

		// FindGameObjectWithTag returns null when no object has the tag; the scene then has no
		// main light to take over.
		mainLight = GameObject.FindGameObjectWithTag("Main_Light")?.transform;
		if (mainLight != null)
		{
			mainLight.transform.parent = transform;
			Animator lightAnim = mainLight.gameObject.GetComponent<Animator>();
			lightAnim.SetBool("menu_bool", false);
		}

		if (isNetworking)
		{
			isMultiMode = true;
		}

		state = GameState.WorldLoading;
	}

	void Update()
	{
		// Lifecycle states without a case here, such as NetworkDisconnected or Finish, do nothing
		// per frame.
		switch (state)
		{
			case GameState.WorldLoading:
				{
					StateWorldLoading();
					break;
				}
			case GameState.PlayerLoading:
				{
					StatePlayerLoading();
					break;
				}
			case GameState.NetworkPlayerWaiting:
				{
					StateNetworkPlayerWaiting();
					break;
				}
			case GameState.Playing:
				{
					break;
				}
			case GameState.QuestClear:
				{
					StateQuestClear();
					break;
				}
			default:
				break;
		}
		if (changeTrack == true)
		{
			changeTrack = false;
			SoundtrackState();
			opVoiceState();
		}
	}

	public void IntroPause(bool pause)
	{
		pauseManager.Pause(pause);
	}

	void StateWorldLoading()
	{
		if (character_controller_script.instance == null)
		{
			return;
		}

		// Runs every frame while waiting, but OnEnterPlayer binds the player only once, because
		// plyControl stays set after the first success.
		OnEnterPlayer();

		if (world_build_script.instance && !world_build_script.instance.isLoadingFinished)
		{
			return;
		}

		// In multiplayer, every connected player must also report its map as loaded.
		if (isMultiMode == true && IsNetworkWorldLoaded() == false)
		{
			return;
		}

		state = GameState.PlayerLoading;
	}

	void StatePlayerLoading()
	{
		if (IsAllReady())
		{
			if (world_event_script.instance && world_event_script.instance.currentQuest)
			{
				// The subscription is made once, at the moment loading finishes. OnDestroy removes
				// it.
				world_event_script.instance.currentQuest.actionQuestClear += OnQuestClear;
			}

			if (isMultiMode)
			{
				// In multiplayer the local player is marked ready, and the start waits until the
				// network confirms that all players are ready.
				SetNetworkReady();

				state = GameState.NetworkPlayerWaiting;
			}
			else
			{
				OnStartPlayers();

				state = GameState.Playing;
			}
		}
	}

	void StateNetworkPlayerWaiting()
	{
		if (IsNetworkAllReady())
		{
			OnStartPlayers();

			state = GameState.Playing;
		}
	}

	void StateQuestClear()
	{
		if (isMultiMode)
		{
			if (!IsNetworkAllQuestClear())
				return;

			// Leaving QuestClear right away stops this check from running again on later frames.
			// Finish is set only when the disconnect callback runs.
			state = GameState.NetworkDisconnected;

			if (netManager)
			{
				netManager.Disconnect(true, () =>
				{
					state = GameState.Finish;
				});
			}
		}
		else
		{
			state = GameState.Finish;
		}
	}

	public void AddCharacter(GameObject character)
	{
		// Duplicates are ignored, so the enter callback fires once per character.
		if (characters.Contains(character))
		{
			return;
		}
		if (actionFuncEnterCharacter != null)
		{
			actionFuncEnterCharacter(character);
		}
		characters.Add(character);
	}

	public void RemoveCharacter(GameObject character)
	{
		if (characters.Contains(character) == false)
		{
			return;
		}
		// The exit callback fires before removal, so listeners still see the character in the
		// list.
		if (actionFuncExitCharacter != null)
		{
			actionFuncExitCharacter(character);
		}
		characters.Remove(character);
	}

	void OnEnterPlayer()
	{
		if (plyControl == null)
		{
			plyControl = character_controller_script.instance;
			if (plyControl)
			{
				plyControl.OnEnterGameScene();

				damage_system_script damagesys = plyControl.GetComponent<damage_system_script>();
				// These handlers receive the player's shield and HP changes until OnExitPlayer
				// removes them.
				damagesys.actionChangeShield += shieldWarningAudio;
				damagesys.actionChangeHp += hpWarningAudio;
			}
		}
	}

	void OnExitPlayer()
	{
		if (plyControl)
		{
			plyControl.OnExitGameScene();

			damage_system_script damagesys = plyControl.GetComponent<damage_system_script>();
			damagesys.actionChangeShield -= shieldWarningAudio;
			damagesys.actionChangeHp -= hpWarningAudio;

			plyControl = null;
		}

	}

	void OnStartPlayers()
	{
		foreach (GameObject character in characters)
		{
			if (character)
			{
				character_controller_script controller = character.GetComponent<character_controller_script>();
				controller.OnStartGameScene();
			}
		}
	}

	/// <summary>
	/// Multiplayer needs at least as many registered characters as connected players; single play
	/// needs at least one. Every live character must then report ready. Destroyed entries are
	/// skipped.
	/// </summary>
	bool IsAllReady()
	{
		if(isMultiMode)
		{
			if(netManager.playerCount > characters.Count)
				return false;
		}
		else
		{
			if(characters.Count < 1)
				return false;
		}

		foreach(GameObject character in characters)
		{
			if(character)
			{
				character_controller_script controller = character.GetComponent<character_controller_script>();
				if (controller.isReady == false)
					return false;
			}
		}

		return true;
	}

	bool IsNetworkAllReady()
	{
		if(isMultiMode && netManager.IsAllPlayersReady() == false)
			return false;

		return true;
	}

	void SetNetworkReady()
	{
		foreach(Project.Networking.PhotonPlayer player in netManager.connectedPlayers)
		{
			// Only the player owned by this client is marked ready. The loop stops at the first
			// match.
			if(player.photonView.isMine)
			{
				player.RpcSetReady(true);
				break;
			}
		}
	}

	bool IsNetworkWorldLoaded()
	{
		foreach(Project.Networking.PhotonPlayer player in netManager.connectedPlayers)
		{
			if(player.isMapLoaded == false)
				return false;
		}

		return true;
	}

	void OnQuestClear(quest_manager_script quest)
	{
		state = GameState.QuestClear;
	}

	/// <summary>
	/// True once every connected player has flagged the quest as cleared.
	/// </summary>
	bool IsNetworkAllQuestClear()
	{
		foreach(Project.Networking.PhotonPlayer player in netManager.connectedPlayers)
		{
			if(player.questClear == false)
				return false;
		}

		return true;
	}
	public enum GameState
	{
		Inactive,
		WorldLoading,
		PlayerLoading,
		NetworkPlayerWaiting,
		Playing,
		QuestClear,
		NetworkDisconnected,
		Finish
	}

	void SoundtrackState()
	{
		switch (gameState)
		{
			case GameActionState.Start:
				{
					SoundtrackUpdate(startTracks);
					break;
				}
			case GameActionState.Standart:
				{
					SoundtrackUpdate(standartTracks);
					break;
				}
			case GameActionState.Warning:
				{
					SoundtrackUpdate(warningTracks);
					break;
				}
			case GameActionState.EnemySite:
				{
					SoundtrackUpdate(enemyTracks);
					break;
				}
			case GameActionState.Result:
				{
					SoundtrackUpdate(resultTracks);
					break;
				}
			default:
				break;
		}
	}

	void SoundtrackUpdate(AudioClip[] clipGroup)
	{
		// An empty group changes nothing, and the same source stays current.
		if (clipGroup.Length > 0)
		{
			// Example: with currentMixer 0, trackBSource gets a random clip and the TrackChange
			// call uses index 1. The next change goes back to trackASource with index 0.
			if (currentMixer == 1)
			{
				currentMixer = 0;
				trackASource.clip = clipGroup[Random.Range(0, clipGroup.Length)];
				mixer_manager_script.instance.TrackChange(trackASource, 0, false);
			}
			else if (currentMixer == 0)
			{
				currentMixer = 1;
				trackBSource.clip = clipGroup[Random.Range(0, clipGroup.Length)];
				mixer_manager_script.instance.TrackChange(trackBSource, 1, false);
			}
		}
	}

	void opVoiceState()
	{
		// Only Start and Result play a voice, chosen at random from their arrays. The other action
		// states leave the operator silent.
		switch (gameState)
		{
			case GameActionState.Start:
				{
					opeSource.clip = opVoicesStart[Random.Range(0, opVoicesStart.Length)].voiceTracks;
					opeSource.Play();
					break;
				}
			case GameActionState.Standart:
				{
					break;
				}
			case GameActionState.Warning:
				{
					break;
				}
			case GameActionState.GameOver:
				{
					break;
				}
			case GameActionState.EnemySite:
				{
					break;
				}
			case GameActionState.Result:
				{
					opeSource.clip = opVoicesWinEnd[Random.Range(0, opVoicesWinEnd.Length)].voiceTracks;
					opeSource.Play();
					break;
				}
			default:
				break;
		}
	}

	public void shieldWarningAudio(damage_system_script ds , float newShield)
	{
		float percentage = (newShield / plyControl.damageSystem.maxShield) * 100;

		int range = -1;

		// Maps the shield to a level: above 50% → 0, up to 50 → 1, up to 30 → 2, up to 10 → 3, 0
		// or below → 4. Level n plays opVoicesParam[n-1], so levels 1–4 use indices 0–3.
		if (percentage <= 0f) range = 4;
		else if (percentage <= 10f) range = 3;
		else if (percentage <= 30f) range = 2;
		else if (percentage <= 50f) range = 1;
		else range = 0;

		if(range >= 0)
		{ 
			// Plays only when the level rises. Example: 25% gives level 2 and plays index 1. A
			// later 20% is still level 2, so it stays silent.
			if(currentShOpe < range)
			{
				currentShOpe = range;
				opeSource.clip = opVoicesParam[range-1].voiceTracks;
				opeSource.Play();
			}

			// The level is lowered again only after the shield recovers to 30% or more. Dropping
			// back below 30% can then voice level 2 again.
			if(percentage >= 30f)
			{
				currentShOpe = range;
			}
		}
	}

	public void hpWarningAudio(damage_system_script ds, float newHp)
	{
		float percentage = (newHp / plyControl.damageSystem.maxHp) * 100;

		int range = -1;
		// An HP of zero or below leaves the stored level untouched and plays nothing.
		if (percentage <= 0f) range = -1;
		else if (percentage <= 10f) range = 3;
		else if (percentage <= 30f) range = 2;
		else if (percentage <= 50f) range = 1;
		else range = 0;

		if (range >= 0)
		{
			if (currentHpOpe < range)
			{
				// HP voices come after the four shield voices. Level 1 uses index 4, level 2 uses
				// index 5 and level 3 uses index 6.
				opeSource.clip = opVoicesParam[(range-1)+4].voiceTracks;
				opeSource.Play();
			}
			// Unlike the shield, the HP level follows every change. Recovering and then falling
			// again voices the warning again.
			currentHpOpe = range;
		}
	}

	public void NotifyButtleStarted(GameObject sender)
	{
		if(actionButtleStarted != null)
		{
			actionButtleStarted(sender);
		}
	}
}
