using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// The player mech, its control, weapons and skills, and the enemies, run through the game's classes
// on flat ground, for a player logged in with the managers a quest runs with.
public class FightTests
{
	static Host host;

	// A new player logged in against the server stand-in: its equipped parts and skill slots come from the log-in
	// (beforeFight may change them through the server first); then ground, the in-game manager, the input and the
	// player mech; the player is awake and in play.
	static character_controller_script Fight(bool canvas = false, Vector3 tilt = default, System.Action beforeFight = null)
	{
		host = GameWorld.New();
		Input.acceleration = tilt;
		GameWorld.LogIn(host);
		beforeFight?.Invoke();

		host.Run("new Ground BoxCollider");
		host.Run("set Ground.layer 10");
		host.Run("set Ground:BoxCollider.size 400,1,400");
		host.Run("set Ground:Transform.position 0,-2,0");
		host.Run("new EventSystem @InGame/event_system");
		host.Run("new MainLight @InGame/main_light");
		host.Run("new InGameManager @InGame/ingame_manager");
		host.Run("new InputControl input_control_script");
		host.Run("set InputControl:input_control_script.touchYMultiply 1");
		host.Run("set InputControl:input_control_script.accelMultiply 2,2");
		host.Run("set InputControl:input_control_script.accelFilter 5");
		host.Run("new Player @Player/player_mech");
		if (canvas)
		{
			host.Run("new Canvas @InGame/ingame_canvas");
			host.Run("set Canvas:canvas_script.intro_Anim false");
		}
		character_controller_script.EnableControl();
		var player = host.FindObject("Player").GetComponent<character_controller_script>();
		Assert.True(GameWorld.RunUntil(() => player.isReady && player.isPlay));
		player.OnWakeup();
		return player;
	}

	static EnemyBaseController Place(string enemy, Vector3 position, float hp = 0)
	{
		string name = "Placer_" + enemy;
		host.Run("new " + name + " enemy_placer_script");
		host.Run("set " + name + ":Transform.position " + position.x + "," + position.y + "," + position.z);
		host.Run("set " + name + ":Transform.localEulerAngles 0,180,0");
		host.Run("set " + name + ":enemy_placer_script.path " + enemy);
		var placer = host.FindObject(name).GetComponent<enemy_placer_script>();
		Assert.True(GameWorld.RunUntil(() => placer._enemyObject != null));
		if (hp > 0) placer._enemyObject.paramSetting.hp = hp;
		return placer._enemyObject;
	}

	// Quest 2 from the player's quest list, in a block moved to blockAt and scaled as the world scales its blocks;
	// a frame later the named mission is switched on, as the quest manager switches on its current mission.
	static Transform Mission(string name, Vector3 blockAt)
	{
		var block = new GameObject("Block").transform;
		block.position = blockAt;
		block.localScale = Vector3.one * 1000f;
		var quest = uManager_script.instance.questCollectionInfo.questSequences.Find(q => q.GetComponent<quest_manager_script>().questID == 2);
		var mission = Object.Instantiate(quest, block).transform.Find(name);
		PlayerLoop.RunFrame(1f / 30f);
		mission.gameObject.SetActive(true);
		return mission;
	}

	static void Touch(TouchPhase phase, float x, float y)
	{
		Input.SetTouches(new Touch { fingerId = 0, phase = phase, position = new Vector2(x, y) });
		PlayerLoop.RunFrame(1f / 30f);
	}

	[Fact]
	public void MechAssembly_PartTotalsGiveHpShieldSpeedAndWeaponDamage()
	{
		// The new player's parts, with the launcher bought and set on the left arm, then logged in again.
		var answers = new List<DBServerResponse>();
		var player = Fight(beforeFight: () =>
		{
			GameWorld.Run(DB_Manager.instance._buyPart(51001, answers.Add));
			GameWorld.Run(DB_Manager.instance._setPart(51001, 2, answers.Add));
			GameWorld.Run(uManager_script.instance.CheckAccountVariant());
		});
		Assert.Equal(new[] { DBServerResponse.Success, DBServerResponse.Success }, answers);
		var damage = player.damageSystem;

		// head_000, body_000, arm_000, leg_000, drive_000, wep_001 left and wep_000 right total core 140, shield 110,
		// armour 170, weapon 180 and thruster 120; with the holder's default rates:
		Assert.Equal(1170f, damage.maxHp);
		Assert.Equal(1170f, damage.hp);
		Assert.Equal(227.5f, damage.maxShield);
		Assert.Equal(227.5f, damage.shield);
		Assert.Equal(1.4f, damage.shieldRecovery, 3);
		Assert.Equal(10.96f, player.moveSetting.forwardVel, 3);
		Assert.Equal(54.88f, player.moveSetting.rotateVel, 3);
		Assert.Equal(414.4f, player.moveSetting.sideBooster, 3);
		Assert.IsType<WeaponLauncher>(player.GetWeapon(WeaponEquipPoint.leftArm).GetComponent<WeaponBase>());
		Assert.IsNotType<WeaponLauncher>(player.GetWeapon(WeaponEquipPoint.rightArm).GetComponent<WeaponBase>());
		// Each arm counts the other parts' weapon values and its own: left 30 + 90, right 30 + 60.
		Assert.Equal(12f, player.GetWeapon(WeaponEquipPoint.leftArm).GetComponent<WeaponBase>().damageRate, 3);
		Assert.Equal(9f, player.GetWeapon(WeaponEquipPoint.rightArm).GetComponent<WeaponBase>().damageRate, 3);
	}

