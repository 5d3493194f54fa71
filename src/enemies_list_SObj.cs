/*
 * Asset holding a list of enemy name and integer id pairs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Enemies_Table
{
    public string name;
    public int id;
}

[Serializable]
[CreateAssetMenu(menuName = "11_Com/enemies_list")]
public class enemies_List_SObj:ScriptableObject
{
    public List<Enemies_Table> enemiesIDs; 
}
