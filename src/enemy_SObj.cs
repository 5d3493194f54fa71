/*
 * Asset pairing enemy parameters with a control GameObject.
 */
using System;
using UnityEngine;

[Serializable]
[CreateAssetMenu(menuName = "11_Com/enemy_set")]
public class enemy_SObj:ScriptableObject
{
    public EnemyParamSettings param;
    public GameObject fms_control;

    /// <summary>
    /// HideInInspector keeps these path and choice fields serialized while hiding them from the
    /// default Inspector.
    /// </summary>
    [HideInInspector]
    public string folderPath;
    [HideInInspector]
    public string lastPath;
    [HideInInspector]
    public string path;
    [HideInInspector]
    public int choiceFolder;
    [HideInInspector]
    public int choiceIndex;
}
