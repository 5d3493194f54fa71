/*
 * A spinning pickup. When an object on the player layer touches its trigger, the pickup replaces
 * that mech's chosen arm weapons with new instances of its prefab, then hides itself and comes
 * back after three seconds. Hiding turns off the first child's renderer, the capsule collider and
 * the emission of the child particle systems, and the delayed coroutine turns them all back on.
 */
using UnityEngine;
using System.Collections;

public class collectable_weapon_script : MonoBehaviour
{
	public LayerMask plyLayer;
	private int plyLayerInt;

	public GameObject weaponPrefab;
	private GameObject weaponVis;

	public bool setL;
	public bool setR;

	// Use this for initialization
	private void Start()
	{
		// Converts the mask to a layer index with log base 2, so a single-bit mask such as 256
		// gives layer 8. A mask with several bits set gives only the index of its highest bit.
		this.plyLayerInt = (int)Mathf.Log((float)this.plyLayer.value, 2f);
		this.weaponVis = base.gameObject.transform.GetChild(0).gameObject;
		this.childParticles = GetComponentsInChildren<ParticleSystem>();
	}
	
	// Update is called once per frame
	private void Update()
	{
		base.transform.Rotate(Vector3.up * 50f * Time.deltaTime * time_manager_script.time_Multiply);
	}

	private IEnumerator waitToActive(float sec)
	{
		// WaitForSeconds counts Unity's scaled time.
		yield return new WaitForSeconds(sec);
		this.weaponVis.GetComponent<Renderer>().enabled = true;
		base.GetComponent<CapsuleCollider>().enabled = true;
		this.ParticleEmit(true);
	}

	private void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.layer == this.plyLayerInt)
		{
			// The pickup is hidden and its collider turned off before the weapons are swapped, and
			// its return is scheduled for 3 seconds later.
			this.DeactivateItem();
			// The weapon replaces the one on each chosen arm, handed on as the mech's assembler hands a built weapon,
			// and takes the mech's weapon damage.
			character_controller_script mech = other.GetComponentInParent<character_controller_script>();
			CharacterMechController body = mech.mechController;
			if (setL) { Destroy(mech.GetWeapon(WeaponEquipPoint.leftArm).gameObject); body.chrAssembler.actionLWeaponLoaded(Instantiate(weaponPrefab, body.chestLJoint).transform); }
			if (setR) { Destroy(mech.GetWeapon(WeaponEquipPoint.rightArm).gameObject); body.chrAssembler.actionRWeaponLoaded(Instantiate(weaponPrefab, body.chestRJoint).transform); }
			// DontRequireReceiver means no error is raised when no component handles the message.
			mech.SendMessage("OnUpdateParameter", null, SendMessageOptions.DontRequireReceiver);
		}
	}

	private void DeactivateItem()
	{
		this.weaponVis.GetComponent<Renderer>().enabled = false;
		base.GetComponent<CapsuleCollider>().enabled = false;
		this.ParticleEmit(false);
		base.StartCoroutine(this.waitToActive(3f));
	}

	// 粒子の表示
	void ParticleEmit(bool v)
	{
		if (v == true)
		{
			for (int i = 0; i < childParticles.Length; i++)
			{
				ParticleSystem.EmissionModule em = childParticles[i].emission;
				em.enabled = true;
			}
		}
		else if (v == false)
		{
			for (int i = 0; i < childParticles.Length; i++)
			{
				ParticleSystem.EmissionModule em = childParticles[i].emission;
				em.enabled = false;
			}
		}
	}

	private ParticleSystem[] childParticles;
}