	[Fact]
	public void PlayerControl_DragMovesTiltTurnsSwipeBoostsForShield()
	{
		var player = Fight();
		var body = player.transform;

		Touch(TouchPhase.Began, 600, 200);
		Touch(TouchPhase.Moved, 600, 500);
		PlayerLoop.Run(1f);
		// At the log-in parts' speed of 10.96 a second's drag from standing covers over 3.
		Assert.True(body.position.z > 3f, "drag forward moves " + body.position);
		Touch(TouchPhase.Ended, 600, 500);
		Input.SetTouches();
		PlayerLoop.Run(1f);

		float yaw = body.localEulerAngles.y;
		Input.acceleration = new Vector3(0.5f, 0f, 0f);
		PlayerLoop.Run(1f);
		Assert.True(Mathf.DeltaAngle(yaw, body.localEulerAngles.y) > 10f, "tilt right turns right");
		Input.acceleration = Vector3.zero;
		PlayerLoop.Run(1f);

		float shield = player.damageSystem.shield;
		var rigidbody = player.GetComponent<Rigidbody>();
		float sideSpeed = Vector3.Dot(rigidbody.velocity, body.right);
		Touch(TouchPhase.Began, 300, 300);
		Touch(TouchPhase.Moved, 340, 300);
		Touch(TouchPhase.Moved, 400, 300);
		Touch(TouchPhase.Ended, 400, 300);
		Input.SetTouches();
		PlayerLoop.Run(0.2f);
		Assert.Equal(shield - player.moveSetting.boostCost, player.damageSystem.shield, 0);
		Assert.True(Vector3.Dot(rigidbody.velocity, body.right) > sideSpeed + 1f, "swipe right boosts right");
	}

	[Fact]
	public void Targeting_NearestEnemyIsShotAndItsKillScores()
	{
		var player = Fight();
		// The chase camera looks at the player's cam_Target, past its intro as InGame_000 sets it, and follows the
		// player as long as a quest takes to meet its first enemy.
		host.Run("new CameraRig @InGame/camera_rig");
		host.Run("set CameraRig:camera_inGame_script.player Player");
		host.Run("state CameraRig LR_Blend");
		host.Run("new CenterHud @InGame/center_hud");
		PlayerLoop.Run(20f);
		var far = Place("enm_002", new Vector3(0, 0, 70));
		var behind = Place("enm_001", new Vector3(0, 0, -30));
		var near = Place("enm_000", new Vector3(5, 0, 40), 300);
		var placer = near.GetComponentInParent<enemy_placer_script>();
		PlayerLoop.Run(0.2f);
		Assert.Same(near.damageSystem, player.currentTarget);
		// Every detected enemy has a marker; it shows only in the camera's view, so the one behind shows none.
		var markers = host.FindComponent<center_hud_script>("CenterHud").marcTargets;
		Assert.True(markers.Single(m => m.target == near.damageSystem).GetComponent<UnityEngine.UI.Image>().enabled);
		Assert.False(markers.Single(m => m.target == behind.damageSystem).GetComponent<UnityEngine.UI.Image>().enabled);

		Assert.True(GameWorld.RunUntil(() => placer._death, 600));
		Assert.Equal(100, player.score);
		Assert.Equal(new[] { "enm_000(Clone)" }, player.enmIds);
		PlayerLoop.Run(0.5f);
		Assert.Same(far.damageSystem, player.currentTarget);
	}

