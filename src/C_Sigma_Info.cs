/*
 * Asset describing one sigma logo: a title, an integer id, the logo texture and six colors stored
 * as separate fields.
 */
using System;
using UnityEngine;

[Serializable]
[CreateAssetMenu(menuName = "03_Collect_Data/00_cSigma/cSigmaLogos")]
public class C_Sigma_Info:ScriptableObject
{
    public string logoTitle;
    public int logoId;
    public Texture sigmaLogo;
    public Color color01;
    public Color color02;
    public Color color03;
    public Color color04;
    public Color color05;
    public Color color06;
}
