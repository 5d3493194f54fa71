/*
 * Asset that stores per-device session values, such as user ID, token, OS and app versions, and a
 * list of purchases still pending.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "01_U_Data/00_uPreset/uDevice")]
[System.Serializable]
public class U_Device_Info : ScriptableObject
{
    public bool agreement = false;

    public int userID;
    public string encryptUserID;
    public string token;
    public int osType;
    public string appVer;
    public string osVer;
    public int langType;
    public int timeElapse;
    public string deviceName;

    /// <summary>
    /// Each entry pairs a purchase transaction ID with a string key, and the list starts empty
    /// rather than null.
    /// </summary>
    public List<PendingProducts> pendingProducts = new List<PendingProducts>();
    [System.Serializable]
    public class PendingProducts
    {
        public long purchaseTransactionID;
        public string key;
    }
}
