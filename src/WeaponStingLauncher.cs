/*
 * While the trigger is held, fires a sideways row of homing missiles ahead of the weapon every
 * fireRate seconds, with their aim noise lowered by accuracyBoost.
 */
using UnityEngine;

public class WeaponStingLauncher : WeaponBase
{
	public GameObject weaponMissile;

	[HideInInspector]
	public float timer = 0;

	public int fireAmount = 1;
	private float fireplacem = 1f;
	public float accuracyBoost = 0f;

	public override WeaponType weaponType
	{
		get { return WeaponType.stingLauncher; }
	}

	public override bool IsRunning()
	{
		// True only when the timer is exactly 0, which is right after a shot or before any time
		// has built up.
		return isFire && timer == 0;
	}

	public override void FireUpdate()
	{
		if (isFire)
		{
			// The timer counts only while the trigger is held, and it keeps its value when the
			// trigger is released.
			this.timer += time_manager_script.deltaTime;
			if (this.timer >= this.fireRate)
			{
				this.Fire();
				this.timer = 0;
			}
		}
	}

	public override void Fire()
    {
        base.Fire();
        for (int i = 0; i < this.fireAmount; i++)
        {
            // Each missile starts 5 units ahead, shifted sideways by (i − fireAmount/2) units;
            // with fireAmount 3 the shifts are −1.5, −0.5 and 0.5.
            GameObject missile = UnityEngine.Object.Instantiate<GameObject>(this.weaponMissile, base.transform.position + base.transform.forward * 5f + base.transform.right * (-this.fireAmount * this.fireplacem * 0.5f) + base.transform.right * this.fireplacem * i, base.transform.rotation);
            // Lowers the prefab's noise by a hundredth of accuracyBoost, clamped at 0; noise 1
            // with a boost of 50 gives 0.5.
            float noise = missile.GetComponent<hoaming_missile_script>().directionNoise - this.accuracyBoost * 0.01f;
            if (noise < 0f)
            {
                noise = 0f;
            }
            missile.GetComponent<hoaming_missile_script>().directionNoise = noise;
            missile.GetComponent<hoaming_missile_script>().targetT = this.currentTarget;
            missile.GetComponent<hoaming_missile_script>().owner = _weaponController.owner;
            missile.GetComponent<hoaming_missile_script>().range = this.range;
            missile.GetComponent<hoaming_missile_script>().damageRate = this.damageRate;
            missile.GetComponent<hoaming_missile_script>().targetRotation = missile.transform.rotation;
        }
    }
}
