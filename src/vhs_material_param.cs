/*
 * Copies the public glitch settings into mat's named float properties every LateUpdate, and at
 * Start puts mat on the RawImage when one is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class vhs_material_param : MonoBehaviour {
    public float glitch_Int, color_Blend, filter_Radius, flip_Up, flip_Down, displace, scale;
    public RawImage rawImg;

    public Material mat;
	// Use this for initialization
	void Start () {
        if (rawImg) rawImg.material = mat;
    }

    /// <summary>
    /// LateUpdate runs after Update, so values changed earlier in the frame show up in that same
    /// frame.
    /// </summary>
    private void LateUpdate()
    {
        mat.SetFloat("_Intensity", glitch_Int);
        mat.SetFloat("_ColorIntensity", color_Blend);
        mat.SetFloat("filterRadius", filter_Radius);
        mat.SetFloat("flip_up", flip_Up);
        mat.SetFloat("flip_down", flip_Down);
        mat.SetFloat("displace", displace);
        mat.SetFloat("scale", scale);



    }
}
