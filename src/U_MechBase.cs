/*
 * Shared stats and action slots for every mech part asset; the holder sums the five float stats of
 * the equipped parts.
 */
using UnityEngine;

[System.Serializable]
public class U_MechBase : ScriptableObject
{
    /// <summary>
    /// Looked up from the Parts localization table by shopID on every read, so changing shopID
    /// changes the name.
    /// </summary>
    public string uName => LocalizationHelper.GetTextByKey(LocCSV.Parts, shopID.ToString());
    public Sprite uIcon;
    public bool uEquipped;
    public int uRank;
    public int uCost;

    [Header("Settings")] public float uCore;
    public float uShield;
    public float uArmor;
    public float uWeapon;
    public int uWeaponCost;
    public float uTruster;

    [Header("Action")] public SpecialActionList offense1Type;
    public SpecialActionList offense2Type;
    public SpecialActionList defense1Type;
    public SpecialActionList defense2Type;

    [Header("ShopID")] public int shopID;

    /// <summary>
    /// Returns null here, and each part subclass overrides it with its own model.
    /// </summary>
    public virtual GameObject previewModel => null;
}
