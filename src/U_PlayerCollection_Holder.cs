/*
 * Asset holding the logo asset list and one asset list per mech part category (head, body, arm,
 * leg, weapon, drive), with a lookup of a logo by its asset name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
[CreateAssetMenu(menuName = "01_U_Data/00_uPreset/uPlayerCollection_Holder")]
public class U_PlayerCollection_Holder:ScriptableObject
{
    public List<C_Sigma_Info> sigmaLogo;
    //Head >> array
    public List<U_MechHead_Info> mechHeadList;
    //Body >> array
    public List<U_MechBody_Info> mechBodyList;
    //Arm >> array
    public List<U_MechArm_Info> mechArmList;
    //Leg >> array
    public List<U_MechLeg_Info> mechLegList;
    //Left Wepon >> array
    public List<U_MechWeapon_Info> mechWepList;
    //Drive(Back) >> array
    public List<U_MechDrive_Info> mechDriveList;

    public C_Sigma_Info FindSigma(string name)
    {
        // Compares against the Unity asset name, not logoTitle, and returns the first match, or
        // null when none matches.
        return sigmaLogo.Find(d => d.name == name);
    }
}
