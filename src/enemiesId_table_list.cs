using UnityEngine;
using System.Collections;

/// <summary>
/// The enemy id table (names of killed enemies become ids for the server) and the ranker prefabs,
/// loaded from the enemy table bundle at start and kept across scenes.
/// </summary>
public class enemiesId_table_list : SingletonBehaviour<enemiesId_table_list>
{
	public enemies_List_SObj enemiesTable;
	public ranker_List_SObj rankerTable;

	void Start()
	{
		StartCoroutine(LoadTables());
	}

	IEnumerator LoadTables()
	{
		while (WorldBundle_Collector.instance == null)
		{
			yield return null;
		}
		yield return StartCoroutine(WorldBundle_Collector.instance.LoadEnemiesTableBundle("enemies_list", asset => enemiesTable = asset));
		yield return StartCoroutine(WorldBundle_Collector.instance.LoadRankerTableBundle("ranker_list", asset => rankerTable = asset));
	}
}
