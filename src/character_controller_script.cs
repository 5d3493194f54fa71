/*
 * Drives a player mech on a Rigidbody: it reads input into acceleration values, turns them into a
 * local velocity, and pushes that through a drag and ground-contact model as forces. Update
 * handles input, rotation and animation. FixedUpdate applies the forces, and the weapon coroutines
 * aim and trigger each equipped arm at the current target. Readiness comes first: Update waits for
 * the mech controller, copies the mech holder's stats into movement and damage settings, then sets
 * isReady, and only after that is input or movement processed. Remote network copies skip physics
 * and only derive animation from how far they moved between frames.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class character_controller_script : MonoBehaviour
{
	/// <summary>
	/// Set in Start to the offline player or to the network-local player; cleared in OnDestroy only
	/// if it still points at this object.
	/// </summary>
	public static character_controller_script instance;

	public event System.Action<damage_system_script> actionChangeTarget;
	public event System.Action<WeaponEquipPoint, bool> actionWeaponFire;
	public event System.Action<character_controller_script, int> actionChangeScore;
	public event System.Action actionDeath;
	/// <summary>
	/// Plain delegate fields rather than events, so any holder may overwrite or invoke them; both
	/// are null-checked before use.
	/// </summary>
	public System.Action actionRecovery;
	public System.Action<BoostNum> actionBoostOn;

	public enum BoostNum {
		sideL,
		sideR,
		thruster
	}

	public bool isPlay = false;
	public bool isReady = false;
	public int score = 0;
	/// <summary>
	/// Receives enemy names in OnAddScore; it starts null, so a list must be assigned before the
	/// first score arrives.
	/// </summary>
	public List<string> enmIds = null;
	public int recoveryCount = 0;
	public string playerName;

	[System.Serializable]
	public class MoveSettings {
		public float forwardVel = 12f;
		public float rotateVel = 100f;
		public float jumpVel = 25f;
		public bool jumpEnable = true;
		public float sideBooster = 100;
		public float thrusterBooster = 100;
		public bool wallJumpEnable = true;
		public float wallJumpVal = 1500f;
		public LayerMask ground;
		public float boostCost = 10f;
		public float frictionDelta = 0.1f;
		public float frictionBlend = 1f;
		public GameObject deathExplode = null;
	}

	[System.Serializable]
	public class PhysicSettings {
		public float groundCheckDistance = 1.5f;
		public float gravity = 20f;
		public float jumpNormalY = 0.5f;
	}

	public float weaponRange = 100f;
	public Transform mainCam;
	public LayerMask targetLayer;
	/// <summary>
	/// Keyed through a custom comparer; each equip point holds at most one entry, because AddWeapon
	/// removes an existing entry before adding a new one.
	/// </summary>
	Dictionary<WeaponEquipPoint, EquipWeapon> equipWeapons =
		new Dictionary<WeaponEquipPoint, EquipWeapon>(new WeaponEquipPointComparer());

	private CharacterMechController _mechController;
	private CharacterSplashController _splashController;
	/// <summary>
	/// Holds the frictionDelta value from Awake; boosts reset moveSetting.frictionDelta back to it,
	/// and FixedUpdate then eases it toward 1 again.
	/// </summary>
	private float frictionV;
	[SerializeField]
	private damage_system_script _currentTarget;

	public Quaternion targetRotation;
	public MoveSettings moveSetting = new MoveSettings();
	public PhysicSettings physSetting = new PhysicSettings();
	public Vector3 velocity = Vector3.zero;
	public Vector3 camVel = Vector3.zero;

	private Rigidbody rBody;
	/// <summary>
	/// Counts ground-layer colliders in contact: OnCollisionEnter adds one and OnCollisionExit
	/// removes one, so any value above zero means grounded.
	/// </summary>
	public int isGrounded;
	public bool isFail;
	public bool isInWater;

	private string ply_State;

	public float accelForward;
	public float accelSideWay;
	public float accelTurn;

	bool sideBoostL_enable;
	bool sideBoostR_enable;
	bool thrusterBoostF_enable;
	bool thrusterBoostB_enable;
	bool boostEnable;

	float defaultDrag;
	/// <summary>
	/// Reset to zero at the start of each Update, then summed by every aiming UpdateWeapon
	/// coroutine; FixedUpdate adds it to the Rigidbody drag.
	/// </summary>
	float weaponFrictionValue;

	AudioSource audioS;

	/// <summary>
	/// Static, so one call to DisableControl or EnableControl affects every instance at once.
	/// </summary>
	public static bool _nullControl = false;
	/// <summary>
	/// Filled by the collision callbacks only when isPreMoveChecking is false and there is
	/// horizontal velocity; FixedUpdate reads it and clears it once per physics step.
	/// </summary>
	List<ContactPoint> groundContacts = new List<ContactPoint>(4);

	/// <summary>
	/// Chooses the wall and floor model in FixedUpdate: a predictive capsule cast when true, or
	/// contacts gathered from collision callbacks when false.
	/// </summary>
	public bool isPreMoveChecking = true;

	public GameObject refProbe;

	public static bool _menuState = false;

	public bool isDead;

	[System.NonSerialized]
	public damage_system_script damageSystem;
	[System.NonSerialized]
	public target_detection_script targetDetection;

	public damage_system_script currentTarget
	{
		get { 
			return _currentTarget; 
		}
		// Fires actionChangeTarget only on an actual change, so setting the same target twice
		// raises no event.
		set { 
			if (_currentTarget != value)
			{
				_currentTarget = value;
				if (actionChangeTarget != null)
				{
					actionChangeTarget(value);
				}
			}
		}
	}

	private CapsuleCollider _collider;

	[SerializeField][ReadOnly]
	private bool _isWeaponTargetVisibility;

	[System.NonSerialized]
	public bool isNetworkRemote = false;
	[System.NonSerialized]
	public bool isNetworkLocal = false;
	[System.NonSerialized]
	public int playerId = 0;

	public enum MultiMode
	{
		vsEnemy,
		vsPlayer,
	}
	[System.NonSerialized]
	public MultiMode multiMode;

	/// <summary>
	/// Both points sit half the capsule height from the transform; _collider is assigned only in
	/// Start, so they are not usable before then.
	/// </summary>
	public Vector3 underPosition
	{
		get { return transform.position - Vector3.up * (_collider.height * 0.5f); }
	}
	public Vector3 upperPosition
	{
		get { return transform.position + Vector3.up * (_collider.height * 0.5f); }
	}

	public U_MechCollection_Info mechInfo = null;
	public bool ignoreWepL = false;
	public bool ignoreWepR = false;

	[System.NonSerialized]
	public SkillManager skillMakager;
	[System.NonSerialized]
	public PauseController pauseController;

	public Animator animator
	{
		get { return _mechController.animator; }
	}

	public CharacterMechController mechController
	{
		get { return _mechController; }
	}

	void Debug_Log()
	{
		string _debugText = "Player LOG : \n";
		_debugText += "\tCHARACTER Status : " + ply_State + "\n";
		_debugText += "\tCHARACTER POSITION : " + transform.position.ToString() + "\n";
		_debugText += "\tVELOCITY : ||  " + "X:" + velocity.x.ToString("#.00") + " || "+ "y:" + velocity.y.ToString("#.00") + " || " + "z:" + velocity.z.ToString("#.00") + "\n";
		debug_printer_script.debug_log.Add(_debugText);
	}

	private void OnCollisionEnter(Collision collision)
	{
		if (isNetworkRemote)
		{
			return;
		}

		// The ground layer test shifts 1 by the collider's layer and ANDs it with the mask; layer
		// 8 gives 256, which matches only if bit 8 is set in the ground mask.
		if ((moveSetting.ground.value & (0x00000001 << collision.gameObject.layer)) != 0)
		{
			isGrounded++;
			if (!isPreMoveChecking)
			{
				// Contacts are stored only while there is horizontal motion, because FixedUpdate
				// uses them only to slide or climb against that motion.
				if (velocity.z != 0 || velocity.x != 0)
				{
					foreach (ContactPoint point in collision.contacts)
					{
						groundContacts.Add(point);
					}
				}
			}
		}
	}

	private void OnCollisionStay(Collision collision)
	{
		if (isNetworkRemote)
		{
			return;
		}

		if ((moveSetting.ground.value & (0x00000001 << collision.gameObject.layer)) != 0 && !isPreMoveChecking)
		{
			if (velocity.z != 0 || velocity.x != 0)
			{
				foreach (ContactPoint point in collision.contacts)
				{
					groundContacts.Add(point);
				}
			}
		}
	}

	void OnCollisionExit(Collision collision)
	{
		if (isNetworkRemote)
		{
			return;
		}

		if ((moveSetting.ground.value & (0x00000001 << collision.gameObject.layer)) != 0)
		{
			isGrounded--;
		}
	}

	/// <summary>
	/// With check set, the object is snapped onto the ground found by a ray from 1000 units above
	/// along 2000 units. Otherwise a downward ray from the current position confirms ground; if it
	/// misses, the high ray is tried to lift the body back above the ground. If both miss, isFail
	/// is set and vertical velocity is zeroed.
	/// </summary>
	private void groundCheck(bool check = false)
	{
		RaycastHit hit;
		if (check)
		{
			if (Physics.Raycast(transform.position + Vector3.up * 1000f, Vector3.down, out hit, 2000, moveSetting.ground))
			{
				transform.position = new Vector3(transform.position.x, hit.point.y + _collider.height * 0.5f, transform.position.z);
			}
		}
		else
		{
			if (Physics.Raycast(transform.position, Vector3.down, out hit, Mathf.Infinity, moveSetting.ground))
			{
				isFail = false;
			}
			else
			{
				if (Physics.Raycast(transform.position + Vector3.up * 1000f, Vector3.down, out hit, 2000f, moveSetting.ground))
				{
					transform.position = new Vector3(transform.position.x, hit.point.y + _collider.height * 0.5f, transform.position.z);
				}
				else
				{
					isFail = true;
					velocity.y = 0;
					camVel.y = 0;
				}
			}
		}
	}

	/// <summary>
	/// Waits until the world and its current block exist, then 0.2 seconds more, snaps once, and
	/// after that re-checks every second until SetSpawnPoint or OnExitGameScene stops it.
	/// </summary>
	IEnumerator UpdateGroundCheck()
	{
		while (world_build_script.instance == null || world_build_script.instance.currentBlock == null)
		{
			yield return null;
		}

		yield return new WaitForSeconds(0.2f);

		groundCheck(true);

		while (true)
		{
			yield return new WaitForSeconds(1.0f);
			groundCheck(false);
		}
	}

	public void SetReady(bool isReady)
	{
		this.isReady = isReady;
	}

	/// <summary>
	/// Passing false for both arguments restores input, which is exactly what EnableControl does.
	/// </summary>
	public static void DisableControl(bool nullControl = true, bool menuState =true)
	{
		_nullControl = nullControl;
		_menuState = menuState;
		input_control_script.enableInput = !nullControl;
		input_control_script.enableGiro = !nullControl;
	}

	public static void EnableControl()
	{
		DisableControl(false, false);
	}

	void Awake()
	{
		// damageSystem, CharacterMechController and SkillManager are fetched without null checks,
		// so this GameObject must carry all three.
		damageSystem = GetComponent<damage_system_script>();
		// Safe mode stays on until OnWakeup turns it off for non-remote players.
		damageSystem.isSafeMode = true;

		damageSystem.actionChangeHp += OnChangeHp;
		damageSystem.actionDamage += OnDamage;

		_mechController = GetComponent<CharacterMechController>();
		_mechController.chrAssembler.actionLWeaponLoaded = OnLWeaponLoaded;
		_mechController.chrAssembler.actionRWeaponLoaded = OnRWeaponLoaded;
		_splashController = GetComponent<CharacterSplashController>();

		skillMakager = GetComponent<SkillManager>();
		skillMakager.actionSkillStart += OnSkillStart;
		skillMakager.actionSkillFinish += OnSkillFinish;

		targetDetection = GetComponentInChildren<target_detection_script>();
		// Keeps the starting friction factor so boosts can restore it later.
		frictionV = moveSetting.frictionDelta;
		ignoreWepL = false;
		ignoreWepR = false;

		pauseController = gameObject.AddComponent<PauseController>();
	}

	void OnDestroy()
	{
		if (!isNetworkRemote && world_build_script.instance != null)
		{
			world_build_script.instance.actionLoadSpawnPoint -= OnLoadSpawnPoint;
		}
		if (!isNetworkRemote)
		{
			if (_mechController.chrAssembler.mechHolder != null)
			{
				_mechController.chrAssembler.mechHolder.actionUpdateParameter -= OnUpdateParameter;
			}
		}
		if (inGame_manager_script.s_Instance)
		{
			inGame_manager_script.s_Instance.RemoveCharacter(gameObject);
		}
		if (instance == this)
		{
			instance = null;
		}
	}

	void Start()
	{
		// Offline, the first instance wins and later copies destroy themselves. A network-local
		// player always takes the static slot, and a remote copy never does.
		if (!isNetworkRemote && !isNetworkLocal)
		{
			if (instance != null)
			{
				Destroy(gameObject);
				return;
			}
			instance = this;
		}
		else if (isNetworkLocal)
		{
			instance = this;
		}

		if (inGame_manager_script.s_Instance)
		{
			inGame_manager_script.s_Instance.AddCharacter(gameObject);
		}
		mainCam.localPosition = Vector3.zero;
		mainCam.localRotation = Quaternion.identity;

		targetRotation = transform.rotation;

		if (GetComponent<Rigidbody>())
		{
			rBody = GetComponent<Rigidbody>();
		}
		else
		{
			Debug.LogError("Needs a Rigid Body");
		}

		audioS = GetComponent<AudioSource>();
		// The engine sound starts at idle pitch 0.5; Run and Strafe move it toward 1 or 0.75 while
		// moving.
		audioS.pitch = 0.5f;
		audioS.outputAudioMixerGroup = mixer_manager_script.instance.efxMixer;
		_collider = GetComponent<CapsuleCollider>();
		isGrounded = 0;
		isFail = false;

		// Captured once, so FixedUpdate can set drag to this base plus the weapon friction each
		// physics step.
		defaultDrag = rBody.drag;

		if (isNetworkRemote || isNetworkLocal)
		{
			SetMultiPlaySetting();
		}

		if (mechInfo != null)
		{
			_mechController.mechInfo = mechInfo;
		}

		pauseController.ignoreCompoments.Add(
			GetComponentInChildren<UnityEngine.PostProcessing.PostProcessingBehaviour>());

		StartCoroutine(UpdateWeaponTargetVisibility());
	}

	public void OnEnterGameScene()
	{
		if (transform.parent == null)
		{
			// DontDestroyOnLoad is used only for a root object.
			DontDestroyOnLoad(this);
		}
		inGame_manager_script.s_Instance.AddCharacter(this.gameObject);
		if (!isNetworkRemote)
		{
			if (world_build_script.instance != null)
			{
				world_build_script.instance.ply = this.gameObject;
				// Unsubscribed in OnDestroy under the same non-remote condition.
				world_build_script.instance.actionLoadSpawnPoint += OnLoadSpawnPoint;
			}

			world_event_script._eventPlayer = this.gameObject;
		}
	}


	public void OnStartGameScene()
	{
		isPlay = true;

		if (!isNetworkRemote)
		{
			skillMakager.ActiveAllSkill();
		}
	}

	public void OnWakeup()
	{
		if (!isNetworkRemote)
		{
			targetDetection.StartDetection();
			damageSystem.isSafeMode = false;
		}
	}

	public void OnExitGameScene()
	{
		isPlay = false;
		// Clearing startPoint stops Recovery from moving the player back to the previous level's
		// spawn.
		startPoint = null;
		transform.position = Vector3.zero;

		if (!isNetworkRemote)
		{
			targetDetection.StopDetection();;
			skillMakager.StopAllSkill();
		}

		// Outside networking and multi mode the character is destroyed here; the later coroutine
		// stop still runs in that call.
		if (inGame_manager_script.s_Instance.isNetworking == false &&
			inGame_manager_script.s_Instance.isMultiMode == false)
		{
			Destroy(this.gameObject);
		}

		if (updateGroundCoroutine != null)
		{
			StopCoroutine(updateGroundCoroutine);
			updateGroundCoroutine = null;
		}
	}

	private void SetMultiPlaySetting()
	{
		if (multiMode == MultiMode.vsPlayer)
		{
			// In player-versus-player mode the Player layer is added to both the line-of-sight
			// mask and the detection mask, so other players can be aimed at.
			targetLayer |= LayerMask.GetMask(new string[]{"Player"});
			if (targetDetection)
			{
				targetDetection.detectLayer |= LayerMask.GetMask(new string[]{"Player"});
			}
		}
		_mechController.isAnimationDesabled = isNetworkRemote;
		_splashController.isShieldDamage = !isNetworkRemote;
	}

	private void ApplyParameters()
	{
		CalcWeaponsDamage();

		// The max shield, max HP, speed, booster and rotation values are all replaced from the
		// mech holder; the same booster value feeds both side and thruster boosts.
		var mh = _mechController.chrAssembler.mechHolder;
		damageSystem.maxShield = mh.finalShield();
		damageSystem.maxHp = mh.finalHp();
		damageSystem.shieldRecovery = mh.finalShieldRecovery();
		moveSetting.forwardVel = mh.finalSpeed();
		moveSetting.sideBooster = mh.finalBooster();
		moveSetting.thrusterBooster = mh.finalBooster();
		moveSetting.rotateVel = mh.finalRotateSpeed();
	}

	private void OnUpdateParameter()
	{
		ApplyParameters();
	}

	private void Update()
	{
		weaponFrictionValue = 0f;
		if (isNetworkRemote)
		{
			// A remote copy becomes ready once its mech has loaded and both hp and shield are
			// positive; it then treats those current values as its maxima.
			if (!isReady && 
				_mechController.isReady &&
				damageSystem.hp > 0 &&
				damageSystem.shield > 0)
			{
				CalcWeaponsDamage();
				damageSystem.maxHp = damageSystem.hp;
				damageSystem.maxShield = damageSystem.shield;
				damageSystem.Init();

				SetReady(true);
			}

			AnimUpdate();
			return;
		}

		if (!isReady)
		{
			AnimUpdate();

			// Readiness waits for the mech and for control being enabled. The parameter
			// subscription made here is undone in OnDestroy.
			if (_mechController.isReady && !_nullControl)
			{
				ApplyParameters();
				var mh = _mechController.chrAssembler.mechHolder;

				if (mh != null)
				{
					mh.actionUpdateParameter += OnUpdateParameter;
				}

				damageSystem.Init();
				SetReady(true);
			}
		}
		else
		{
			if (world_build_script.instance)
			{
				isInWater = world_build_script.instance.IsInWater(transform.position);
			}

			if (isPlay && !_nullControl && !isDead)
			{
				_mechController.mainBoost = true;
				EngineUpdate(true);
				Turn();
			}
			else
			{
				_mechController.mainBoost = false;
				EngineUpdate(false);
			}

			AnimUpdate();

			if (debug_printer_script.debugLogicActive)
			{
				Debug_Log();
			}
		}
	}

	void FixedUpdate()
	{
		if (isNetworkRemote)
		{
			return;
		}
		// Physics runs only while control is enabled and a game manager exists; with control
		// disabled, no forces, rotation or drag are applied.
		bool isActive = !_nullControl && inGame_manager_script.s_Instance != null;
		if (isActive)
		{
			// Vertical motion comes only from forces added here and from Jump, never from the
			// velocity field.
			velocity.y = 0;

			if (isPlay && !isDead)
			{
				Run();
				Strafe();
				StrafeBoost();
				Jump();
			}

			// frictionDelta climbs toward 1 at frictionBlend per second; a boost drops it to
			// frictionV, for example 0.1, so braking starts weak and then returns.
			moveSetting.frictionDelta = Mathf.Lerp(moveSetting.frictionDelta, 1f, time_manager_script.deltaTime * moveSetting.frictionBlend);
			// With deltaTime 0.02, deltaf is 0.2 at frictionDelta 0.1 and 2 at frictionDelta 1.
			float deltaf = time_manager_script.deltaTime * 100.0f * moveSetting.frictionDelta;
			Vector3 worldVel = transform.TransformDirection(velocity);
			Vector3 forceDrag = Vector3_Helper.Force(worldVel, 1, rBody.mass, defaultDrag) * deltaf;

			float extraDrag = weaponFrictionValue;
			float r = _collider.radius;
			// h is the straight part of the capsule between its two sphere centers; height 2 and
			// radius 0.5 give h = 1.
			float h = Mathf.Max(0f, _collider.height - (r * 2));
			//Collider zone checker
			if (isPreMoveChecking)
			{
				// The probe covers one step of world velocity scaled by groundCheckDistance, plus
				// one step of gravity, so floors below and walls ahead are both found.
				Vector3 checkVelocity = worldVel * time_manager_script.deltaTime * physSetting.groundCheckDistance;
				checkVelocity += Vector3.down * time_manager_script.deltaTime * physSetting.gravity;

				bool climbable = false;
				bool onFloor = false;

				// underP and upperP are the centers of the bottom and top spheres of the capsule,
				// as CapsuleCastAll expects.
				Vector3 underP = rBody.position + _collider.center + Vector3.up * (-h * 0.5f);
				Vector3 upperP = underP + Vector3.up * h;

				var hittings = Physics.CapsuleCastAll(underP, upperP, r, checkVelocity.normalized, checkVelocity.magnitude, moveSetting.ground);
				if (hittings.Length > 0 && worldVel.sqrMagnitude > 0.0f) {
					Vector3 modifiedVel = forceDrag;
					Vector3 normalizedWorldVel = worldVel.normalized;

					// The two rays start at the top of the capsule, one radius to each side, and
					// run along the motion. If a steep surface blocks neither ray within four
					// radii, its top is below the capsule top and counts as climbable.
					Vector3 sideV = Vector3.Cross(normalizedWorldVel, Vector3.up) * r;
					Vector3 upV = Vector3.up * (h / 2f + r);
					Ray forwards = new Ray(transform.position + sideV + upV, normalizedWorldVel);
					Ray backwards = new Ray(transform.position - sideV + upV, normalizedWorldVel);

					for (int i = 0; i < hittings.Length; i++)
					{
						// Only surfaces facing against the probe direction count; surfaces the
						// body is moving away from are ignored.
						if (Vector3.Dot(hittings[i].normal, checkVelocity) < 0)
						{
							Vector3 normal = hittings[i].normal;
							// A normal whose y is below jumpNormalY is treated as a wall; any
							// other counter-facing surface counts as floor.
							if (moveSetting.wallJumpEnable && normal.y < physSetting.jumpNormalY)
							{
								RaycastHit rcHit;
								if (!hittings[i].collider.Raycast(forwards, out rcHit, r * 4f) && !hittings[i].collider.Raycast(backwards, out rcHit, r * 4f))
								{
									climbable = true;
									break;
								}
							}
							else
							{
								onFloor = true;
							}

							// Each counter-facing surface removes its normal part of the force, so
							// the body slides along walls and floors instead of pushing into them.
							modifiedVel = Vector3.ProjectOnPlane(modifiedVel, hittings[i].normal);
						}
					}

					// When the first climbable wall is found, the loop stops, the unprojected
					// force is kept and an upward wallJumpVal force is added.
					if (climbable)
					{
						forceDrag += Vector3_Helper.Force(Vector3.up, moveSetting.wallJumpVal, rBody.mass, defaultDrag);
					}
					else
					{
						forceDrag = modifiedVel;
					}
				}

				// Without floor contact, gravity is added and weapon friction is dropped, so
				// aiming does not slow a falling body.
				if (!onFloor)
				{
					forceDrag += Vector3_Helper.Force(Vector3.down, physSetting.gravity, rBody.mass, defaultDrag) * deltaf;
					extraDrag = 0;
				}
			}
			else {
				bool climbable = false;
				bool onFloor = false;
				// Here isGrounded and the contact list from the collision callbacks replace the
				// capsule cast; the rules for walls, climbing and sliding match the branch above.
				if (isGrounded > 0 && worldVel.sqrMagnitude > 0.0f) {
					Vector3 modifiedVel = forceDrag;
					Vector3 normalizedWorldVel = worldVel.normalized;

					Vector3 sideV = Vector3.Cross(normalizedWorldVel, Vector3.up) * r;
					Vector3 upV = Vector3.up * (h / 2f + r);
					Ray forwards = new Ray(transform.position + sideV + upV, normalizedWorldVel);
					Ray backwards = new Ray(transform.position - sideV + upV, normalizedWorldVel);

					foreach (ContactPoint contact in groundContacts)
					{
						if (Vector3.Dot(contact.normal, worldVel) < 0)
						{
							if (moveSetting.wallJumpEnable && contact.normal.y < physSetting.jumpNormalY)
							{
								RaycastHit rcHit;
								if (contact.otherCollider && !contact.otherCollider.Raycast(forwards, out rcHit, r * 4f) && !contact.otherCollider.Raycast(backwards, out rcHit, r * 4f))
								{
									climbable = true;
									break;
								}
							}
							else
							{
								onFloor = true;
							}

							modifiedVel = Vector3.ProjectOnPlane(modifiedVel, contact.normal);
						}
					}

					if (climbable)
					{
						forceDrag += Vector3_Helper.Force(Vector3.up, moveSetting.wallJumpVal, rBody.mass, defaultDrag);
					}
					else
					{
						forceDrag = modifiedVel;
					}
				}

				if (!onFloor)
				{
					forceDrag += Vector3_Helper.Force(Vector3.down, physSetting.gravity, rBody.mass, defaultDrag) * deltaf;
					extraDrag = 0;
				}

				// Cleared every step so contacts from the last physics step never carry into the
				// next.
				groundContacts.Clear();
			}

			rBody.AddForce(forceDrag);
			rBody.MoveRotation(targetRotation);
			rBody.drag = defaultDrag + extraDrag;
		}
	}

	void EngineUpdate(bool enable)
	{
		if (enable)
		{
			// Inputs within the inputDelay dead zone read as zero.
			if (Mathf.Abs(input_control_script.InputRaw.forwardInput) > input_control_script.InputRaw.inputDelay)
			{
				accelForward = input_control_script.InputRaw.forwardInput;
			}
			else
			{
				accelForward = 0;
			}

			if (Mathf.Abs(input_control_script.InputRaw.turnInput) > input_control_script.InputRaw.inputDelay)
			{
				accelSideWay = input_control_script.InputRaw.turnInput;
			}
			else
			{
				accelSideWay = 0;
			}

			// Boosts fire on a press, not while held: boostEnable is set again only in a frame
			// with none of the four boost buttons down.
			if (input_control_script.InputRaw.shoulderLB || input_control_script.InputRaw.shoulderRB
				 || input_control_script.InputRaw.thrust_forward
				 || input_control_script.InputRaw.thrust_backward)
			{
				// A boost needs enough shield for boostCost. If several buttons are down, the
				// later checks overwrite the axis values, so right wins over left and backward
				// over forward.
				if (boostEnable && damageSystem.IsShieldAvailable(moveSetting.boostCost))
				{
					if (input_control_script.InputRaw.shoulderLB)
					{
						accelSideWay = -2;
						sideBoostL_enable = true;
					}
					if (input_control_script.InputRaw.shoulderRB)
					{
						accelSideWay = 2;
						sideBoostR_enable = true;
					}

					if (input_control_script.InputRaw.thrust_forward)
					{
						accelForward = 2;
						thrusterBoostF_enable = true;
					}
					if (input_control_script.InputRaw.thrust_backward)
					{
						accelForward = -2;
						thrusterBoostB_enable = true;
					}
				}
				boostEnable = false;
			}
			else
			{
				boostEnable = true;
			}

			if (Mathf.Abs(input_control_script.InputRaw.turnDPad) > input_control_script.InputRaw.inputDelay)
			{
				accelTurn = input_control_script.InputRaw.turnDPad;
			}
			else
			{
				accelTurn = 0; ;
			}

			// Turning alone also moves the mech forward at half the turn strength; turn 0.8 gives
			// forward 0.4.
			if (accelTurn != 0 && accelForward == 0 && accelSideWay == 0)
			{
				accelForward = Mathf.Abs(accelTurn / 2);
			}
		}
		else
		{
			accelForward = 0f; ;
			accelSideWay = 0f; ;
			accelTurn = 0f; ;
		}
	}

	private Transform startPoint;
	void OnLoadSpawnPoint(Transform point)
	{
		if (isNetworkRemote)
		{
			return;
		}

		if (isNetworkLocal)
		{
			// A network-local player uses the child named after its slot, so playerId 0 looks up
			// spawnP1.
			point = Transform_Helper.FindChild(point, string.Format("spawnP{0}", playerId + 1));
		}

		startPoint = point;

		SetSpawnPoint(point);
	}

	private Coroutine updateGroundCoroutine = null;
	void SetSpawnPoint(Transform point)
	{
		// Stopping the earlier ground-check coroutine keeps only one running per spawn.
		if (updateGroundCoroutine != null)
		{
			StopCoroutine(updateGroundCoroutine);
			updateGroundCoroutine = null;
		}

		// The spawn transform is applied for network-local players, or when inGameLoadPosition
		// returns false.
		if (isNetworkLocal ||
			SingletonBehaviour<world_coord_info>.instance.inGameLoadPosition(transform) == false)
		{
			transform.position = point.position;
			transform.localRotation = point.rotation;
		}
		// targetRotation is set to the new rotation turned one degree, since FixedUpdate drives
		// the body toward targetRotation every step.
		targetRotation = Quaternion.AngleAxis(1, Vector3.up) * transform.rotation;

		if (!isNetworkRemote && updateGroundCoroutine == null)
		{
			updateGroundCoroutine = StartCoroutine(UpdateGroundCheck());
		}
	}

	public void Recovery()
	{
		// recoveryCount is raised on every call; actionRecovery is invoked last, after respawn.
		recoveryCount++;

		isDead = false;
		damageSystem.Recovery();
		// Safe mode is back on, as after Awake; OnWakeup is what clears it again.
		damageSystem.isSafeMode = true;

		skillMakager.ActiveAllSkill();
	
		_mechController.ResetStencil();

		if (!isNetworkRemote)
		{
			targetDetection.StartDetection();
		}

		if (startPoint != null)
		{
			SetSpawnPoint(startPoint);
		}

		if (actionRecovery != null)
		{
			actionRecovery();
		}

	}

	/// <summary>
	/// Clears only the dead flag and the stencil; health, skills and position are left as they are.
	/// </summary>
	public void OnRpcRecovery()
	{
		isDead = false;
		_mechController.ResetStencil();	
	}

	void Death()
	{
		if (moveSetting.deathExplode != null)
		{
			Instantiate(moveSetting.deathExplode, transform.position + Vector3.up * 0.5f, transform.rotation);
		}

		isDead = true;

		// Horizontal velocity is zeroed; FixedUpdate also stops calling Run and friends while
		// isDead is set.
		velocity.x = 0;
		velocity.z = 0;

		camVel.x = 0;
		camVel.z = 0;

		_mechController.damageST = true;
		_mechController.stencilLoop = true;

		if (!isNetworkRemote)
		{
			var eventController = world_event_script.instance;
			targetDetection.OnPlayerDeath();

			inGame_manager_script.s_Instance.gameState = inGame_manager_script.GameActionState.GameOver;

			if (eventController)
			{
				var quest = eventController.currentQuest;
				// With no current quest, the event reports id 0 and an empty title.
				var dic = new Dictionary<string, object>
				{
					{ "questId", quest ? quest.questID : 0 },
					{ "questTitle", quest ? quest.questTitle : string.Empty },
				};
				UnityEngine.Analytics.Analytics.CustomEvent(
					"questFailure", dic);
			}
		}

		if (actionDeath != null)
		{
			actionDeath();
		}
	}

	void Run()
	{
		// velocity.z is set in both branches, so releasing input stops forward drive at once.
		float fVel = moveSetting.forwardVel * accelForward;

		if (accelForward != 0)
		{
			audioS.pitch = Mathf.Lerp(audioS.pitch, 1f, 1f * time_manager_script.deltaTime);
			velocity.z = fVel;
			camVel.z = fVel;
			ply_State = "MOVE";
		}
		else
		{
			audioS.pitch = Mathf.Lerp(audioS.pitch, 0.5f, 1f * time_manager_script.deltaTime);
			velocity.z = fVel;
			camVel.z = fVel;
			ply_State = "IDLER";

		}
	}

	void Strafe()
	{
		if (accelSideWay != 0)
		{
			audioS.pitch = Mathf.Lerp(audioS.pitch, 0.75f, 1f * time_manager_script.deltaTime);
			ply_State = "MOVE + STRAFE";
		}

		// Side speed uses forwardVel, so strafing and running share one top speed; StrafeBoost,
		// called right after, may overwrite it.
		velocity.x = moveSetting.forwardVel * accelSideWay;
		camVel.x = moveSetting.forwardVel * accelSideWay;
	}

	/// <summary>
	/// Each boost flag is used once per physics step: it sets a boosted speed, resets friction,
	/// charges boostCost against the shield and raises actionBoostOn. A left boost sets the mech's
	/// sideRBoost flag and a right boost sets sideLBoost.
	/// </summary>
	void StrafeBoost()
	{
		if (sideBoostL_enable || sideBoostR_enable)
		{
			if (sideBoostL_enable)
			{
				sideBoostL_enable = false;
				velocity.x = -moveSetting.sideBooster;
				camVel.x = -moveSetting.sideBooster * 0.1f;
				moveSetting.frictionDelta = frictionV;
				_mechController.sideRBoost = true;
				damageSystem.AddShieldDamage(moveSetting.boostCost);

				if (actionBoostOn != null)
				{
					actionBoostOn(BoostNum.sideL);
				}
			}
			if (sideBoostR_enable)
			{
				sideBoostR_enable = false;
				velocity.x = moveSetting.sideBooster;
				camVel.x = moveSetting.sideBooster * 0.1f;
				moveSetting.frictionDelta = frictionV;
				_mechController.sideLBoost = true;
				damageSystem.AddShieldDamage(moveSetting.boostCost);
				if (actionBoostOn != null)
				{
					actionBoostOn(BoostNum.sideR);
				}
			}
		}

		if (thrusterBoostB_enable || thrusterBoostF_enable)
		{
			if (thrusterBoostF_enable)
			{
				thrusterBoostF_enable = false;
				velocity.z = moveSetting.thrusterBooster;
				camVel.z = moveSetting.thrusterBooster * 0.1f;
				moveSetting.frictionDelta = frictionV;
				_mechController.thrusterBoost = true;
				damageSystem.AddShieldDamage(moveSetting.boostCost);

				if (actionBoostOn != null)
				{
					actionBoostOn(BoostNum.thruster);
				}
			}
			if (thrusterBoostB_enable)
			{
				thrusterBoostB_enable = false;
				velocity.z = -moveSetting.thrusterBooster;
				camVel.z = -moveSetting.thrusterBooster * 0.1f;
				moveSetting.frictionDelta = frictionV;
				_mechController.thrusterBoost = true;
				damageSystem.AddShieldDamage(moveSetting.boostCost);

				if (actionBoostOn != null)
				{
					actionBoostOn(BoostNum.thruster);
				}
			}
		}
	}

	void Turn()
	{
		// rotateVel is degrees per second; 100 with full turn at deltaTime 0.02 turns 2 degrees.
		targetRotation *= Quaternion.AngleAxis(moveSetting.rotateVel * accelTurn * time_manager_script.deltaTime, Vector3.up);
	}

	void Jump()
	{
		if (input_control_script.InputRaw.jumpInput && moveSetting.jumpEnable && isGrounded > 0)
		{
			// Adding gravity to jumpVel offsets the gravity force from FixedUpdate. The force
			// repeats each physics step while jump is held and the body is grounded.
			Vector3 jumpVelocity = Vector3.up * (moveSetting.jumpVel + physSetting.gravity);
			rBody.AddRelativeForce(jumpVelocity * time_manager_script.time_Multiply, ForceMode.Acceleration);
		}
	}

	bool IsAttack()
	{
		if (!_nullControl && !isDead && currentTarget != null && isPlay)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// While a target can be attacked, line of sight is re-checked every 0.5 seconds when visible
	/// and every 0.1 seconds when blocked; otherwise the flag is cleared every frame.
	/// </summary>
	private IEnumerator UpdateWeaponTargetVisibility()
	{
		Vector3 headPont = Vector3.up * 1.0f;

		while (true)
		{
			_isWeaponTargetVisibility = false;

			if (IsAttack())
			{
				if (RayToTarget(transform.position + headPont, currentTarget.damagePoint - (transform.position + headPont), weaponRange))
				{
					_isWeaponTargetVisibility = true;
				}

				if (_isWeaponTargetVisibility)
				{
					yield return new WaitForSeconds(0.5f);
				}
				else
				{
					yield return new WaitForSeconds(0.1f);
				}
			}
			else
			{
				_isWeaponTargetVisibility = false;
				yield return null;
			}
		}
	}

	bool RayToTarget(Vector3 pos, Vector3 aimDir, float distance)
	{
		RaycastHit hit;

		// The mask is the default layers without this object's own layer, plus the target layers;
		// the result is true only if the first hit is on a target layer, so cover blocks it.
		LayerMask mask = Physics.DefaultRaycastLayers;
		mask &= ~(1 << gameObject.layer);
		mask |= targetLayer;

		if (Physics.Raycast(pos, aimDir, out hit, distance, mask))
		{
			Debug.DrawRay(pos, hit.point - pos, Color.cyan);
			if (((1 << hit.collider.gameObject.layer) & targetLayer) != 0)
			{
				return true;
			}
		}
		return false;
	}

	void OnLWeaponLoaded(Transform value)
	{
		AddWeapon(WeaponEquipPoint.leftArm, value.GetComponent<weapon_controller_script>(), _mechController.chestLJoint);
	}

	void OnRWeaponLoaded(Transform value)
	{
		AddWeapon(WeaponEquipPoint.rightArm, value.GetComponent<weapon_controller_script>(), _mechController.chestRJoint);
	}

	public weapon_controller_script GetWeapon(WeaponEquipPoint point)
	{
		if (equipWeapons.ContainsKey(point))
		{
			return equipWeapons[point].weapon;
		}
		return null;
	}

	private void CalcWeaponsDamage()
	{
		 // Damage rate comes from the mech holder for each weapon's equip point; with no weapons
		 // equipped the loop does nothing.
		 foreach(var equipPair in equipWeapons)
		 {
			 var weapon = equipPair.Value.weapon;
			 weapon.damageRate = _mechController.chrAssembler.mechHolder.finalDamage(weapon.equipPoint);
		 }
	}

	class EquipWeapon
	{
		public bool enable;
		public CharacterJointAnimation jointAnimation;
		public weapon_controller_script weapon;
		public Coroutine actionCorutine;
	}

	void AddWeapon(WeaponEquipPoint point, weapon_controller_script weapon, Transform attachJoint)
	{
		EquipWeapon equip = null;
		// Re-equipping a slot stops the old aiming coroutine and destroys its joint animation
		// before the new entry is created.
		if (equipWeapons.ContainsKey(point))
		{
			equip = equipWeapons[point];
			StopCoroutine(equip.actionCorutine);
			Destroy(equip.jointAnimation);
			equipWeapons.Remove(point);
		}

		equip = new EquipWeapon();
		equipWeapons.Add(point, equip);

		weapon.equipPoint = point;
		weapon.isLocal = !isNetworkRemote;
		weapon.owner = gameObject;
		equip.weapon = weapon;
		equip.jointAnimation = gameObject.AddComponent<CharacterJointAnimation>();
		equip.jointAnimation.joint = attachJoint;
		equip.jointAnimation.maxAngle = 45f;
		// The coroutine captures this entry, so replacing the slot later leaves it working on a
		// stale entry unless it has been stopped as above.
		equip.actionCorutine = StartCoroutine(UpdateWeapon(equipWeapons[point], point));
		equip.enable = true;

		// Weapon animation starts only outside menu mode.
		if (!_menuState)
		{
			_mechController.StartWeaponAnimation(weapon.equipPoint, weapon.weaponType);
		}

		if (!isNetworkRemote)
		{
			weapon.actionFuncFire += OnWeaponFire;
		}
	}

	IEnumerator UpdateWeapon(EquipWeapon equip, WeaponEquipPoint point)
	{
		while (true)
		{
			// An arm aims only while its entry is enabled and its ignore flag for the matching
			// side is not set.
			bool enable = equip.enable && 
				((point == WeaponEquipPoint.leftArm && !ignoreWepL) || (point == WeaponEquipPoint.rightArm && !ignoreWepR));
			if (enable && _isWeaponTargetVisibility && IsAttack())
			{
				Vector3 targetPos = currentTarget.damagePoint;

				Transform parent = equip.jointAnimation.joint.parent;
				Vector3 localTarget = parent.InverseTransformPoint(targetPos);
				Vector3 modelPos = parent.InverseTransformPoint(equip.weapon.transform.position);
				// The direction is computed in the joint parent's space, from the weapon position
				// to the target, and the joint turns toward it at up to 90 degrees per step.
				equip.jointAnimation.RotateTarget(Quaternion.LookRotation(localTarget - modelPos), 90f);

				equip.weapon.trigger = equip.weapon.IsTargetInRange(targetPos);

				equip.weapon.currentTarget = currentTarget;

				// Weapon running friction adds to the drag only while that arm is aiming, summed
				// over both arms.
				weaponFrictionValue += equip.weapon.runningFrictionValue;
			}
			else
			{
				equip.jointAnimation.RotateBack(90f);
				equip.weapon.trigger = false;
			}
			yield return null;
		}
	}

	/// <summary>
	/// Forwards local fire events to listeners; it is hooked up only on non-remote weapons in
	/// AddWeapon.
	/// </summary>
	void OnWeaponFire(WeaponEquipPoint equipPoint, bool isFire)
	{
		if (actionWeaponFire != null)
		{
			actionWeaponFire(equipPoint, isFire);
		}
	}

	/// <summary>
	/// Applies a fire state to the weapon in the given slot; slots with no weapon are ignored.
	/// </summary>
	public void WeaponFire(WeaponEquipPoint equipPoint, bool isFire)
	{
		var weapon = GetWeapon(equipPoint);

		if (weapon)
		{
			if (isFire)
			{
				weapon.Fire();
			}
			else
			{
				weapon.FireStop();
			}
		}
	}

	public void OnDamage(float damage, damage_system_script.DamageType type, GameObject attacker)
	{
		if (type == damage_system_script.DamageType.hull)
		{
			_mechController.damageST = true;
		}
		else if (type == damage_system_script.DamageType.shield)
		{
			_mechController.highST = true;
		}
	}

	void OnChangeHp(damage_system_script damage, float newHp)
	{
		// Any hp change to zero or below runs Death.
		if (newHp <= 0f)
		{
			Death();
		}
	}

	void AnimUpdate()
	{
		if (!isNetworkRemote)
		{
			_mechController.isMenuState = _menuState;
			_mechController.accelForward = accelForward;
			_mechController.accelSideWay = accelSideWay;
			_mechController.accelTurn = accelTurn;
		}
		else
		{
			// A remote copy has no input, so its speed is the position change divided by
			// deltaTime, turned into local axes. Moving 0.24 units in 0.02 seconds is 12 units per
			// second; with forwardVel 12, the animation gets 1.
			Vector3 localVel = (transform.position - lastPosition) * (1f / time_manager_script.deltaTime);
			localVel = transform.InverseTransformDirection(localVel);
			_mechController.accelForward = localVel.z / moveSetting.forwardVel;
			_mechController.accelSideWay = localVel.x / moveSetting.forwardVel;
			lastPosition = this.transform.position;
		}
	}

	Vector3 lastPosition;

	void OnAddScore(EnemyScore enemyScore)
	{
		// The score total and the enemy name list grow together, and listeners get the new total.
		score += enemyScore.score;
		enmIds.Add(enemyScore.name);

		if (actionChangeScore != null)
		{
			actionChangeScore(this, score);
		}

		Debug.LogFormat("AddScore: Player{0}, +{1}", playerId, enemyScore.score);
	}

	void OnSkillStart(SkillController skill)
	{
	}

	void OnSkillFinish(SkillController skill)
	{
	}
}
