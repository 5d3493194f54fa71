/*
 * Aims one weapon at the current target by turning a rotation joint in a per-frame coroutine,
 * pulling the trigger only while the target is in the weapon's range. When not attacking, the
 * joint turns back toward the body's forward and the trigger is released.
 */
using UnityEngine;
using System.Collections;

public class GunnerController : FsmEnemyController {
	[Header("Attack Settings")]
	public float lookSpeed = 90f;
	public float returnSpeed = 60f;

	[Header("Resources")]
	public GameObject mainWeapon;
	public Transform attachWeaponJoint;
    public Transform rotationJoint;
	public bool lockRotatonXZ;

	private weapon_controller_script _weapon;

	public override void Awake()
	{
		base.Awake();
		LoadWeapon();
	}

    public override void OnMasterClientSwitched()
    {
        base.OnMasterClientSwitched();
        // The network's switch message reaches every client; only the new host takes the weapons.
        if (isNetworkClient) return;
        if (_weapon)
        {
            SetLocalWeapon(_weapon);
        }
    }

	void LoadWeapon()
	{
		if (mainWeapon && attachWeaponJoint)
		{
			mainWeapon = Instantiate(mainWeapon, attachWeaponJoint.position, attachWeaponJoint.rotation, attachWeaponJoint);
			_weapon = mainWeapon.GetComponent<weapon_controller_script>();
			_weapon.owner = gameObject;
			// The coroutine runs for this object's lifetime, and starts only when both the weapon
			// and the attach joint exist.
			StartCoroutine(UpdateWeapon());
		}
	}

	IEnumerator UpdateWeapon()
	{
		while (true)
		{
			if (IsAttack())
			{
				var targetPoint = currentTarget.damagePoint - damageSystem.damagePoint;
				targetPoint = rotationJoint.parent.InverseTransformDirection(targetPoint);
                if (lockRotatonXZ)
                {
                    // Zeroing y in the parent's space flattens the aim, so the joint only turns
                    // about the parent's vertical axis.
                    targetPoint.y = 0;
                }

                // The step is in degrees: at 60 frames per second with a multiplier of 1, 90 ×
                // 1/60 gives 1.5 degrees per frame.
                rotationJoint.localRotation = Quaternion.RotateTowards(rotationJoint.localRotation, Quaternion.LookRotation(targetPoint), Time.deltaTime * time_manager_script.time_Multiply * lookSpeed);

				_weapon.currentTarget = currentTarget;
				_weapon.trigger = _weapon.IsTargetInRange(currentTarget.damagePoint);
			}
			else
			{
				_weapon.trigger = false;
				rotationJoint.rotation = Quaternion.RotateTowards(rotationJoint.rotation, Quaternion.LookRotation(transform.forward), Time.deltaTime * time_manager_script.time_Multiply * returnSpeed);
			}
			yield return null;
		}
	}

	public override void WeaponFire(WeaponEquipPoint point, bool isFire)
	{
		base.WeaponFire(point, isFire);
		if (_weapon)
		{
			if (isFire)
			{
				_weapon.Fire();
			}
			else
			{
				_weapon.FireStop();
			}
		}
	}
}
