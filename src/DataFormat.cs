/*
 * Stores the uManager_script singleton's device, key, player and master data in PlayerPrefs, each
 * as JSON passed through StringEncryptor.Encrypt, and restores it with the matching Decrypt. Save
 * writes device, key and plyInfo together, and SaveMasterData writes masterData on its own. Load
 * is gated on the key entry and fills the existing objects in place, so uManager_script.instance
 * and its objects must exist before any call.
 */
using UnityEngine;

public class DataFormat
{
    /// <summary>
    /// True only when the key, device and news entries are all present; plyInfo and masterData are
    /// not checked.
    /// </summary>
    public static bool IsSave()
    {
        return PlayerPrefs.HasKey("key") && PlayerPrefs.HasKey("device") && PlayerPrefs.HasKey("news");
    }

    public static void Save()
    {
        string emp01 = JsonUtility.ToJson(uManager_script.instance.deviceObj);
        PlayerPrefs.SetString("device", StringEncryptor.Encrypt(emp01));

        string emp02 = JsonUtility.ToJson(uManager_script.instance.deviceKey);
        PlayerPrefs.SetString("key", StringEncryptor.Encrypt(emp02));

        string emp03 = JsonUtility.ToJson(uManager_script.instance.playerObj);
        PlayerPrefs.SetString("plyInfo", StringEncryptor.Encrypt(emp03));
        // Flushes the entries to disk now instead of waiting for the application to quit.
        PlayerPrefs.Save();

        Debug.Log("Save Success! = "+ emp01);
    }
    public static void SaveMasterData()
    {
        string str = JsonUtility.ToJson(uManager_script.instance.masterData);
        PlayerPrefs.SetString("masterData", StringEncryptor.Encrypt(str));

        PlayerPrefs.Save();

        Debug.Log("Save Master Data! = " + str);
    }


    public static bool Load()
    {
        // Without a key entry nothing is read and false is returned; with it, each other entry is
        // optional and is skipped when absent.
        if (PlayerPrefs.HasKey("key"))
        {
            string emp01 = PlayerPrefs.GetString("key");
            emp01 = StringEncryptor.Decrypt(emp01);
            // FromJsonOverwrite is used because JsonUtility cannot create ScriptableObject
            // instances. It fills the existing object, so references to it elsewhere stay valid,
            // and fields missing from the JSON keep their current values.
            JsonUtility.FromJsonOverwrite(emp01, uManager_script.instance.deviceKey);

            Debug.Log("Load Success! (key)");
            if (PlayerPrefs.HasKey("device"))
            {
                string emp02 = PlayerPrefs.GetString("device");
                emp02 = StringEncryptor.Decrypt(emp02);
                JsonUtility.FromJsonOverwrite(emp02, uManager_script.instance.deviceObj);

                Debug.Log("Load Success! (device) = " + emp02);
            }
            if (PlayerPrefs.HasKey("plyInfo"))
            {
                string emp03 = PlayerPrefs.GetString("plyInfo");
                emp03 = StringEncryptor.Decrypt(emp03);
                JsonUtility.FromJsonOverwrite(emp03, uManager_script.instance.playerObj);

                Debug.Log("Load Success! (plyInfo) = " + emp03);
            }
            if (PlayerPrefs.HasKey("masterData"))
            {
                string str = StringEncryptor.Decrypt(PlayerPrefs.GetString("masterData"));
                JsonUtility.FromJsonOverwrite(str, uManager_script.instance.masterData);
            }

            return true;
        }
        else
        {
            return false;
        }
    }

    public static void Reset()
    {
        // Only the device entry and object are cleared; key, plyInfo and masterData stay stored.
        PlayerPrefs.DeleteKey("device");
        uManager_script.instance.deviceObj = ScriptableObject.CreateInstance<U_Device_Info>();
    }
}
