/*
 * Each frame, copies the inspector colors and mask settings onto the UI grid material and scrolls
 * its mask texture vertically; ExecuteInEditMode makes this run in the editor as well.
 */
using UnityEngine;
using AssetBundles;

[ExecuteInEditMode]
public class ui_InGame_script : MonoBehaviour {
	#region grid

	public Color uiGridColor;
	public Color uiMidColor;
	public Color uiBackColor;
	public float textureOffsetSpeed = 1.0f;

	public float uiGridAlpha = 0.5f;
	public float uiGridPower = 0.5f;

	public Material uiGridMat;
	#endregion

	#region callback
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Rounding to tenths makes the scroll move in steps of 0.1. For example, with speed 1 and
		// time 2.37 s, Round(23.7)/10 gives an offset of 2.4.
		var offset = Mathf.Round(Time.time * textureOffsetSpeed * 10) / 10.0f;
		uiGridMat.SetColor("_Color1",uiGridColor);
		uiGridMat.SetColor("_Color2",uiMidColor);
		uiGridMat.SetColor("_Color3",uiBackColor);
		uiGridMat.SetFloat("_maskAlpha",uiGridAlpha);
		uiGridMat.SetFloat("_maskPower",uiGridPower);
		uiGridMat.SetTextureOffset ("_MaskTex", new Vector2(0,offset));
	}
	#endregion
}
