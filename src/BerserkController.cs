/*
 * Gives an FSM-driven enemy a list of weapons cloned onto joints at Awake, then passes every fire,
 * stop and enable call on to all of them. Each setting whose joint is null is skipped both when
 * loading and when forwarding, so only instantiated weapons are touched.
 */
using UnityEngine;

public class BerserkController : FsmEnemyController
{
	[System.Serializable]
	public class WeaponSetting : Transform_Helper.AttachJoint
	{
		public weapon_controller_script weapon;
		[Tooltip("Weapon Mesh Prefab (Option)")]
		public GameObject weaponMeshPrefab;
	}

	public System.Collections.Generic.List<WeaponSetting> weaponSettings;

	private PrefabLoader prefabLoader;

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
				// Instantiate on a component returns the clone's component, so this overwrites the
				// prefab reference with the live weapon; running it twice would clone the clone.
				w.weapon = Instantiate(w.weapon, w.joint.position, w.joint.rotation, w.joint);
				w.weapon.owner = gameObject;
				if (w.weaponMeshPrefab)
				{
					var p = w.weapon.GetComponent<PrefabLoader>();
					if (p)
					{
						p.prefab = w.weaponMeshPrefab;
					}
				}
			}
		}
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
		// The point argument is not consulted: every jointed weapon fires or stops together.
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
		weaponSettings.ForEach(s =>
		{
			if (s.joint)
			{
				s.weapon.currentTarget = currentTarget;
				s.weapon.trigger = enable;
			}
		});
	}
}
