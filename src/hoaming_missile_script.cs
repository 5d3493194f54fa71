/*
 * A homing missile that flies forward at a fixed speed while turning toward a steering rotation.
 * It explodes on its first solid contact with anything but its owner, or when its flight time runs
 * out. While it holds a target, it re-aims each frame at the target's damage point with random
 * noise. It drops the lock for good when the target is gone, or, after a short start-up period,
 * when the target lies outside a cone that narrows as the missile closes in.
 */
using UnityEngine;

public class hoaming_missile_script : MonoBehaviour
{
	public GameObject owner;
	public damage_system_script targetT;
	private Vector3 tPos;
	public GameObject explosion;
	private bool isScopeout;
	private float timer;

	public Quaternion targetRotation;

	public float directionNoise = 1f;
	public float damageRate = 1f;
	public float velocity = 5f;
	public float aiming = 5f;
	public float minimunDistance = 1f;
	public float directionDelay = 0.02f;

	public float scopeRange = 20f;
	public float range = 100f;
	private float scopeInTime = 0.5f;

	private void OnTriggerEnter(Collider other)
	{
		if (!other.isTrigger && other.gameObject != this.owner)
		{
			damage_system_script component = other.GetComponent<damage_system_script>();
			if (component)
			{
				component.AddDamage(this.damageRate, this.owner);
			}
			this.DestroySelf();
		}
	}

	private void Start()
	{
		if (this.targetT)
		{
			this.tPos = this.targetT.damagePoint;
		}
		else
		{
			this.isScopeout = true;
		}
		// Lifetime is range divided by velocity, so the defaults of 100 and 5 give 20 seconds of
		// flight.
		this.timer = this.range / this.velocity;
	}

	private void Update()
	{
		if (!this.isScopeout)
		{
			if (this.targetT)
			{
				this.tPos = this.targetT.damagePoint;
			}
			else
			{
				this.isScopeout = true;
			}
			Vector3 vector = this.tPos - base.transform.position;
			float magnitude = vector.magnitude;
			vector += new Vector3(Random.Range(-this.directionNoise, this.directionNoise) * magnitude, Random.Range(-this.directionNoise, this.directionNoise) * magnitude, Random.Range(-this.directionNoise, this.directionNoise) * magnitude);
			Quaternion lookRotation = Quaternion.LookRotation(vector);
			float angle = Quaternion.Angle(base.transform.rotation, lookRotation);
			float maxAngle = 180f;
			if (magnitude < this.scopeRange)
			{
				// Inside scopeRange the allowed angle shrinks. At half the range, asin(0.5)/2π is
				// 1/12, which gives a rate of about 0.10 and a cone of about 18°; just inside the
				// full range, the rate is about 0.265, or about 48°.
				float scopeRate = Mathf.Asin(magnitude / this.scopeRange) / 6.2831855f * 0.98f + 0.02f;
				maxAngle *= scopeRate;
			}
			if (this.directionDelay > 0f)
			{
				// Until the delay runs out, the missile keeps steering toward the rotation it was
				// given at launch.
				this.directionDelay -= time_manager_script.deltaTime;
			}
			else
			{
				this.targetRotation = lookRotation;
			}
			// scopeInTime allows half a second during which a wide angle does not drop the lock.
			if (angle > maxAngle && this.scopeInTime <= 0f)
			{
				this.isScopeout = true;
			}
		}
		base.transform.rotation = Quaternion.Slerp(base.transform.rotation, this.targetRotation, time_manager_script.deltaTime * this.aiming);
		base.transform.position += base.transform.forward * time_manager_script.deltaTime * this.velocity;
		this.scopeInTime -= time_manager_script.deltaTime;
		this.timer -= time_manager_script.deltaTime;
		if (this.timer <= 0f)
		{
			this.DestroySelf();
		}
	}

	private void DestroySelf()
	{
		Object.Instantiate(this.explosion, base.transform.position, Quaternion.identity);
		Object.Destroy(base.gameObject);
	}
}