	[Fact]
	public void Skills_DamageFillsTheGaugesTheButtonsStartThem_ShieldBreakerAndArmorWorkUntilTheirTimeIsUp()
	{
		var player = Fight(canvas: true);
		var skills = player.GetComponent<SkillManager>();
		Assert.Equal(2, skills.skillList.Count);
		var attack = skills.FindSkillController(SkillUpType.attack, 0);
		var defence = skills.FindSkillController(SkillUpType.defence, 0);
		Assert.Equal((SpecialActionList.shieldBreaker_lv1, SpecialActionList.armor_lv1), (attack.skillId, defence.skillId));

		var enemy = Place("enm_000", new Vector3(0, 0, 40), 5000).damageSystem;
		Assert.True(GameWorld.RunUntil(() => attack.IsSkillAvailable(), 900));
		Assert.True(defence.rate < 1f);
		var button = canvas_script.instance.spActionBtns[0].button;
		Assert.True(button.interactable);

		// Shield breaker lv1 (x2): while it plays a hit of the player's gun takes twice its damage from a shield.
		float gun = player.GetWeapon(WeaponEquipPoint.rightArm).GetComponent<WeaponBase>().damageRate;
		canvas_script.instance.OnSkillAtkButtonDown(0);
		Assert.True(attack.skillPlaying);
		enemy.shield = 50;
		enemy.AddDamage(gun, player.gameObject);
		Assert.Equal(50 - 2 * gun, enemy.shield, 3);
		PlayerLoop.Run(attack.holder.time - 0.5f);
		Assert.True(attack.skillPlaying);
		// It ends at its time with the gauge spent (the fight goes on, so hits fill it again from the next frame).
		Assert.True(GameWorld.RunUntil(() => !attack.skillPlaying, 30));
		Assert.Equal(0f, attack.rate);
		enemy.shield = 50;
		enemy.AddDamage(gun, player.gameObject);
		Assert.Equal(50 - gun, enemy.shield, 3);

		// With the enemy gone, damage taken fills the defence gauge; armor lv1 (x0.5) halves the hull damage taken
		// while it plays.
		Object.Destroy(enemy.gameObject);
		var attacker = new GameObject("Attacker");
		var hull = player.damageSystem;
		hull.AddDamage(1000, attacker);
		Assert.True(canvas_script.instance.spActionBtns[2].button.interactable);
		canvas_script.instance.OnSkillDefButtonDown(0);
		Assert.True(defence.skillPlaying);
		float hp = hull.hp;
		hull.AddDamage(100, attacker);
		Assert.Equal(hp - 50, hull.hp, 3);
		PlayerLoop.Run(defence.holder.time + 0.5f);
		Assert.False(defence.skillPlaying);
		hull.shield = 0;
		hp = hull.hp;
		hull.AddDamage(100, attacker);
		Assert.Equal(hp - 100, hull.hp, 3);
	}

	[Fact]
	public void Enemies_SpawnedEnemyChasesAndShootsThePlayer_DeathReachesPlacerAndSpawner()
	{
		var player = Fight();
		player.ignoreWepL = player.ignoreWepR = true;
		// Quest 2's assault mission with the player at the edge of its area: the auto launcher on the way in, before
		// the berserk, fires its missiles at the player.
		var assault = Mission("mission_1", new Vector3(0, -1.5f, -70));
		var launcher = assault.GetComponentInChildren<autoLauncher_script>().gameObject;
		hoaming_missile_script missile = null;
		Assert.True(GameWorld.RunUntil(() => (missile = Object.FindObjectsOfType<hoaming_missile_script>().FirstOrDefault(m => m.owner == launcher)) != null, 60));
		Assert.Same(player.damageSystem, missile.targetT);
		Object.Destroy(assault.parent.parent.gameObject);
		foreach (var m in Object.FindObjectsOfType<hoaming_missile_script>()) Object.Destroy(m.gameObject);

		// Quest 2's defence mission, its spawner 30 ahead facing the player and its turret out of reach.
		var spawner = Mission("mission_2", new Vector3(0, -1.5f, -185)).GetComponentInChildren<EnemySpawner>();
		bool finished = false;
		spawner.actionOnDestroy += s => finished = true;
		var states = new List<string>();
		FsmEnemyManager fsm = null;
		bool Watch()
		{
			if (!fsm && (fsm = spawner.GetComponentInChildren<FsmEnemyManager>()))
				fsm.actionStateChanged = hash => states.Add(fsm.stateNameHashToStateName(hash));
			return finished;
		}

		float shield = player.damageSystem.shield;
		Assert.True(GameWorld.RunUntil(() => Watch() || player.damageSystem.shield < shield - 10f, 900));
		Assert.Equal(new[] { "wander", "chase" }, states.Take(2));
		var placer = spawner.GetComponentInChildren<enemy_placer_script>();
		Assert.False(placer._death);

		// Its three waves come, and the spawner ends once they are all down.
		player.ignoreWepL = player.ignoreWepR = false;
		Assert.True(GameWorld.RunUntil(Watch));
		Assert.Equal(3, spawner.transform.childCount);
		Assert.True(placer._death);
		Assert.Equal("death", states[states.Count - 1]);
		Assert.False(spawner.gameObject.activeSelf);
	}

