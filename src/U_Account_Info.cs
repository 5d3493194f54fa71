/*
 * Asset that stores one account's name, email, serial ID and password as plain strings.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "01_U_Data/00_uPreset/uAccount")]
[System.Serializable]
public class U_Account_Info : ScriptableObject
{
    public string uName;
    public string uEmail;
    public string uSerialID;
    public string uPassword;
}
