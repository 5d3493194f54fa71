/*
 * Asset holding a list of C_Sigma_Info logo assets, so they can be edited in the Inspector as one
 * collection.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
[CreateAssetMenu(menuName ="03_Collect_Data/00_cSigma/cSigmaCollection")]
public class C_Sigma_Colleciton:ScriptableObject
{
    public List<C_Sigma_Info> sigmaLogoCollection;
}