	[Fact]
	public void Spawn_AnEntryWithNoCountOrTimeSpawnsOnce_OneThatSpawnsNothingEndsAtOnce_ASavedPlacerKeepsOneEnemy()
	{
		var player = Fight();
		player.ignoreWepL = player.ignoreWepR = true;
		bool ended = false;
		EnemySpawner Spawner(int count)
		{
			var spawner = new GameObject("Spawner").AddComponent<EnemySpawner>();
			spawner.transform.position = new Vector3(0, 0, 40);
			spawner.spawnList.Add(new EnemySpawner.SpawnInfo { spawnPrefab = Resources.Load<GameObject>("Enemies/wave_enm_000"), count = count });
			ended = false;
			spawner.actionOnDestroy += s => ended = true;
			return spawner;
		}

		// Its only entry spawns nothing: the spawner ends in its first frame.
		var none = Spawner(-1);
		PlayerLoop.RunFrame(1f / 30f);
		Assert.True(ended);
		Assert.False(none.gameObject.activeSelf);

		// Count and time left at 0: one wave, and the spawner ends with its enemy.
		var once = Spawner(0);
		PlayerLoop.Run(4f);
		Assert.Equal(1, once.transform.childCount);
		var enemy = once.GetComponentInChildren<EnemyBaseController>();
		enemy.damageSystem.AddDamage(100000, player.gameObject);
		Assert.True(GameWorld.RunUntil(() => ended, 150));

		// A placer saved with its loaded enemy (a copy as a scene restores it) holds one enemy once loaded again.
		var placer = Place("enm_000", new Vector3(20, 0, 40)).transform.parent;
		var saved = Object.Instantiate(placer.gameObject).GetComponent<enemy_placer_script>();
		Assert.True(GameWorld.RunUntil(() => saved._enemyObject != null));
		PlayerLoop.RunFrame(1f / 30f);
		Assert.Single(saved.GetComponentsInChildren<EnemyBaseController>());
	}

	[Fact]
	public void Damage_ShieldTakesTheHitFirst_HullStopsAtZero_ListenersHearTheNewHpFirst()
	{
		GameWorld.New();
		var target = new GameObject("Target").AddComponent<damage_system_script>();
		var attacker = new GameObject("Attacker").AddComponent<damage_system_script>();
		target.maxHp = 100; target.maxShield = 50;
		target.Init();
		var heard = new List<string>();
		float dealt = 0;
		target.actionChangeHp += (d, hp) => heard.Add(d.hp + ">" + hp);
		target.actionDamage += (amount, type, from) => heard.Add(type + " " + amount);
		attacker.actionDamageTarget += amount => dealt += amount;

		target.AddDamage(30, attacker.gameObject);
		Assert.Equal((100f, 20f), (target.hp, target.shield));
		target.AddDamage(50, attacker.gameObject);
		Assert.Equal((70f, 0f), (target.hp, target.shield));
		target.AddDamage(500, attacker.gameObject);
		Assert.Equal(0f, target.hp);
		Assert.False(target.IsLive());
		target.AddDamage(10, attacker.gameObject);
		Assert.Equal(new[] { "shield 30", "100>70", "hull 50", "70>0", "hull 500" }, heard);
		Assert.Equal(580f, dealt);
	}

	[Fact]
	public void Damage_SafeModeAndRemoteCopyTakeNoHits_SurviveModeKeepsTheHull_CostsAreStillPaid()
	{
		GameWorld.New();
		var target = new GameObject("Target").AddComponent<damage_system_script>();
		var attacker = new GameObject("Attacker");
		target.maxHp = 100; target.maxShield = 50;
		target.Init();

		target.isSafeMode = true;
		target.AddDamage(40, attacker);
		target.AddShieldDamage(40, attacker);
		Assert.Equal((100f, 50f), (target.hp, target.shield));
		target.AddShieldDamage(10);
		Assert.Equal(40f, target.shield);
		Assert.False(target.IsShieldAvailable(41));

		target.isSafeMode = false;
		target.isRemote = true;
		target.AddDamage(40, attacker);
		Assert.Equal((100f, 40f), (target.hp, target.shield));

		target.isRemote = false;
		target.isSurviveMode = true;
		target.AddDamage(1000, attacker);
		Assert.Equal((1f, 0f), (target.hp, target.shield));
	}

