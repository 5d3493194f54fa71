using UnityEngine;

// Maps the cloud texture by world position, so the clouds stay in place while the plane follows the player,
// and hands the player's velocity to the cloud shader.
public class cloud_plane_wPosUv : MonoBehaviour
{
	public Vector3 vel;

	Material mat;

	void Start()
	{
		mat = GetComponent<Renderer>().material;
	}

	void LateUpdate()
	{
		mat.SetTextureOffset("_MainTex", new Vector2(transform.position.x, transform.position.z) * 0.001f);
		mat.SetVector("_Velocity", vel);
	}
}
