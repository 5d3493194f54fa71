using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
[CreateAssetMenu(menuName = "02_World/00_Block/block_collect_Info")]
public class block_info_collection_sObj:ScriptableObject
{
    /// <summary>
    /// Scene objects a block uses for its spawn point, quests, enemies and multiplayer spots.
    /// </summary>
    public GameObject spwanPoint;
    //For enemy sequence & quest dialog
    public List<GameObject> questSequences;
    public List<GameObject> enemiesAreas;
    //For multi-player sequence
    public GameObject multiSpots;
    //For multi-player sequence & quest dialog
    public List<GameObject> multiQuestSequences;
}
