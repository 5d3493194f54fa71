/*
 * Loads Unity assets from remote asset bundles whose base URL depends on the debug/release flag.
 * On Start, a coroutine waits for DB_Manager to report a network connection, sets the source URL,
 * and initializes AssetBundleManager if it isn't already. LoadBundle coroutines wait for that
 * initialization, then load one named asset and hand it to a callback.
 */
using System;
using System.Collections;
using AssetBundles;
using UnityEngine;

public class Collection_Reference : SingletonBehaviour<Collection_Reference> {
	
	private string[] _bundlesPaths;
	
	public bool useReleaseBundle;
	public string bundleUrlDebug = "http://203.0.113.10/quantumdrive/ab/";
	public string bundleUrlRelease = "http://203.0.113.20/quantumdrive/ab/";
	public string bundleUrl
	{
		get { return useReleaseBundle ? bundleUrlRelease : bundleUrlDebug; }
	}
		
	public string headBundle	= "mech/headvariant";
	public string bodyBundle	= "mech/bodyvariant";
	public string armBundle		= "mech/armvariant";
	public string legBundle		= "mech/legvariant";
	public string wepBundle		= "mech/wepvariant";
	public string driveBundle	= "mech/drivevariant";
	
	public string sigmaBundle	= "collect/sigma";
	public string skillBundle	= "preset/skill";
	
	public string shopBundle	= "collect/shopcollect";

	public enum BundleType
	{
		drive
		, head
		, body
		, arm
		, leg
		, wep
		, sigma
		, skill
		, shopCollect
	}

	public string[] bundlesPaths
	{
		get {
			// Built once on first access, so later edits to the bundle path fields are not picked
			// up.
			if (_bundlesPaths == null) {
				// Order must match BundleType, since the enum value is the index:
				// (int)BundleType.head is 1, which selects headBundle.
				_bundlesPaths = new string[] { 
					driveBundle
					, headBundle
					, bodyBundle
					, armBundle
					, legBundle
					, wepBundle
					, sigmaBundle
					, skillBundle
					,shopBundle
				};
			}
			return _bundlesPaths;
		}
		
	}
	
	void Start()
	{
		StartCoroutine(Initialize());
	}
	
	protected IEnumerator Initialize()
	{
		// Polls once per frame until a connection exists.
		while (!DB_Manager.IsNetworkConnection() ) {
			yield return null;
		}

		// Set base URL
		AssetBundleManager.SetSourceAssetBundleURL(bundleUrl);

		// Initialize AssetBundleManifest which loads the AssetBundleManifest object.
		if (!AssetBundleManager.IsInitialized())
		{
			var request = AssetBundleManager.Initialize();
			if (request != null)
			{
				yield return StartCoroutine(request);
			}
		}
	}
	
	public IEnumerator LoadBundle(BundleType type, string assetName, Action<UnityEngine.Object> loadedAsset)
	{
		return LoadBundle(bundlesPaths[(int)type] , assetName, loadedAsset );
	}
	
	public IEnumerator LoadBundle(string bundleName, string assetName, Action<UnityEngine.Object> loadedAsset)
	{

		while (!AssetBundleManager.IsInitialized())
		{
			yield return null;
		}

		var request = AssetBundleManager.LoadAssetAsync(bundleName, assetName, typeof(UnityEngine.Object));
		// When no request is returned, the callback is never invoked.
		if (request == null) {
			yield break;
        }

		yield return StartCoroutine(request);

		// The asset is passed as UnityEngine.Object, so callers must cast it.
		loadedAsset(request.GetAsset<UnityEngine.Object>());

		
	}
}
