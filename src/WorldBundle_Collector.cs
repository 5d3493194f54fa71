/*
 * Loads typed ScriptableObject assets from asset bundles as coroutines, and each loader hands its
 * result to a callback the caller supplies. Every loader first yields each frame until
 * AssetBundleManager reports it is initialized. It then requests the asset, waits on the returned
 * operation as a nested coroutine, logs whether the asset arrived and how long that took, and
 * invokes the callback. The area and block loaders build the bundle name by appending the asset
 * name to a prefix field. The quest, enemy, ranker and notice loaders use a fixed bundle name, and
 * there the asset name only picks an asset inside it. Callers must run these loaders through
 * StartCoroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AssetBundles;

public class WorldBundle_Collector : SingletonBehaviour<WorldBundle_Collector> {
	#region bundle storage

	/// <summary>
	/// Prefix that is joined with a block asset name, so for block "012" the requested bundle is
	/// this value followed by "012", and the asset inside it is also named "012".
	/// </summary>
	public string worldBundle="wab/area/0_0/"; // world map asset bundle
	/// <summary>
	/// Prefix for area bundles, joined with the asset name in the same way as worldBundle.
	/// </summary>
	public string areaBundle="wab/low/"; // bundle for area bundle
	public string questBundle="quest/singlelist"; // bundle for questlist
	/// <summary>
	/// Bundle shared by LoadEnemiesTableBundle and LoadRankerTableBundle; the asset name and the
	/// requested type decide which table comes back.
	/// </summary>
	public string enmTableBundle= "enm/enmtable";
	public string noticeBundle= "notice/mynews";
	#endregion

	#region bundle loaders
	public IEnumerator LoadAreaBundle(string assetName, System.Action<Area_SO> loadedAsset) 
	{
		while (!AssetBundleManager.IsInitialized())
		{
			yield return null;
		}
		// Real time is used so the logged duration is not scaled by Time.timeScale.
		var startTime = Time.realtimeSinceStartup;


		AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync(areaBundle + assetName, assetName, typeof(Area_SO));
		// A null request ends the coroutine without calling loadedAsset, so the caller's callback
		// never runs in that case.
		if (request == null)
			yield break;
		yield return StartCoroutine(request);
		var asset = request.GetAsset<Area_SO>();
		var elapsedTime = Time.realtimeSinceStartup - startTime;
		Debug.Log(assetName + ((request.GetAsset<Area_SO>() != null) ? " was" : " was not") + " loaded successfully in " + elapsedTime + " seconds");
		

		// Called even when the load failed, so loadedAsset can receive null; the log line above is
		// the only record of that.
		loadedAsset(asset);
	}

	public IEnumerator LoadBlockBundle(string assetName, System.Action<Block_SO> loadedAsset)
	{
		while (!AssetBundleManager.IsInitialized())
		{
			yield return null;
		}
		var startTime = Time.realtimeSinceStartup;


		AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync(worldBundle + assetName, assetName, typeof(Block_SO));
		if (request == null)
			yield break;
		yield return StartCoroutine(request);
		var asset = request.GetAsset<Block_SO>();
		var elapsedTime = Time.realtimeSinceStartup - startTime;
		Debug.Log(assetName + ((request.GetAsset<Block_SO>() != null) ? " was" : " was not") + " loaded successfully in " + elapsedTime + " seconds");


		loadedAsset(asset);
	}

	public IEnumerator LoadQuestBundle(string assetName, System.Action<U_QuestList_Info> loadedAsset)
	{
		while (!AssetBundleManager.IsInitialized())
		{
			yield return null;
		}
		var startTime = Time.realtimeSinceStartup;

		// Unlike the area and block loaders, the bundle name here does not include assetName,
		// which only names the asset inside the bundle.
		AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync(questBundle, assetName, typeof(U_QuestList_Info));
		if (request == null)
			yield break;
		yield return StartCoroutine(request);
		var asset = request.GetAsset<U_QuestList_Info>();
		var elapsedTime = Time.realtimeSinceStartup - startTime;
		Debug.Log(assetName + ((request.GetAsset<U_QuestList_Info>() != null) ? " was" : " was not") + " loaded successfully in " + elapsedTime + " seconds");


		loadedAsset(asset);
	}

	public IEnumerator LoadEnemiesTableBundle(string assetName, System.Action<enemies_List_SObj> loadedAsset) {
		while (!AssetBundleManager.IsInitialized()) {
			yield return null;
		}
		var startTime = Time.realtimeSinceStartup;

		AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync(enmTableBundle, assetName, typeof(enemies_List_SObj));
		if (request == null)
			yield break;
		yield return StartCoroutine(request);
		var asset = request.GetAsset<enemies_List_SObj>();
		var elapsedTime = Time.realtimeSinceStartup - startTime;
		Debug.Log(assetName + ((request.GetAsset<enemies_List_SObj>() != null) ? " was" : " was not") + " loaded successfully in " + elapsedTime + " seconds");


		loadedAsset(asset);
	}

	public IEnumerator LoadRankerTableBundle(string assetName, System.Action<ranker_List_SObj> loadedAsset) {
		while (!AssetBundleManager.IsInitialized()) {
			yield return null;
		}
		var startTime = Time.realtimeSinceStartup;

		AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync(enmTableBundle, assetName, typeof(ranker_List_SObj));
		if (request == null)
			yield break;
		yield return StartCoroutine(request);
		var asset = request.GetAsset<ranker_List_SObj>();
		var elapsedTime = Time.realtimeSinceStartup - startTime;
		Debug.Log(assetName + ((request.GetAsset<ranker_List_SObj>() != null) ? " was" : " was not") + " loaded successfully in " + elapsedTime + " seconds");

		loadedAsset(asset);
	}

	public IEnumerator LoadNoticeBundle(string assetName, System.Action<news_Sobj> loadedAsset) {
		while (!AssetBundleManager.IsInitialized()) {
			yield return null;
		}
		var startTime = Time.realtimeSinceStartup;

		AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync(noticeBundle, assetName, typeof(news_Sobj));
		if (request == null)
			yield break;
		yield return StartCoroutine(request);
		var asset = request.GetAsset<news_Sobj>();
		var elapsedTime = Time.realtimeSinceStartup - startTime;
		Debug.Log(assetName + ((request.GetAsset<news_Sobj>() != null) ? " was" : " was not") + " loaded successfully in " + elapsedTime + " seconds");


		loadedAsset(asset);
	}
	#endregion

}