	// The five skill actions as SkillController runs them from the skill bundle's prefabs: each changes its
	// owner's damage system, or what the owner's hits do, only while its skill plays.
	[Fact]
	public void Skills_ArmorAndBreakerScaleTheirShareOfAHit_BioAndShieldRefillUpToTheMax_ToxicWearsDownWhatWasHit_AllEndWithTheirTime()
	{
		GameWorld.New();
		var collection = AssetBundles.AssetBundleManager.LoadAssetAsync("preset/skill", "skill", typeof(SkillCollection));
		GameWorld.RunUntil(() => collection.IsDone());
		new GameObject("Managers").AddComponent<uManager_script>().skillCollection = collection.GetAsset<SkillCollection>();
		damage_system_script Mech(string name, float hp, float shield)
		{
			var mech = new GameObject(name).AddComponent<damage_system_script>();
			mech.maxHp = hp; mech.maxShield = shield;
			mech.Init();
			return mech;
		}
		var player = Mech("Player", 1000, 100);
		var manager = player.gameObject.AddComponent<SkillManager>();
		var enemy = Mech("Enemy", 100, 50);
		var bystander = Mech("Bystander", 100, 0);
		PlayerLoop.RunFrame(1f / 30f);
		SkillController Start(SpecialActionList id)
		{
			var skill = new GameObject(id.ToString()).AddComponent<SkillController>();
			skill.manager = manager;
			skill.skillId = id;
			skill.StartSkill();
			return skill;
		}
		void RunOut(SkillController skill)
		{
			PlayerLoop.Run(skill.timeLeft + 0.1f);
			Assert.False(skill.skillPlaying);
		}

		// Armor lv2 (x0.3): the shield takes its part in full, the hull 30% of the rest.
		var armor = Start(SpecialActionList.armor_lv2);
		player.AddDamage(160, enemy.gameObject);
		Assert.Equal((982f, 0f), (player.hp, player.shield));
		RunOut(armor);
		player.AddDamage(100, enemy.gameObject);
		Assert.Equal(882f, player.hp);

		// Bio lv1 (20/s) and Shield lv1 (15/s) for 10 s: both stop at the max, and refill nothing once their time is up.
		var bio = Start(SpecialActionList.bio_lv1);
		var recharge = Start(SpecialActionList.shield_lv1);
		PlayerLoop.Run(2);
		Assert.InRange(player.hp, 921f, 923f);
		Assert.InRange(player.shield, 29f, 31f);
		RunOut(bio);
		RunOut(recharge);
		Assert.Equal((1000f, 100f), (player.hp, player.shield));
		player.hp = 500; player.shield = 0;
		PlayerLoop.Run(1);
		Assert.Equal((500f, 0f), (player.hp, player.shield));

		// Shield breaker lv1 (x2): the player's hits take twice from a shield; what the shield could not
		// hold goes to the hull at its own size.
		var breaker = Start(SpecialActionList.shieldBreaker_lv1);
		enemy.AddDamage(10, player.gameObject);
		Assert.Equal(30f, enemy.shield);
		enemy.AddDamage(40, player.gameObject);
		Assert.Equal((75f, 0f), (enemy.hp, enemy.shield));
		RunOut(breaker);
		enemy.Recovery();
		enemy.AddDamage(10, player.gameObject);
		Assert.Equal(40f, enemy.shield);

		// Toxic lv1 (4/s): a target the player hit keeps losing hull, one it did not hit does not.
		var toxic = Start(SpecialActionList.toxic_lv1);
		enemy.AddDamage(40, player.gameObject);
		bystander.AddDamage(10, enemy.gameObject);
		PlayerLoop.Run(2);
		Assert.InRange(enemy.hp, 91f, 93f);
		Assert.Equal(90f, bystander.hp);
		RunOut(toxic);
		float left = enemy.hp;
		PlayerLoop.Run(1);
		Assert.Equal(left, enemy.hp);
	}

