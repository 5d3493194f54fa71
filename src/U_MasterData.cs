/*
 * Holds keyed, versioned JSON entries and finds one by exact key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class U_MasterData : ScriptableObject
{
    public List<Info> dataList = new List<Info>();
    /// <summary>
    /// Linear search via List.Find, which returns null when no key matches and the first entry when
    /// keys repeat.
    /// </summary>
    public Info GetInfo(string key)
    {
        return dataList.Find(i => i.key == key);
    }

    [Serializable]
    public class Info
    {
        public string key;
        public int ver;
        public string jsonString;
    }

    [Serializable]
    public class TableInfo
    {
        public string key; //mstPartData
        public string tableName; //Parts
    }
}
