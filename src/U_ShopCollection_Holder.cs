/*
 * Asset listing the shop's stock as strings per logo and mech part category. The headers record
 * the part ID each category starts at, for example 11000 for heads, and weapons use both the 51000
 * and 52000 ranges.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
[CreateAssetMenu(menuName = "01_U_Data/00_uShop/uShopCollection_Holder")]
public class U_ShopCollection_Holder:ScriptableObject
{
    //collection of logo
    public List<string> sigmaLogo;
    //Head 11000 ~ array
    [Header("Head Part ID:11000")]
    public List<string> mechHeadList;
    //Body 21000 ~ array
    [Header("Body Part ID:21000")]
    public List<string> mechBodyList;
    //Arm 31000 ~ array
    [Header("Arm Part ID:31000")]
    public List<string> mechArmList;
    //Leg 41000 ~ array
    [Header("Leg Part ID:41000")]
    public List<string> mechLegList;
    //weapon 51000 & 52000 ~ array
    [Header("Wep Part ID:51000 & 52000")]
    public List<string> mechWepList;
    //Drive(Back) 61000 ~ array
    [Header("Drive Part ID:61000")]
    public List<string> mechDriveList;
}
