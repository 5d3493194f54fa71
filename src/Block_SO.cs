/*
 * Asset linking a block's area number and index to its block GameObject.
 */
using System;
using UnityEngine;

[Serializable]
[CreateAssetMenu(menuName = "02_World/00_Block/block_node")]
public class Block_SO:ScriptableObject
{
    public int area;
    public int index;
    public GameObject blockObj;
}
