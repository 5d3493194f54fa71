/*
 * Drives a mech-assembled enemy. The CharacterMechController calls back here when the body and
 * each arm weapon are loaded. Each loaded weapon gets its own joint animation and aiming
 * coroutine, keyed by equip point. On the host, Update feeds the mech with velocity and turn rates
 * normalized by the mover's maxima. Network clients have mech animation disabled until they become
 * host.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RankerController : FsmEnemyController
{

	private CharacterMechController _mechController;

	private Dictionary<WeaponEquipPoint, EquipWeapon> equipWeapons = new Dictionary<WeaponEquipPoint, EquipWeapon>(new WeaponEquipPointComparer());

    public override void Awake()
	{
		base.Awake();
		_mechController = GetComponent<CharacterMechController>();
		// These callbacks are assigned, not added, so any handler already on the mech is replaced.
		_mechController.actionMechLoaded = OnMechLoaded;
		// Paired with RemoveLoadingObject in OnMechLoaded, which also takes the mech's animator.
		AddLoadingObject(_mechController);
		_mechController.chrAssembler.actionLWeaponLoaded = OnLWeaponLoaded;
		_mechController.chrAssembler.actionRWeaponLoaded = OnRWeaponLoaded;
	}

	public override void Start()
	{
		base.Start();
		_mechController.isAnimationDesabled = isNetworkClient;
	}

	public override void Update()
	{
		base.Update();
        if (isNetworkClient || !isReady)
        {
            return;
        }
        UpdateAnimate();
	}

	void UpdateAnimate()
	{
		var accelVelo = _mover.currentVelocity;
		accelVelo = transform.InverseTransformDirection(accelVelo);
		var maxSpeed = _mover.maxSpeed;
		// Velocity is taken into local space first, so a local z of 5 with maxSpeed 10 gives
		// accelForward 0.5; a maxSpeed of zero yields infinity or NaN.
		_mechController.accelForward = accelVelo.z / maxSpeed;
		_mechController.accelSideWay = accelVelo.x / maxSpeed;
		_mechController.accelTurn = _mover.currentRotation / _mover.maxRotationSpeed;
	}

    public override void OnMasterClientSwitched()
    {
        base.OnMasterClientSwitched();
        // The network's switch message reaches every client; only the new host takes the weapons.
        if (isNetworkClient) return;
        foreach (var equip in equipWeapons.Values)
        {
            SetLocalWeapon(equip.weapon);
        }
        _mechController.isAnimationDesabled = false;
    }

    void OnMechLoaded()
	{
		_animator = _mechController.animator;
		RemoveLoadingObject(_mechController);
	}

	void AddWeapon(WeaponEquipPoint point, weapon_controller_script weapon, Transform attachJoint)
	{
		var equip = new EquipWeapon();
		// Add throws if this point already holds a weapon, so each arm can load only once.
		equipWeapons.Add(point, equip);
        weapon.equipPoint = point;
        // Only the host copy's weapons are local.
        weapon.isLocal = !isNetworkClient;
		weapon.owner = gameObject;
		equip.weapon = weapon;
		equip.jointAnimation = gameObject.AddComponent<CharacterJointAnimation>();
		equip.jointAnimation.joint = attachJoint;
		equip.jointAnimation.maxAngle = 45;
		// equipWeapons[point] is the same object as equip. Its enabled flag starts false, so the
		// coroutine keeps the weapon idle until WeaponEnabled turns that point on.
		equip.actionCorutine = StartCoroutine(UpdateWeapon(equipWeapons[point]));
        if (!isNetworkClient)
        {
            SetLocalWeapon(weapon);
        }
        _mechController.StartWeaponAnimation(point, weapon.weaponType);
	}

	void OnLWeaponLoaded(Transform value)
	{
		AddWeapon(WeaponEquipPoint.leftArm, value.GetComponent<weapon_controller_script>(), _mechController.chestLJoint);
	}

	void OnRWeaponLoaded(Transform value)
	{
		AddWeapon(WeaponEquipPoint.rightArm, value.GetComponent<weapon_controller_script>(), _mechController.chestRJoint);
	}

    public override void WeaponFire(WeaponEquipPoint point, bool isFire)
	{
		base.WeaponFire(point, isFire);
		if (equipWeapons.ContainsKey(point))
		{
			var weapon = equipWeapons[point].weapon;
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
	}

    public override void WeaponEnabled(WeaponEquipPoint point, bool enable)
    {
        base.WeaponEnabled(point, enable);
        if (equipWeapons.ContainsKey(point))
        {
            var equip = equipWeapons[point];
            equip.enabled = enable;
        }
    }

	IEnumerator UpdateWeapon(EquipWeapon equip)
	{
		while (true)
		{
			// Aims only for an enabled point during an attack; otherwise the joint returns at
			// speed 90 and the trigger is released.
			if (equip.enabled && IsAttack())
			{
				var targetPoint = currentTarget.damagePoint;
                var joint = equip.jointAnimation.joint.parent;
				// Target and weapon positions are both put into the joint's parent space, so the
				// look direction runs from the weapon, not the joint, to the target.
				var center = joint.InverseTransformPoint(targetPoint);
				var weaponPoint = joint.InverseTransformPoint(equip.weapon.transform.position);
                equip.jointAnimation.RotateTarget(Quaternion.LookRotation(center - weaponPoint), 90);
                equip.weapon.trigger = equip.weapon.IsTargetInRange(targetPoint);
                equip.weapon.currentTarget = currentTarget;
			}
			else
			{
				equip.jointAnimation.RotateBack(90);
				equip.weapon.trigger = false;
			}
			yield return null;
		}
	}

	public override weapon_controller_script GetWeapon(WeaponEquipPoint point)
	{
		if (equipWeapons.ContainsKey(point))
		{
			return equipWeapons[point].weapon;
		}
		return null;
	}

	class EquipWeapon
	{

		public bool enabled;

		public CharacterJointAnimation jointAnimation;

		public weapon_controller_script weapon;

		public Coroutine actionCorutine;

	}

}
