/*
 * Loads an interaction asset of type interact_chr_SObj by name from one asset bundle. It then
 * either spawns a prefab for it or pushes its data into the prefab already spawned.
 * LoadInteractBundle is a coroutine: it waits for AssetBundleManager, loads the asset, refreshes
 * its texts, and hands it to _InteractInstanciate or _InteractUpdate. The spawned object is kept
 * in instanceObj, so an update call relies on an earlier instancing call. Spawning sets the canvas
 * inCall flag, and while it is set every new load is dropped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AssetBundles;

public class InteractBundler_Collector : SingletonBehaviour<InteractBundler_Collector>
{
    public string interactBundle = "interact/interactcollector";
    GameObject instanceObj;
    public IEnumerator LoadInteractBundle(string assetName, bool instance, Vector3 placeHolder)
    {
        // Wait for the Manifest to be initialized, or the first downloading manifest.
        if (assetName.Length == 0)
            yield break;

        // Returns early while the in-game canvas reports a running call; with no canvas_script
        // instance this check is skipped.
        if (canvas_script.instance && canvas_script.instance.inCall)
            yield break;

        while (!AssetBundleManager.IsInitialized())
        {
            yield return null;
        }

        // Real time ignores Time.timeScale, so the logged duration includes the frames spent
        // waiting for the manager.
        var startTime = Time.realtimeSinceStartup;

        // Load asset from assetBundle.
        AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync(interactBundle, assetName, typeof(interact_chr_SObj));

        if (request == null)
        {
            yield break;
        }

        // Runs the load as a nested coroutine, so the lines below run only after the asset has
        // finished loading.
        yield return StartCoroutine(request);

        // Get the asset.
        interact_chr_SObj interactObj = request.GetAsset<interact_chr_SObj>();
        interactObj.UpdateTexts();

        float elapsedTime = Time.realtimeSinceStartup - startTime;
        Debug.Log(assetName + (request.GetAsset<interact_chr_SObj>() != null ? " was" : " was not") + " loaded successfully in " + elapsedTime + " seconds");

        // true spawns a new prefab at placeHolder; false pushes the new data into the existing
        // instanceObj.
        if (instance)
        {
            _InteractInstanciate(interactObj, placeHolder);
        }
        else if (!instance)
        {
            _InteractUpdate(interactObj);
        }
    }

    /// <summary>
    /// Loads the set prefab from Resources under the asset's folderPath and copies the dialog
    /// lines, clip and pausable flag onto its interact_chr_manager. opLoaded is cleared so that
    /// OperatorInnit builds a fresh UI canvas. Scene types other than hangar and in-game spawn
    /// nothing.
    /// </summary>
    void _InteractInstanciate(interact_chr_SObj sObj, Vector3 placeHolder)
    {
        if (canvas_script.instance)
        {
            canvas_script.instance.inCall = true;
        }

        if (sObj.sceneType == InteractSceneType._hangar)
        {
            instanceObj = Instantiate(Resources.Load(sObj.folderPath + "interact_HangarSet_prefab")) as GameObject;
            // Only the hangar set is moved to placeHolder; the in-game set keeps the prefab's
            // position.
            instanceObj.transform.position = placeHolder;

            instanceObj.GetComponent<interact_chr_manager>().sceneCut = InteractSceneType._hangar;

            instanceObj.GetComponent<interact_chr_manager>().isPauseble = sObj.isPauseble;
            instanceObj.GetComponent<interact_chr_manager>().opLoaded = false;

            instanceObj.GetComponent<interact_chr_manager>().dialogText = sObj.dialogText;

            instanceObj.GetComponent<interact_chr_manager>().audioClip = sObj.aClip;
            instanceObj.SetActive(true);
        }
        else if(sObj.sceneType == InteractSceneType._inGame)
        {
            instanceObj = Instantiate(Resources.Load(sObj.folderPath + "interact_InGameSet_prefab")) as GameObject;

            instanceObj.GetComponent<interact_chr_manager>().sceneCut = InteractSceneType._inGame;

            instanceObj.GetComponent<interact_chr_manager>().isPauseble = sObj.isPauseble;
            instanceObj.GetComponent<interact_chr_manager>().opLoaded = false;

            instanceObj.GetComponent<interact_chr_manager>().dialogText = sObj.dialogText;

            instanceObj.GetComponent<interact_chr_manager>().audioClip = sObj.aClip;
            instanceObj.SetActive(true);
        }
    }

    /// <summary>
    /// Sets opLoaded first so OperatorInnit skips building a second canvas and only resets the
    /// timer and replays audio with the new lines.
    /// </summary>
    void _InteractUpdate(interact_chr_SObj sObj)
    {     
        var inter_scr = instanceObj.GetComponent<interact_chr_manager>();
        inter_scr.opLoaded = true;

        inter_scr.isPauseble = sObj.isPauseble;
        inter_scr.dialogText = sObj.dialogText;

        inter_scr.audioClip = sObj.aClip;
        inter_scr.OperatorInnit();
    }
}
