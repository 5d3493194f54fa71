/*
 * Asset that ties an area's grid position, index_x and index_y, to its prefab.
 */
using System;
using UnityEngine;

[Serializable]
[CreateAssetMenu(menuName = "02_World/00_Area/area_node")]
public class Area_SO:ScriptableObject
{
    public int index_x;
    public int index_y;
    public GameObject areaPrefab;
}
