/// <summary>
/// Holds the five stat totals that the equipped parts add up to.
/// </summary>
[System.Serializable]
public class U_Mech_Parameters
{
    public float uCore;
    public float uShield;
    public float uArmor;
    public float uWeapon;
    public float uTruster;
}
