/*
 * A missile launcher. While the trigger is held and it is not reloading, it fires one homing
 * missile each time the accumulated time passes fireRate. With reload on, it pauses for reloadTime
 * after every shotsInChamber shots. Each missile starts at a random joint, or at this transform
 * when there are none, and receives its owner, target, damage, range and steering rotation.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class WeaponLauncher : WeaponBase
{
	public GameObject weaponMissile;
	public bool         reload;
	public bool         upVector;
	public List<Transform> missileJoints;

	public int          shotsInChamber = 3;
	public float        reloadTime = 3f;

	private float       timer;
	private bool        reloading;
	private float       reloadingTime;
	private int         countChamber;

	public override WeaponType weaponType
	{
		get { return WeaponType.launcher; }
	}

	public override void FireUpdate()
	{
		if (!reloading)
		{
			this.timer += time_manager_script.deltaTime;
			this.FireLauncher();
		}
		else
		{
			this.reloadingTime += time_manager_script.deltaTime;
			if (this.reloadingTime >= this.reloadTime)
			{
				this.reloadingTime = 0f;
				this.reloading = false;
			}
		}
	}

	public override bool IsRunning()
	{
		// Returning false while reloading lets the WeaponBase slowdown wear off during a reload.
		return isFire && !this.reloading;
	}

	void FireLauncher()
	{
		// With fireRate 0.5, shotsInChamber 3 and reloadTime 3, the launcher fires three shots
		// about 0.5 s apart, then reloads for 3 s. With reload off, the chamber count only grows.
		if (this.timer > this.fireRate && isFire && !this.reloading)
		{
			this.Fire();
			this.countChamber++;
			this.timer = 0f;
			if (this.reload && this.countChamber >= this.shotsInChamber)
			{
				this.FireStop();
				this.countChamber = 0;
				this.reloading = true;
			}
		}
		else if(!isFire)
		{
			this.FireStop();
		}
	}
	
	public override void Fire()
    {
        base.Fire();
        Transform origin = base.transform;

        if (missileJoints.Count > 0)
        {
            origin = missileJoints[UnityEngine.Random.Range(0, missileJoints.Count)];
        }

        Quaternion rotation = origin.rotation;
        if (upVector)
        {
            // This steering rotation faces the joint's up axis. The missile still spawns with the
            // joint's own rotation and turns toward it.
            rotation = Quaternion.LookRotation(origin.up, origin.up);
        }
        ParticleEmit(true);

        GameObject missile = UnityEngine.Object.Instantiate<GameObject>(this.weaponMissile, origin.position, origin.rotation);
        missile.GetComponent<hoaming_missile_script>().owner = _weaponController.owner;
		missile.GetComponent<hoaming_missile_script>().targetT = this.currentTarget;
		missile.GetComponent<hoaming_missile_script>().damageRate = this.damageRate;
		missile.GetComponent<hoaming_missile_script>().range = this.range;
		missile.GetComponent<hoaming_missile_script>().targetRotation = rotation;
        if (this.weaponFiresAudio.Length > 0) {
            // Plays a random clip at the weapon's position with a random volume between 3.75 and
            // 6.5.
            AudioSource.PlayClipAtPoint(this.weaponFiresAudio[UnityEngine.Random.Range(0, this.weaponFiresAudio.Length)], base.transform.position, UnityEngine.Random.Range(3.75f, 6.5f));
        }
    }

	public override void FireStop()
    {
        if (!_isPerticleEnabled)
        {
            return;
        }
        base.FireStop();

        this.ParticleEmit(false);
    }
}
