/*
 * Asset holding a list of ranker GameObjects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
[CreateAssetMenu(menuName = "11_Com/ranker_set")]
public class ranker_List_SObj:ScriptableObject
{
    public List<GameObject> rankers;
}
