/*
 * Holds a quest's list of mission settings and numbers and finds its mission objects. Awake gives
 * every mission that has a prefab an id, counting from 1 in list order. FindMission returns the
 * quest_mission_base whose id matches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class quest_class_info : MonoBehaviour {
    [Serializable]
    public class MissionSetting {
        public bool clear;
        public string missionLabel;
        public MissionType missionType;
        public bool expand = true;
        public bool introScene;
        public GameObject cutInPrefab;
        public bool postScene;
        public GameObject cutOutPrefab;
        public bool isOperator;
        public interact_chr_SObj opPrefab;
        public GameObject missionPrefab;
        public bool opIntro;
        public OperatorFolderSet opIntroPath;
        public bool opPost;
        public OperatorFolderSet opPostPath;

        [Serializable]
        public class OperatorFolderSet
        {
            [HideInInspector] public string currentPath = "none";
            public string folderPath;
            public string lastPath;
            public string path;
            public int choiceFolder;
            public int choiceIndex;
        }
    }

    public List<MissionSetting> missions;

    public virtual void Awake() {
        int id = 1;
        // Entries without a prefab are skipped and use up no id, e.g. prefab, none, prefab gives
        // ids 1 and 2.
        missions.ForEach( setting => {
            if( setting.missionPrefab != null ) {
                setting.missionPrefab.GetComponent<quest_mission_base>().missionId = id++;
            }
        });
    }

    public quest_mission_base FindMission(int missionId)
    {
        // Returns the first match, or null when no entry carries that id.
        var mission = missions.Find( setting => setting.missionPrefab != null && setting.missionPrefab.GetComponent<quest_mission_base>().missionId == missionId );
        if( mission != null ) {
            return mission.missionPrefab.GetComponent<quest_mission_base>();
        }
        return null;
    }
}
