/*
 * Splits one camera's view into foreground, midground and background child cameras, cloned from
 * prefabs in Awake. Each child gets its own clip range, culling mask and clear flags from the
 * serialized settings. The host Camera is disabled and only lends its depth and field of view. The
 * children sit at that depth, 0.1 below it and 0.2 below it, so the background draws first and the
 * foreground last. LateUpdate copies the host's field of view to all three every frame, and
 * FreezeCamera and UnFreezeCamera blank and restore their culling masks.
 */
using UnityEngine;
using UnityEngine.UI;

public class camera_setup_script : MonoBehaviour {
	public static camera_setup_script instance;
	public GameObject cam_forePrefab;
	public GameObject cam_midPrefab;
	public GameObject cam_farPrefab;
	/// <summary>
	/// Overwritten in Awake with the host camera's depth before the children are placed relative to
	/// it.
	/// </summary>
	public float DEPTH = -1;
	public CamForeSetting camForeSetting = new CamForeSetting ();
	public CamMidSetting camMidSetting = new CamMidSetting ();
	public CamFarSetting camFarSetting = new CamFarSetting ();

	[System.Serializable]
	public class CamForeSetting{
		public float nearClip;
		public float farClip;
		public LayerMask cullMasks;
		public CameraClearFlags flags;
	}
	[System.Serializable]
	public class CamMidSetting{
		public float nearClip;
		public float farClip;
		public LayerMask cullMasks;
		public CameraClearFlags flags;
	}
	[System.Serializable]
	public class CamFarSetting{
		public float nearClip;
		public float farClip;
		public LayerMask cullMasks;
		public CameraClearFlags flags;
	}

	// Use this for initialization
	void Awake () {
		// singleton object
		if (instance) {
			GameObject.Destroy (this.gameObject);
			return;
		}
		instance = this;
		this.GetComponent<Camera>().enabled = false;
		// Example: a host depth of 0 gives foreground 0, midground -0.1 and background -0.2.
		DEPTH = this.GetComponent<Camera>().depth;
		CreateCam ();
	}

	void Start(){
	}

	void CreateCam(){
		// The prefab field is replaced by its scene instance, which later methods use, so
		// CreateCam must run only once or it would clone the clone.
		cam_forePrefab = Instantiate (cam_forePrefab) as GameObject;
		// Only the foreground camera is tagged MainCamera, so Camera.main returns it.
		cam_forePrefab.tag = "MainCamera";
		cam_forePrefab.name = "ForeGround Camera";
		cam_forePrefab.transform.parent = this.transform;
		cam_forePrefab.transform.localPosition = Vector3.zero;
		cam_forePrefab.transform.localRotation = Quaternion.identity;
		cam_forePrefab.GetComponent<Camera>().nearClipPlane = camForeSetting.nearClip;
		cam_forePrefab.GetComponent<Camera>().farClipPlane = camForeSetting.farClip;
		cam_forePrefab.GetComponent<Camera>().cullingMask = camForeSetting.cullMasks;
		cam_forePrefab.GetComponent<Camera>().clearFlags = camForeSetting.flags;
		cam_forePrefab.GetComponent<Camera>().fieldOfView = this.GetComponent<Camera>().fieldOfView;
		cam_forePrefab.GetComponent<Camera>().depth = DEPTH;
		// Only the foreground camera renders a depth texture.
		cam_forePrefab.GetComponent<Camera>().depthTextureMode = DepthTextureMode.Depth;

		cam_midPrefab = Instantiate (cam_midPrefab) as GameObject;
		cam_midPrefab.name = "MidGround Camera";
		cam_midPrefab.transform.parent = this.transform;
		cam_midPrefab.transform.localPosition = Vector3.zero;
		cam_midPrefab.transform.localRotation = Quaternion.identity;
		cam_midPrefab.GetComponent<Camera>().nearClipPlane = camMidSetting.nearClip;
		cam_midPrefab.GetComponent<Camera>().farClipPlane = camMidSetting.farClip;
		cam_midPrefab.GetComponent<Camera>().cullingMask = camMidSetting.cullMasks;
		cam_midPrefab.GetComponent<Camera>().clearFlags = camMidSetting.flags;
		cam_midPrefab.GetComponent<Camera>().fieldOfView = this.GetComponent<Camera>().fieldOfView;
		cam_midPrefab.GetComponent<Camera>().depth = DEPTH-0.1f;

		cam_farPrefab = Instantiate (cam_farPrefab) as GameObject;
		cam_farPrefab.name = "BackGround Camera";
		cam_farPrefab.transform.parent = this.transform;
		cam_farPrefab.transform.localPosition = Vector3.zero;
		cam_farPrefab.transform.localRotation = Quaternion.identity;
		cam_farPrefab.GetComponent<Camera>().nearClipPlane = camFarSetting.nearClip;
		cam_farPrefab.GetComponent<Camera>().farClipPlane = camFarSetting.farClip;
		cam_farPrefab.GetComponent<Camera>().cullingMask = camFarSetting.cullMasks;
		cam_farPrefab.GetComponent<Camera>().clearFlags = camFarSetting.flags;
		cam_farPrefab.GetComponent<Camera>().fieldOfView = this.GetComponent<Camera>().fieldOfView;
		cam_farPrefab.GetComponent<Camera>().depth = DEPTH-0.2f;
	}

	void LateUpdate(){
		// Done in LateUpdate so that field-of-view changes made to the host in any Update appear
		// in the same frame.
		cam_forePrefab.GetComponent<Camera> ().fieldOfView = this.GetComponent<Camera> ().fieldOfView;
		cam_midPrefab.GetComponent<Camera> ().fieldOfView = this.GetComponent<Camera> ().fieldOfView;
		cam_farPrefab.GetComponent<Camera> ().fieldOfView = this.GetComponent<Camera> ().fieldOfView;
	}

	public void FreezeCamera(){
		// A mask of 0 excludes every layer, so the cameras render nothing but their clear step.
		cam_forePrefab.GetComponent<Camera>().cullingMask = 0;
		cam_midPrefab.GetComponent<Camera>().cullingMask = 0;
		cam_farPrefab.GetComponent<Camera>().cullingMask = 0;
	}

	public void UnFreezeCamera(){
		// The masks are read back from the settings, so editing those fields while frozen changes
		// what returns.
		cam_forePrefab.GetComponent<Camera>().cullingMask = camForeSetting.cullMasks;
		cam_midPrefab.GetComponent<Camera>().cullingMask = camMidSetting.cullMasks;
		cam_farPrefab.GetComponent<Camera>().cullingMask = camFarSetting.cullMasks;
	}
}
