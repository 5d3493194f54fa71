/*
 * Asset holding a list of quest sequence GameObjects in Inspector order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
[CreateAssetMenu(menuName = "01_U_Data/00_uQuest/uQuestList")]
public class U_QuestList_Info:ScriptableObject
{
    public List<GameObject> questSequences;
}
