/*
 * Defines per-quest progress records and an asset holding string lists per logo and mech part
 * category, plus separate single and multi quest record lists. questIdToIndex maps a quest ID to
 * its position in questIDList only.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class QuestParamInfo
{
    public int questID;
    public bool active;
    public int questArea;
    public int questBlock;

    public bool _isNew;
    public string questTitle;
    public int questRequire;
    public string questDescription;
    public int questReward;

    /// <summary>
    /// Per-quest counters; nothing in this file updates them.
    /// </summary>
    public int clearCount;
    public int playCount;

    public int MissionProgressCount;
    public int MissionTargetCount;
}

[Serializable]
[CreateAssetMenu(menuName = "01_U_Data/00_uPreset/uPlayerCollection_Info")]
public class U_PlayerCollection_Info:ScriptableObject
{
    //Sigma >> array
    public List<string> sigmaLogo;
    //Head >> array
    public List<string> mechHeadList;
    //Body >> array
    public List<string> mechBodyList;
    //Arm >> array
    public List<string> mechArmList;
    //Leg >> array
    public List<string> mechLegList;
    //Left Wepon >> array
    public List<string> mechWepList;
    //Drive(Back) >> array
    public List<string> mechDriveList;

    public List<QuestParamInfo> questIDList;
    public List<QuestParamInfo> multiQuestIDList;

    /// <summary>
    /// Linear scan returning the first index whose questID matches; for example, IDs [5, 9, 9] with
    /// questId 9 give 1. Returns -1 when nothing matches or the list is empty, and multiQuestIDList
    /// is never searched.
    /// </summary>
    public int questIdToIndex(int questId)
    {
        for(int key = 0; key < questIDList.Count; key++)
        {
            if (questIDList[key].questID == questId) return key;
        }
        return -1;
    }
}
