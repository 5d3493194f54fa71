// Stand-in for Unity's audio (UnityEngine, UnityEngine.Audio): sources, clips and mixers keep their values; nothing is heard.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
	public enum FFTWindow { BlackmanHarris }

	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public AudioMixerGroup outputAudioMixerGroup { get; set; }
		bool playing;
		float startTime, pausedTime;

		static float Now => Time.realtimeSinceStartup;
		float Elapsed => (Now - startTime) * Mathf.Abs(pitch);

		public bool isPlaying => playing && clip != null && (loop || Elapsed < clip.length);

		public float time
		{
			get => playing ? (loop && clip != null && clip.length > 0 ? Elapsed % clip.length : Elapsed) : pausedTime;
			set { pausedTime = value; startTime = Now - value; }
		}

		internal override void OnComponentAdded() { if (playOnAwake && clip != null) Play(); }

		public void Play() { startTime = Now - pausedTime; pausedTime = 0; playing = true; }
		public void Stop() { playing = false; pausedTime = 0; }
		/// <summary>
		/// PlayOneShot and PlayClipAtPoint do nothing, and GetSpectrumData always gives zeros,
		/// where Unity plays the clip and fills real spectrum values.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
		public void GetSpectrumData(float[] samples, int channel, FFTWindow window) => System.Array.Clear(samples, 0, samples.Length);
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f) { }
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object { }

	public class AudioMixerSnapshot : Object
	{
		public AudioMixer audioMixer { get; set; }
		/// <summary>
		/// The snapshot is applied at once and timeToReach is ignored, unlike Unity's gradual
		/// transition.
		/// </summary>
		public void TransitionTo(float timeToReach) { if (audioMixer) audioMixer.currentSnapshot = this; }
	}

	public class AudioMixer : Object
	{
		public Dictionary<string, float> exposedValues = new Dictionary<string, float>();
		public AudioMixerSnapshot currentSnapshot;
		public bool SetFloat(string name, float value) { exposedValues[name] = value; return true; }
		public bool GetFloat(string name, out float value) => exposedValues.TryGetValue(name, out value);
	}
}
