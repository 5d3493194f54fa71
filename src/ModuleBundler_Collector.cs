/*
 * Loads a GameObject by name from the asset bundle named in enmBundle and passes it to a callback,
 * as a coroutine that callers yield on. It waits each frame until AssetBundleManager is
 * initialized, then runs the asynchronous load to completion and logs the real time it took.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using AssetBundles;

public class ModuleBundler_Collector : SingletonBehaviour<ModuleBundler_Collector>
{
    public string enmBundle = "enm/enmcollect";

    public IEnumerator LoadEnmBundle(string assetName, Action<GameObject> loadedAsset) {
        while( !AssetBundleManager.IsInitialized() ) {
            yield return null;
        }

        float startTime = Time.realtimeSinceStartup;
        AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync (enmBundle, assetName, typeof(GameObject));

        // When no request is returned, the coroutine ends and loadedAsset is never called.
        if (request == null)
            yield break;
        
        yield return StartCoroutine(request);

        GameObject asset = request.GetAsset<GameObject>();

        float elapsedTime = Time.realtimeSinceStartup - startTime;
        Debug.Log(assetName + (request.GetAsset<GameObject>() != null ? " was" : " was not") + " loaded successfully in " + elapsedTime + " seconds");

        loadedAsset(asset);
    }
}
