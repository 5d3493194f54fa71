using UnityEngine;

// Looks each material's shader up again by name, so materials loaded from bundles use this build's shaders.
public class recall_Shader_script : MonoBehaviour
{
	void Awake()
	{
		Renderer rend = GetComponent<Renderer>();
		if (rend == null)
			return;
		foreach (Material mat in rend.sharedMaterials)
		{
			if (mat == null || mat.shader == null)
				continue;
			Shader shader = Shader.Find(mat.shader.name);
			if (shader != null)
				mat.shader = shader;
		}
	}
}