	[Fact]
	public void Fsm_LookAtEndsOnceFacingTheTarget_LosingTheTargetReturnsToWander_AMessageLeavesTheStateRunning_AnUnknownOneNone()
	{
		var player = Fight();
		player.ignoreWepL = player.ignoreWepR = true;
		var enemy = (FsmEnemyController)Place("enm_000", new Vector3(0, 0, 40));
		var fsm = enemy.GetComponent<FsmEnemyManager>();
		Assert.True(GameWorld.RunUntil(() => fsm.currentState && fsm.currentState.name == "chase"));

		// Already facing the player: the turn is done at once, not when the mover's walk time runs out.
		fsm.ChangeState("look");
		PlayerLoop.Run(0.3f);
		Assert.Equal("cooldown", fsm.currentState.name);

		player.transform.position = new Vector3(0, 0, -200);
		Assert.True(GameWorld.RunUntil(() => fsm.currentState.name == "wander", 300));
		Assert.Null(enemy.currentTarget);

		// A message for the wander, as the network transfer hands it on: it still runs and sees the player come back.
		fsm.SendNetworkMessage(fsm.currentState.nameHash, FsmMsgBase.Create(0));
		player.transform.position = Vector3.zero;
		Assert.True(GameWorld.RunUntil(() => fsm.currentState.name == "chase", 300));

		// A name no state has leaves none running, sent on as hash 0; the machine starts again from its first state.
		int sent = -1;
		fsm.actionStateChanged = hash => sent = hash;
		fsm.ChangeState("");
		Assert.Null(fsm.currentState);
		Assert.Equal(0, sent);
		fsm.StartFsm();
		Assert.Equal("wander", fsm.currentState.name);
	}

	[Fact]
	public void Fsm_TheRankerStopsAtItsShootingSpot_ItsHighestDodgeRateDodgesAMissile()
	{
		var player = Fight();
		player.ignoreWepL = player.ignoreWepR = true;
		var enemy = (FsmEnemyController)Place("ranker_000", new Vector3(0, 0, 45));
		// It shoots straight in front of the player (no side offset), for as long as it takes.
		var shoot = enemy.transform.Find("shoot").GetComponent<FsmEnemyStateShooting>();
		var fsm = enemy.GetComponent<FsmEnemyManager>();
		shoot.chaserSideMinPos = shoot.chaserSideMaxPos = 0;
		shoot.timeMin = shoot.timeMax = 100;
		Assert.True(GameWorld.RunUntil(() => fsm.currentState && fsm.currentState.name == "shoot", 600));
		PlayerLoop.Run(3f);
		Assert.False(enemy._mover.IsRunning(), "still moving at " + enemy.transform.position);

		// Cooling down with a dodge rate of 100, it dodges the missile sent at it.
		enemy.transform.Find("cooldown").GetComponent<FsmEnemyConditionAvoidMissile>().avoidRate = 100;
		fsm.ChangeState("cooldown");
		var missile = Object.Instantiate(Resources.Load<GameObject>("Weapons/missile"), enemy.transform.position + new Vector3(0, 1, -30), Quaternion.identity).GetComponent<hoaming_missile_script>();
		missile.targetT = enemy.damageSystem;
		missile.owner = player.gameObject;
		Assert.True(GameWorld.RunUntil(() => fsm.currentState.name == "avoid", 30));
	}

	[Fact]
	public void Fsm_AWeaponAttackLeftBeforeItsDamageOffStopsTheFire()
	{
		var player = Fight();
		player.ignoreWepL = player.ignoreWepR = true;
		var enemy = (FsmEnemyController)Place("enm_003", new Vector3(0, 0, 30));
		// Its weapon fire, as the network transfer hears it.
		bool firing = false;
		enemy.actionWeaponFire = (point, fire) => firing = fire;
		var fsm = enemy.GetComponent<FsmEnemyManager>();
		Assert.True(GameWorld.RunUntil(() => fsm.currentState && fsm.currentState.name == "attack", 600));

		// The swing's damage-on fires the weapon; the animation is back in locomotion before its damage-off.
		host.Run("call Placer_enm_003/enm_003(Clone)/body:EnemyAnimatorCommand.damageOn R_joint");
		Assert.True(firing);
		host.Run("state Placer_enm_003/enm_003(Clone)/body Locomotion");
		Assert.True(GameWorld.RunUntil(() => fsm.currentState.name != "attack", 60));
		Assert.False(firing);
	}

	[Fact]
	public void Firing_SlowsTheMechOnlyWhileItFires()
	{
		var player = Fight();
		Place("enm_002", new Vector3(10, 0, 50), 100000);
		PlayerLoop.Run(3f);
		Assert.True(player.GetWeapon(WeaponEquipPoint.rightArm).trigger);

		Touch(TouchPhase.Began, 600, 200);
		Touch(TouchPhase.Moved, 600, 500);
		PlayerLoop.Run(1f);
		Assert.True(player.GetComponent<Rigidbody>().drag < 3f);
		Assert.True(player.transform.position.z > 3f, "the mech still walks while firing");
	}

