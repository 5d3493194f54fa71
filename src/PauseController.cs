/*
 * Freezes everything under this GameObject and later restores it. On pause, Make(false) records
 * the enabled behaviours (apart from ignoreCompoments), each rigidbody's velocities, the playing
 * particle systems and the enabled animators. It then disables, sleeps or pauses them. On resume,
 * Make(true) restores only what was recorded and then empties the lists. Pause keeps the two calls
 * strictly alternating.
 */
using System.Collections.Generic;

using UnityEngine;

public class PauseController : MonoBehaviour
{
	/// <summary>
	/// Motion of one rigidbody captured at pause time, so resume can give it back the linear and
	/// angular velocity it had.
	/// </summary>
	public class RigidbodyData
	{
		public Vector3 velocity;
		public Vector3 angularVeloccity;

		public Rigidbody body;
	}

	public bool isPause;
	/// <summary>
	/// Behaviours in this list keep running during a pause. Matching is by reference, so it must
	/// hold the exact component instances.
	/// </summary>
	public List<MonoBehaviour> ignoreCompoments = new List<MonoBehaviour>();

	private List<MonoBehaviour> activeMonos = new List<MonoBehaviour>();
	private List<RigidbodyData> activeBodys = new List<RigidbodyData>();
	private List<ParticleSystem> activeParticles = new List<ParticleSystem>();
	private List<Animator> activeAnimators = new List<Animator>();

	public void Pause(bool pause)
	{
		// Repeated calls with the same value do nothing, so a second pause cannot overwrite the
		// recorded lists.
		if (isPause != pause)
		{
			Make(!pause);

			isPause = pause;
		}
	}
	void Make(bool enable)
	{
		if (!enable)
		{
			// GetComponentsInChildren also returns components on this GameObject itself, so the
			// controller disables itself unless it is listed in ignoreCompoments; Pause can still
			// be called on a disabled behaviour.
			MonoBehaviour[] childs = GetComponentsInChildren<MonoBehaviour>();
			System.Array.ForEach(childs, mono =>
			{
				if (mono && mono.enabled)
				{
					bool isIgnore = ignoreCompoments.Exists(comp => comp == mono);
					if (!isIgnore)
						activeMonos.Add(mono);
				}
			});

			Rigidbody[] bodys = GetComponentsInChildren<Rigidbody>();
			// Every rigidbody is recorded, sleeping or not, so on resume each one is woken.
			System.Array.ForEach(bodys, body =>
			{
				RigidbodyData data = new RigidbodyData();
				data.body = body;
				data.velocity = body.velocity;
				data.angularVeloccity = body.angularVelocity;
				
				activeBodys.Add(data);
			});

			// Only playing particles and enabled animators are recorded, so resuming does not start
			// what was stopped.
			activeParticles.AddRange(System.Array.FindAll(GetComponentsInChildren<ParticleSystem>(), p => p.isPlaying));
			activeAnimators.AddRange(System.Array.FindAll(GetComponentsInChildren<Animator>(), a => a.enabled));
		}

		// Applies the recorded state in both directions: enable=false switches things off right
		// after recording, and enable=true switches the same objects back on.
		if (activeMonos != null)
		{
			activeMonos.ForEach(mono =>
			{
				if (mono)
				{
					mono.enabled = enable;
				}
			});

			activeBodys.ForEach(data =>
			{
				if (enable)
				{
					// WakeUp runs before the saved velocities are written back, so the body
					// resumes its motion instead of staying asleep.
					data.body.WakeUp();
					data.body.velocity = data.velocity;
					data.body.angularVelocity = data.angularVeloccity;
				}
				else
				{
					data.body.Sleep();
				}
			});

			activeParticles.ForEach(particle =>
			{
				if (enable)
				{
					particle.Play();
				}
				else
				{
					particle.Pause();
				}
			});

			activeAnimators.ForEach(animator =>
			{
				if(enable)
				{
					animator.enabled = true;
				}
				else
				{
					animator.enabled = false;
				}
			});

			// Lists are cleared only on resume, so the set captured at pause is exactly the set
			// restored.
			if (enable)
			{
				activeMonos.Clear();
				activeBodys.Clear();
				activeParticles.Clear();
				activeAnimators.Clear();
			}
		}
	}
}
