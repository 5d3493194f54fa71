// Stand-in for Unity's animation (UnityEngine): Animator as a parameter store whose current state the host sets.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

	[System.Serializable]
	public class AnimatorControllerParameter
	{
		public string name = "";
		public AnimatorControllerParameterType type;
		public float defaultFloat;
		public int defaultInt;
		public bool defaultBool;
		public int nameHash => Animator.StringToHash(name);
	}

	public struct AnimatorStateInfo
	{
		internal string m_Name;
		internal int m_Hash;
		public int fullPathHash => m_Name == null ? m_Hash : Animator.StringToHash(FullPath(m_Name));
		public int shortNameHash => m_Name == null ? m_Hash : Animator.StringToHash(ShortName(m_Name));
		public bool IsName(string name) => m_Name != null && (name == FullPath(m_Name) || name == ShortName(m_Name));
		static string FullPath(string n) => n.Contains('.') ? n : "Base Layer." + n;
		static string ShortName(string n) => n.Substring(n.IndexOf('.') + 1);
	}

	public class RuntimeAnimatorController : Object { }

	public class AnimatorOverrideController : RuntimeAnimatorController { }

	public class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	public class Animator : Behaviour
	{
		static readonly Dictionary<int, string> hashNames = new Dictionary<int, string>();
		static uint[] crcTable;

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public List<AnimatorControllerParameter> parameters = new List<AnimatorControllerParameter>();
		public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
		public List<float> layerWeights = new List<float> { 1f };
		AnimatorStateInfo state;

		public static int StringToHash(string name)
		{
			if (crcTable == null)
			{
				var t = new uint[256];
				for (uint i = 0; i < 256; i++) { uint c = i; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; t[i] = c; }
				crcTable = t;
			}
			uint crc = 0xFFFFFFFFu;
			foreach (char ch in name ?? "") crc = crcTable[(crc ^ (byte)ch) & 0xFF] ^ (crc >> 8);
			int hash = (int)(crc ^ 0xFFFFFFFFu);
			lock (hashNames) hashNames[hash] = name;
			return hash;
		}

		/// <summary>
		/// Setting a parameter that does not exist adds it here, named by the remembered string or
		/// the hash as text, where Unity logs a warning and changes nothing; reading a missing
		/// parameter gives the type's default.
		/// </summary>
		AnimatorControllerParameter Param(int hash, AnimatorControllerParameterType type, bool create)
		{
			var p = parameters.Find(x => x.nameHash == hash);
			if (p == null && create)
			{
				string name;
				lock (hashNames) hashNames.TryGetValue(hash, out name);
				p = new AnimatorControllerParameter { name = name ?? hash.ToString(), type = type };
				parameters.Add(p);
			}
			return p;
		}

		public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
		public void SetBool(int id, bool value) => Param(id, AnimatorControllerParameterType.Bool, true).defaultBool = value;
		public void SetTrigger(string name) => SetTrigger(StringToHash(name));
		public void SetTrigger(int id) => Param(id, AnimatorControllerParameterType.Trigger, true).defaultBool = true;
		public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
		public void SetFloat(int id, float value) => Param(id, AnimatorControllerParameterType.Float, true).defaultFloat = value;
		public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);
		public void SetInteger(int id, int value) => Param(id, AnimatorControllerParameterType.Int, true).defaultInt = value;
		public bool GetBool(int id) => Param(id, 0, false)?.defaultBool ?? false;
		public float GetFloat(string name) => GetFloat(StringToHash(name));
		public float GetFloat(int id) => Param(id, 0, false)?.defaultFloat ?? 0f;
		public int GetInteger(int id) => Param(id, 0, false)?.defaultInt ?? 0;

		public int parameterCount => parameters.Count;
		public AnimatorControllerParameter GetParameter(int index) => parameters[index];

		public int layerCount => layerWeights.Count;
		public void SetLayerWeight(int layerIndex, float weight)
		{
			while (layerWeights.Count <= layerIndex) layerWeights.Add(0f);
			layerWeights[layerIndex] = weight;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => state;

		/// <summary>
		/// The layer argument is ignored and the single shared state switches at once, calling
		/// OnStateExit and OnStateEnter with layer 0 before Play returns; in Unity the change and
		/// these callbacks come with the animator's next update.
		/// </summary>
		public void Play(int stateNameHash, int layer = -1)
		{
			string name;
			lock (hashNames) hashNames.TryGetValue(stateNameHash, out name);
			ChangeState(name, stateNameHash);
		}

		public void SetState(string stateName) => ChangeState(stateName, StringToHash(stateName));

		void ChangeState(string name, int hash)
		{
			var old = state;
			if (old.m_Hash == hash && old.m_Name == name) return;
			if (old.m_Name != null || old.m_Hash != 0) foreach (var b in behaviours) if (b) b.OnStateExit(this, old, 0);
			state = new AnimatorStateInfo { m_Name = name, m_Hash = hash };
			foreach (var b in behaviours) if (b) b.OnStateEnter(this, state, 0);
		}
	}
}
