/*
 * Builds a gun rig: weapons are cloned onto joints, and each jointed rotation setting gets a
 * CharacterJointAnimation. One coroutine then turns all joints toward the target and holds every
 * weapon's trigger while attacking. When isWeaponEnabled is off or there is no attack, joints
 * rotate back and triggers are released. Settings with a null joint are skipped throughout.
 */
using UnityEngine;
using System.Collections;

public class TurretController : FsmEnemyController
{
    [System.Serializable]
    public class WeaponSetting : Transform_Helper.AttachJoint
    {
        [Tooltip("Weapon Prefab")]
        public weapon_controller_script weapon;
        [Tooltip("Weapon Mesh Prefab (Option)")]
        public GameObject weaponMeshPrefab;
    }

	[System.Serializable]
	public class RotationSetting : Transform_Helper.AttachJoint
	{
		/// <summary>
		/// Per-component weights removed from the aim direction; a 1 on an axis drops that
		/// component of the direction.
		/// </summary>
		public Vector3 axis;
		public float speed = 100;
		public float maxAngle = 180;

		[System.NonSerialized]
		public CharacterJointAnimation jointAnimation;

		/// <summary>
		/// When false, axis is ignored and the joint aims along the full direction.
		/// </summary>
		public bool isAxisRotation = true;
	}

	public System.Collections.Generic.List<WeaponSetting> weaponSettings;
	public System.Collections.Generic.List<RotationSetting> rotationSettings;

    private PrefabLoader prefabLoader;

    public bool isWeaponEnabled = true;

    public override void Awake()
    {
        base.Awake();
        LoadWeapons();
    }

    void LoadWeapons()
    {
        foreach (var w in weaponSettings)
        {
            if (w.joint)
            {
                // Overwrites the prefab reference with the clone, so later loops act on the live
                // weapon; entries without a joint keep the prefab.
                w.weapon = Instantiate(w.weapon, w.joint.position, w.joint.rotation, w.joint);
                w.weapon.owner = gameObject;
                if (w.weaponMeshPrefab)
                {
                    var p = w.weapon.GetComponent<PrefabLoader>();
                    if (p)
                    {
                        // A weapon without a PrefabLoader keeps its own mesh, and weaponMeshPrefab
                        // is ignored.
                        p.prefab = w.weaponMeshPrefab;
                    }
                }
            }
        }
        rotationSettings.ForEach(s =>
        {
            if (s.joint)
            {
                s.jointAnimation = gameObject.AddComponent<CharacterJointAnimation>();
                s.jointAnimation.joint = s.joint;
                s.jointAnimation.maxAngle = s.maxAngle;
            }
        });
        // The aiming coroutine runs for the object's lifetime and starts on every copy, host or
        // client.
        StartCoroutine(UpdateWeapon());
    }

	public override void OnMasterClientSwitched()
    {
        base.OnMasterClientSwitched();
        // The network's switch message reaches every client; only the new host takes the weapons.
        if (isNetworkClient) return;
        weaponSettings.ForEach(s =>
        {
            if (s.joint)
            {
                SetLocalWeapon(s.weapon);
            }
        });
    }

    public override void WeaponFire(WeaponEquipPoint point, bool isFire)
    {
        base.WeaponFire(point, isFire);
        weaponSettings.ForEach(s =>
        {
            if (s.joint)
            {
                if (isFire)
                {
                    s.weapon.Fire(); ;
                }
                else
                {
                    s.weapon.FireStop();
                }
            }
        });
    }

	public override void WeaponEnabled(WeaponEquipPoint point, bool enable)
	{
		base.WeaponEnabled(point, enable);
        // Gates the aiming coroutine; the point argument is not consulted.
        isWeaponEnabled = enable;
		weaponSettings.ForEach(s =>
		{
            if (s.joint)
            {
                s.weapon.currentTarget = currentTarget;
            }
		});
	}

    public override weapon_controller_script GetWeapon(WeaponEquipPoint point)
    {
        if (weaponSettings.Count > 0)
        {
            // Always the first entry's weapon, whatever the point.
            return weaponSettings[0].weapon;
        }
        return null;
    }

	IEnumerator UpdateWeapon()
	{
		while (true)
		{
            if (isWeaponEnabled && IsAttack())
			{
				Vector3 targetPoint = currentTarget.damagePoint;
				Vector3 center = damageSystem.damagePoint;
				rotationSettings.ForEach(s =>
				{
                    if (s.joint)
                    {
                        var mat = s.joint.parent;
                        // Direction from this enemy's damage point to the target's, in the joint
                        // parent's space.
                        var dir = mat.InverseTransformDirection(targetPoint - center);
                        if (s.isAxisRotation)
                        {
                            // With axis (0,1,0), a direction (3,4,5) becomes (3,0,5), so the joint
                            // only turns about the parent's vertical axis; an axis value of 0.5
                            // would halve that component instead.
                            dir.x -= dir.x * s.axis.x;
                            dir.y -= dir.y * s.axis.y;
                            dir.z -= dir.z * s.axis.z;
                            s.jointAnimation.RotateTarget(Quaternion.LookRotation(dir), s.speed);
                        }
                        else
                        {
                            s.jointAnimation.RotateTarget(Quaternion.LookRotation(dir), s.speed);
                        }
                    }
				});
                weaponSettings.ForEach(s =>
                {
                    if (s.joint)
                    {
                        s.weapon.currentTarget = currentTarget;
                        // The trigger is held on every frame of an attack; no range check is made
                        // here.
                        s.weapon.trigger = true;
                    }
                });
            }
            else
            {
				rotationSettings.ForEach(s =>
				{
                    if (s.joint)
                    {
                        // Each joint returns at its own speed.
                        s.jointAnimation.RotateBack(s.speed);
                    }
				});
                weaponSettings.ForEach(s =>
                {
                    if (s.joint)
                    {
                        s.weapon.trigger = false;
                    }
                });
			}
			yield return null;
		}
    }
}
