/*
 * Adds helpers to a quest for building a mission object, growing the missions list and removing an
 * entry. CreatePrefab makes a new object named after the mission type and index and adds
 * quest_mission_base with that type. It then shrinks the object's sphere collider to a 0.01 radius
 * trigger and parents the object to the quest.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class quest_base_script : quest_class_info {
    public int missionCount;

    /// <summary>
    /// Yielding this from a coroutine pauses it for sec seconds of scaled time.
    /// </summary>
    public IEnumerator Wait_Sec(float sec) {
        yield return new WaitForSeconds(sec);
    }

    public GameObject CreatePrefab(int index, GameObject obj, MissionType mType) {
        // E.g. index 2 with Enter_Area gives an object named area_Prefab_Mission_2.
        obj = new GameObject();
        switch (mType) {
            case MissionType.Enter_Area:
                obj.name = "area_Prefab_Mission_" + index.ToString();
                obj.AddComponent<quest_mission_base>();
                obj.GetComponent<quest_mission_base>().missionType = MissionType.Enter_Area;
                break;
            case MissionType.Go_To_Position:
                obj.name = "checkPoint_Prefab_Mission_" + index.ToString();
                obj.AddComponent<quest_mission_base>();
                obj.GetComponent<quest_mission_base>().missionType = MissionType.Go_To_Position;
                break;
            case MissionType.Eliminate_All:
                obj.name = "eliminateEnemies_Prefab_Mission_" + index.ToString();
                obj.AddComponent<quest_mission_base>();
                obj.GetComponent<quest_mission_base>().missionType = MissionType.Eliminate_All;
                break;
            case MissionType.Waypoint:
                obj.name = "waypointPath_Prefab_Mission_" + index.ToString();
                obj.AddComponent<quest_mission_base>();
                obj.GetComponent<quest_mission_base>().missionType = MissionType.Waypoint;
                break;
        }
        obj.GetComponent<SphereCollider>().isTrigger = true;
        obj.GetComponent<SphereCollider>().radius = 0.01f;
        obj.transform.parent = transform;

        return obj;
    }

    public void AddList() {
        missions.Add( new MissionSetting() );
    }

    public void DelList( int index )
    {
        // The mission object is destroyed immediately, before its entry is removed; index must lie
        // within the list.
        if ( missions[index].missionPrefab != null ) {
            DestroyImmediate( missions[index].missionPrefab.gameObject );
        }
        missions.RemoveAt( index );
    }
}
