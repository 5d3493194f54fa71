// Stand-in for Unity's particle collision module (UnityEngine): a playing, emitting particle system whose object takes
// OnParticleCollision sends its particles straight along its forward axis; each one hits the first solid collider ahead.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class ParticleCollision
	{
		static readonly Dictionary<ParticleSystem, float> s_Due = new Dictionary<ParticleSystem, float>();

		internal static void Step(float dt)
		{
			foreach (var ps in Object.All<ParticleSystem>().ToArray())
			{
				ps.collisionEvents.Clear();
				if (!ps || !ps.gameObject.activeInHierarchy || !ps.isPlaying || !ps.emissionEnabled || !Listens(ps.gameObject)) { s_Due.Remove(ps); continue; }
				s_Due.TryGetValue(ps, out float due);
				due += ps.rateOverTime.constant * dt;
				int count = (int)due;
				s_Due[ps] = due - count;
				if (count == 0 || !Physics.Raycast(ps.transform.position, ps.transform.forward, out RaycastHit hit, Mathf.Infinity, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore)) continue;
				for (int i = 0; i < count; i++) ps.collisionEvents.Add(new ParticleCollisionEvent(hit.point, hit.normal, hit.collider));
				ps.gameObject.SendMessage("OnParticleCollision", hit.collider.gameObject, SendMessageOptions.DontRequireReceiver);
			}
		}

		static bool Listens(GameObject go) => go.GetComponents<MonoBehaviour>().Any(m => m && m.GetType().GetMethod("OnParticleCollision",
			BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy) != null);
	}
}
