/*
 * Asset that stores a single string key for the device.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "01_U_Data/00_uPreset/uKey")]
[System.Serializable]

public class U_Device_Key : ScriptableObject {
    public string key;
}
