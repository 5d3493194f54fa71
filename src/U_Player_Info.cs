/*
 * Asset carrying the player's profile and progress: name, rank, currencies, map position,
 * experience, garage level, tutorial and init flags, volume settings, and quest, ranker and season
 * event details. The diamond and credit properties store their values in serialized backing fields
 * and notify any subscriber through actionUpdateDiamond and actionUpdateCredit.
 */
using System;
using UnityEngine;

[Serializable]
[CreateAssetMenu(menuName = "01_U_Data/00_uPreset/uPlayer")]
public class U_Player_Info:ScriptableObject
{
    [Serializable]
    public class VolumeSetting {
        /// <summary>
        /// option_script writes these values as (slider - 1) * 80, so a slider at 0.5 stores -40.
        /// </summary>
        public float masterVolume;
        public float bgmVolume;
        public float voiceVolume;
    }
    [Serializable]
    public class QuestEventInfo {
        public int questIndex;
        public string singleTransactionId;
        public string multiTransactionId;
    }

    [Serializable]
    public class SeasonEventInfo
    {
        public int eventId;
        public float seasonTimeOut;
        public string seasomLabel;
        public int seasomCount;
        public int seasomNext;
    }


    /// <summary>
    /// Invoked by the diamond and credit setters with the new value; when they are null, no one is
    /// notified.
    /// </summary>
    public System.Action<int> actionUpdateDiamond;
    public System.Action<int> actionUpdateCredit;
    public string playerName;
    public float timeElapse;
    public string sigmaName;

    /// <summary>
    /// rank icon will be replaced by local index image
    /// </summary>
    public int rankLevel;
    /// <summary>
    /// Looked up on every read from the LocCSV.UserRank table, using rankLevel as text for the key,
    /// so rankLevel 3 uses key "3". Nothing is cached.
    /// </summary>
    public string rankName {
        get {
            return LocalizationHelper.GetTextByKey(LocCSV.UserRank, rankLevel.ToString());
        }
    }
    [Space(10)]
    /// <summary>
    /// Diamond: Paied game item
    /// </summary>
    [SerializeField]
    int _diamond;
    /// <summary>
    /// Every assignment calls actionUpdateDiamond with the new value, even when it equals the old
    /// one. JsonUtility and the Inspector write _diamond directly, so loading data does not raise
    /// the event.
    /// </summary>
    public int diamond {
        get {
            return _diamond;
        }
        set {
            _diamond = value;
            if (actionUpdateDiamond != null) {
                actionUpdateDiamond(value);
            }
        }
    }

    [SerializeField]
    int _credit;
    public int credit {
        get {
            return _credit;
        }
        set
        {
            // Same pattern as diamond: actionUpdateCredit fires on every assignment, but not when
            // deserialization writes _credit.
            _credit = value;
            if (actionUpdateCredit != null)
            {
                actionUpdateCredit(value);
            }
        }
    }

    [Space(10)]
    /// <summary>
    /// World Map Memory
    /// </summary>
    public int area;
    public int section;
    [Space(10)]
    /// <summary>
    /// World exp
    /// </summary>
    public float exp;
    public float expNext;
    [Space(10)]
    /// <summary>
    /// Garage Record
    /// </summary>
    public int garageLv;
    public int garageNextLv;
    [Space(10)]
    /// <summary>
    /// Is playing Tutorial Quest
    /// </summary>
    public bool isTutorial;

    /// <summary>
    /// In the UI Entry point, inniting these details
    /// </summary>
    [Space(10)]
    public bool isGameInnit;

    [Header("Settings")]
    public VolumeSetting volumeSet;

    [Header("Quest Info")]
    public QuestEventInfo questInfo;
    [Header("Ranker Info")]
    public int ranker;
    public bool rankerUnlocked;
    public bool rankerDestroyed; 

    [Header("Event Info")]
    public SeasonEventInfo seasonInfo;

}