	[Fact]
	public void Tilt_TheStartPoseReadsAsNoSteering()
	{
		var player = Fight(tilt: new Vector3(0.3f, 0f, -0.6f));
		PlayerLoop.Run(1f);
		Assert.Equal(0f, input_control_script.InputRaw.turnDPad, 2);
		Input.acceleration = new Vector3(0.5f, 0f, -0.6f);
		PlayerLoop.Run(1f);
		Assert.Equal(0.4f, input_control_script.InputRaw.turnDPad, 2);
	}

	[Fact]
	public void Touch_OverTheUiOrWithControlDisabled_LeavesTheMechStill()
	{
		var player = Fight();
		UnityEngine.EventSystems.EventSystem.current.pointerOverUI = true;
		Touch(TouchPhase.Began, 600, 200);
		Touch(TouchPhase.Moved, 600, 500);
		PlayerLoop.Run(1f);
		Assert.Equal(0f, player.transform.position.z, 1);
		Touch(TouchPhase.Ended, 600, 500);

		UnityEngine.EventSystems.EventSystem.current.pointerOverUI = false;
		character_controller_script.DisableControl();
		Touch(TouchPhase.Began, 600, 200);
		Touch(TouchPhase.Moved, 600, 500);
		PlayerLoop.Run(1f);
		Assert.Equal(0f, player.transform.position.z, 1);
		character_controller_script.EnableControl();
	}

	[Fact]
	public void EscortNpc_FollowsToItsGoal_ShootsTheMissionsEnemies()
	{
		var player = Fight();
		player.ignoreWepL = player.ignoreWepR = true;
		// Quest 2's escort mission, off to the side: the NPC starts 50 short of its goal, the enemies beyond it.
		var mission = Mission("mission_3", new Vector3(100, -1.5f, -330));
		var npc = mission.GetComponentInChildren<npc_simple_follow_script>();
		var goal = mission.Find("goal");
		var placers = mission.GetComponentsInChildren<enemy_placer_script>();
		Assert.Same(goal.gameObject, npc.targetFollow);

		Assert.True(GameWorld.RunUntil(() => Vector3.Distance(npc.transform.position, goal.position) < 1f, 450), "follows to " + npc.transform.position);
		// The enemies it aims at loaded meanwhile; none was dropped while loading.
		Assert.Equal(placers.Select(p => p.gameObject), npc.aimedTarget);
		Assert.True(placers.All(p => p._enemyObject != null));
		bool Hit(enemy_placer_script p) => p._enemyObject.damageSystem.shield < p._enemyObject.damageSystem.maxShield;
		Assert.True(GameWorld.RunUntil(() => placers.Any(Hit), 300));
		// It faces the nearest of the placers it aims at.
		var near = placers.OrderBy(p => (p.transform.position - npc.transform.position).sqrMagnitude).First();
		Vector3 toEnemy = near.transform.position - npc.transform.position;
		toEnemy.y = 0;
		Assert.True(Vector3.Angle(npc.transform.forward, toEnemy) < 10f, "turned to the enemy");
	}

	[Fact]
	public void Turret_TurnsToThePlayerAndItsMissilesHitIt()
	{
		var player = Fight();
		player.ignoreWepL = player.ignoreWepR = true;
		var turret = (TurretController)Place("enm_002", new Vector3(30, 0, 30));
		var head = turret.transform.Find("base/head");
		float shield = player.damageSystem.shield;

		Assert.True(GameWorld.RunUntil(() => player.damageSystem.shield < shield, 600));
		Vector3 toPlayer = player.transform.position - head.position;
		toPlayer.y = 0;
		Assert.True(Vector3.Angle(head.forward, toPlayer) < 10f, "turned to the player: " + head.forward);
		Assert.True(turret.GetWeapon(WeaponEquipPoint.rightArm).trigger);
	}

	[Fact]
	public void Hud_TheCentreArcsTurnBeforeThePlayerSpawns_ABarHiddenMidFillFillsAgain()
	{
		host = GameWorld.New();
		host.Run("new Cam Camera");
		host.Run("set Cam.tag MainCamera");
		host.Run("new Hud @InGame/center_hud");
		input_control_script.InputRaw.turnDPad = 1;
		PlayerLoop.Run(0.5f);
		Assert.True(host.FindObject("Hud/horizon").transform.rotation.eulerAngles.z > 1f, "the horizon turns with the steering");

		var bar = new GameObject("bar").AddComponent<UnityEngine.UI.Image>().gameObject.AddComponent<UiBarAnimator>();
		PlayerLoop.RunFrame(1f / 30f);
		bar.SetValue(1f);
		PlayerLoop.Run(0.1f);
		bar.gameObject.SetActive(false);
		bar.gameObject.SetActive(true);
		bar.SetValue(0.5f);
		Assert.True(GameWorld.RunUntil(() => bar.barImage.fillAmount == 0.5f));
	}

