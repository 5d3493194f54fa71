// Stand-in for Unity's particle system (UnityEngine): play state and module values are stored; no particle is simulated.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct ParticleCollisionEvent
	{
		internal Vector3 m_Intersection, m_Normal;
		internal Component m_ColliderComponent;
		internal ParticleCollisionEvent(Vector3 intersection, Vector3 normal, Component colliderComponent)
		{
			m_Intersection = intersection; m_Normal = normal; m_ColliderComponent = colliderComponent;
		}
		public Vector3 intersection => m_Intersection;
		public Vector3 normal => m_Normal;
		public Component colliderComponent => m_ColliderComponent;
	}

	public class ParticleSystem : Component
	{
		public struct MinMaxCurve
		{
			public float constant;
			public MinMaxCurve(float constant) { this.constant = constant; }
			public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
		}

		public struct MainModule
		{
			readonly ParticleSystem ps;
			internal MainModule(ParticleSystem ps) { this.ps = ps; }
			public MinMaxCurve startLifetime { get => ps.startLifetime; set => ps.startLifetime = value; }
		}

		public struct EmissionModule
		{
			readonly ParticleSystem ps;
			internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
			public bool enabled { get => ps.emissionEnabled; set => ps.emissionEnabled = value; }
			public MinMaxCurve rateOverTime { get => ps.rateOverTime; set => ps.rateOverTime = value; }
		}

		public float duration = 5f;
		public bool loop = true;
		public bool playOnAwake = true;
		public MinMaxCurve startLifetime = 5f;
		public bool emissionEnabled = true;
		public MinMaxCurve rateOverTime = 10f;
		internal List<ParticleCollisionEvent> collisionEvents = new List<ParticleCollisionEvent>();
		bool playing, paused;
		float playTime, pausedElapsed;

		public MainModule main => new MainModule(this);
		public EmissionModule emission => new EmissionModule(this);

		/// <summary>
		/// A paused system still counts as playing here, while Unity's isPlaying is false during a
		/// pause and isPaused is true.
		/// </summary>
		public bool isPlaying => playing && (paused || loop || Time.time - playTime < duration + startLifetime.constant);

		internal override void OnComponentAdded() { if (playOnAwake) Play(); }

		public void Play()
		{
			playTime = Time.time - (paused ? pausedElapsed : 0f);
			playing = true; paused = false;
		}
		public void Pause() { if (isPlaying && !paused) { paused = true; pausedElapsed = Time.time - playTime; } }
		public void Stop() { playing = false; paused = false; }

		public int GetCollisionEvents(GameObject go, List<ParticleCollisionEvent> collisionEvents)
		{
			collisionEvents.Clear();
			foreach (var e in this.collisionEvents)
				if (e.colliderComponent && e.colliderComponent.gameObject == go) collisionEvents.Add(e);
			return collisionEvents.Count;
		}
	}
}
