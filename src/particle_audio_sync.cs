using System.Collections.Generic;
using UnityEngine;

// Starts and stops a weapon's particle emission together with its audio, and passes the particles'
// hits up to the weapon (WeaponGun.OnParticleCollisionEvent).
[RequireComponent(typeof(ParticleSystem))]
public class particle_audio_sync : MonoBehaviour
{
	ParticleSystem particle;
	AudioSource audioSource;
	List<ParticleCollisionEvent> collisionEvents = new List<ParticleCollisionEvent>();

	public bool fire
	{
		set
		{
			Init();
			ParticleSystem.EmissionModule em = particle.emission;
			em.enabled = value;
			if (audioSource)
			{
				if (value && !audioSource.isPlaying)
					audioSource.Play();
				else if (!value)
					audioSource.Stop();
			}
		}
	}

	void Init()
	{
		if (particle == null)
		{
			particle = GetComponent<ParticleSystem>();
			audioSource = GetComponent<AudioSource>();
		}
	}

	void OnParticleCollision(GameObject other)
	{
		Init();
		int count = particle.GetCollisionEvents(other, collisionEvents);
		for (int i = 0; i < count; i++)
			SendMessageUpwards("OnParticleCollisionEvent", collisionEvents[i], SendMessageOptions.DontRequireReceiver);
	}
}