	[Fact]
	public void Targeting_EachCharacterChoosesFromWhatItsOwnDetectionFound()
	{
		var player = Fight();
		// Another player's mech 150 ahead, as a network game makes it; an enemy in its range and out of the player's.
		host.Run("new Other @Player/player_mech");
		host.Run("set Other:character_controller_script.isNetworkRemote true");
		host.Run("set Other:Transform.position 0,0,150");
		Place("enm_000", new Vector3(0, 0, 190));
		PlayerLoop.Run(1f);
		Assert.Null(player.currentTarget);
	}

	[Fact]
	public void Skills_APartsSkillWithNoHolderTakesNoCharge_TheOthersStillFill()
	{
		// The second attack slot holds a skill the skill collection has no holder for.
		var player = Fight(canvas: true, beforeFight: () => uManager_script.instance.mechColectHolder.offense2Type = SpecialActionList.toxic_lv3);
		var skills = player.GetComponent<SkillManager>();
		Assert.True(GameWorld.RunUntil(() => skills.skillList.Count == 3));
		// The canvas shows the buttons of the others and starts the weapon buttons.
		Assert.True(GameWorld.RunUntil(() => canvas_script.instance.spActionBtns[2].enable && canvas_script.instance.wep_R_button.gameObject.activeSelf));
		player.damageSystem.AddDamage(300, new GameObject("Attacker"));
		Assert.True(skills.FindSkillController(SkillUpType.defence, 0).rate > 0f);
		Assert.Equal(0f, skills.FindSkillController(SpecialActionList.toxic_lv3).rate);
	}

	// Quest 2's escort NPC given only its right gun, and a skin whose material another mech's skin shares.
	[Fact]
	public void EscortNpc_AnArmWithNoWeaponKeepsItsPose_ADamageFlashChangesOnlyItsOwnMaterial()
	{
		var player = Fight();
		var npc = Mission("mission_3", new Vector3(100, -1.5f, -330)).GetComponentInChildren<npc_simple_follow_script>();
		npc.weaponSetting.leftWep = null;
		var shared = new Material();
		var skin = new GameObject("skin").AddComponent<SkinnedMeshRenderer>();
		skin.transform.SetParent(npc.transform, false);
		skin.sharedMaterial = shared;
		new GameObject("OtherSkin").AddComponent<SkinnedMeshRenderer>().sharedMaterial = shared;
		var chestL = npc.transform.Find("base_joint/main_joint/spine_01_joint/spine_02_joint/chest_joint/L_chest_joint");
		var pose = chestL.localRotation;

		PlayerLoop.Run(1f);
		Assert.Equal(pose, chestL.localRotation);
		npc.GetComponent<damage_system_script>().AddDamage(10, player.gameObject);
		PlayerLoop.Run(0.2f);
		Assert.True(skin.material.GetFloat("_DissRange") > 0f);
		Assert.False(shared.HasProperty("_DissRange"));
	}

	// An enemy body as the enemy bundles build it, but light and moved by forces: against a wall taller than its hop
	// probe it does not hop.
	[Fact]
	public void Mover_InForceModeDoesNotHopAWallTallerThanItsProbe()
	{
		host = GameWorld.New();
		host.Run("new Ground BoxCollider");
		host.Run("set Ground:BoxCollider.size 400,1,400");
		host.Run("set Ground:Transform.position 0,-2,0");
		host.Run("new Wall BoxCollider");
		host.Run("set Wall:BoxCollider.size 20,20,1");
		host.Run("set Wall:Transform.position 0,8,45");
		host.Run("new Mover Rigidbody CapsuleCollider CharacterMover");
		host.Run("set Mover:Transform.position 0,0,40");
		host.Run("set Mover:Rigidbody.drag 5");
		host.Run("set Mover:Rigidbody.constraints 112");
		host.Run("set Mover:CapsuleCollider.height 3");
		host.Run("set Mover:CharacterMover.gravity 1");
		host.Run("set Mover:CharacterMover.forceMode true");
		var mover = host.FindComponent<CharacterMover>("Mover");
		PlayerLoop.Run(0.5f);
		mover.MoveTarget(new Vector3(0, 0, 60), 8);
		PlayerLoop.Run(2f);
		Assert.True(mover.transform.position.y < 0.5f, "hopped to " + mover.transform.position);
	}
}
