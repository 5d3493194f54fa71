/*
 * Plain data for an enemy's hp, shield and scores, plus a named score.
 */
using System;
using UnityEngine;

[Serializable]
public class EnemyParamSettings
{
	public float hp;
	public float shield;
	public int score;
    public int finisherScore;
}

public class EnemyScore
{
    public int score;
    public string name;
}
