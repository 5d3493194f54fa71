/*
 * Runs a timed day-night cycle from one kept instance: a coroutine steps lerpTime, and
 * DayLightLapse pushes it to the Animator "Blend" parameter along with the stored ambient, fog and
 * sky-blend values. Start swaps globalSky for a runtime copy, so the SetFloat calls leave the
 * original material untouched. Loading a spawn point in world_build_script also reapplies the
 * values.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class camLight_setup_script : MonoBehaviour {
	public static camLight_setup_script instance;
	public Color ambientColor;
	public Color fogColor;
	public Animator lightAnim;
	public Material globalSky;
	[Range(0,1)]public float morningBlend;
	[Range(0,1)]public float evenningBlend;
	[Range(0,1)]public float nightBlend;
	public float fadeTime = 1f;
	public float lerpTime = 0.5f;
	public float updateTime = 10f;

	void Awake () {
		// singleton object
		if (instance) {
			GameObject.Destroy (this.gameObject);
			return;
		}
		instance = this;
	}

	// Use this for initialization
	void Start () {
		if (world_build_script.instance) {
			world_build_script.instance.actionLoadSpawnPoint += (Transform pos) => {
				DayLightLapse ();
			};
		}
		var skyInstance = new Material (globalSky.shader);
		skyInstance.CopyPropertiesFromMaterial (globalSky);
		globalSky = skyInstance;
		RenderSettings.skybox = globalSky;
		StartCoroutine (UpdateLight ());
	}

	public void DayLightLapse(){
		lightAnim.SetFloat ("Blend", lerpTime);
		RenderSettings.ambientLight = ambientColor;
		RenderSettings.fogColor = fogColor;
		globalSky.SetFloat ("_MorningBlend", morningBlend);
		globalSky.SetFloat ("_EvenningBlend", evenningBlend);
		globalSky.SetFloat ("_NightBlend", nightBlend);
	}

	IEnumerator UpdateLight(){
		yield return null; 
		while (true) {
			// With updateTime 10 and fadeTime 1, lerpTime rises by 0.1 every 10 real seconds and
			// wraps to 0 once it passes 1.
			lerpTime += updateTime * (fadeTime * 0.01f);
			if (lerpTime>1f) {
				lerpTime = 0;
			}
			DayLightLapse ();
			if (fadeTime==0) { yield break; }
			yield return new WaitForSecondsRealtime (updateTime);
		}
	}
}
