/*
 * Singleton that switches scenes through a LoadScreen scene and reports progress in loadFloat.
 * _Load logs an analytics event, stores the target in a static field and loads LoadScreen. Update
 * then starts the async load once LoadScreen is active. LateUpdate releases activation at 0.9
 * progress, unloads the previous scene when _readyToUnload is set, and then frees unused assets.
 * An additive path loads _loadScene when it differs from the current scene; readyToLoad blocks it
 * until an unload finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

using UnityEngine.Analytics; // Unity Analytics

public class loading_scn_script : SingletonBehaviour<loading_scn_script>
{
    public System.Action actionLoadFinished;

    public float loadFloat;
    AsyncOperation async;
    /// <summary>
    /// Static, so the target survives the synchronous LoadScreen load; Null means nothing is
    /// pending.
    /// </summary>
    static SceneList levelToLoad;

    public SceneList lastLoadedScene;
    public SceneList currentLoadedScene;
    bool readyToLoad = true;

    public bool _readyToUnload;
    public bool readyToClean;

    public static SceneList _loadScene;

    IEnumerator LoadScene()
    {
        // Going back to the top screen from any scene but the intro logo destroys the uManager
        // singleton.
        if(levelToLoad == SceneList.Start_TopScreen_000 && lastLoadedScene != SceneList.IntroLogo_000)
        {
            uManager_script.DestroyInstance();
        }

        lastLoadedScene = currentLoadedScene;

        async = SceneManager.LoadSceneAsync(levelToLoad.ToString());
        currentLoadedScene = levelToLoad;
        _loadScene = currentLoadedScene;

        // Cleared at once so Update starts this coroutine only once.
        levelToLoad = SceneList.Null;

        yield return async;

        static_batch_script.cleanBatch = true;

        // The callback runs once after the scene loads and is then dropped.
        if (actionLoadFinished != null)
        { actionLoadFinished(); actionLoadFinished = null; }
    }

    IEnumerator LoadSceneASync(SceneList sceneName)
    {
        lastLoadedScene = currentLoadedScene;
        async = SceneManager.LoadSceneAsync(sceneName.ToString(), LoadSceneMode.Additive);
        currentLoadedScene = sceneName;
        // Unity holds an async load at 0.9 progress until allowSceneActivation is true; LateUpdate
        // sets it.
        async.allowSceneActivation = false;

        yield return async;
        static_batch_script.cleanBatch = true;
    }
    IEnumerator UnLoadSceneASync(SceneList sceneName)
    {
        yield return SceneManager.UnloadSceneAsync(sceneName.ToString());

        yield return null;
        readyToLoad = true;
        readyToClean = true;

        static_batch_script.cleanBatch = true;
    }
    IEnumerator UnLoadUnused()
    {
        Resources.UnloadUnusedAssets();

        yield return null;
        static_batch_script.cleanBatch = true;
    }

    protected override void Awake()
    {
        base.Awake();
        if (!CheckInstance())
            return;

        // Enum.Parse throws if the starting scene's name is not a SceneList member.
        lastLoadedScene = (SceneList)System.Enum.Parse(typeof(SceneList), SceneManager.GetActiveScene().name);
        currentLoadedScene = lastLoadedScene;
    }
    private void Update()
    {
        if (levelToLoad != SceneList.Null)
        {
            if (SceneManager.GetActiveScene().name == SceneList.LoadScreen.ToString())
            {
                StartCoroutine(LoadScene());
            }
        }
        else if (_loadScene != currentLoadedScene && levelToLoad == SceneList.Null && _loadScene != SceneList.Null && readyToLoad)
        {
            _LoadSceneAdd(_loadScene);
        }
    }
    private void LateUpdate()
    {
        if (async != null)
        {
            // Loads wait at 0.9 for activation, so the bar jumps from about 0.9 to 1.
            if (async.progress >= 0.9f)
            {
                async.allowSceneActivation = true;
                async = null;

                loadFloat = 1;
            }
            else
            {
                loadFloat = async.progress;
            }
        }

        // Unloads the previous scene only when no load is pending and that scene is still active.
        if (_readyToUnload && lastLoadedScene != SceneList.Null && async == null)
        {
            _readyToUnload = false;

            Scene curScene = SceneManager.GetActiveScene();
            if (lastLoadedScene.ToString() == curScene.name)
            {
                StartCoroutine(UnLoadSceneASync(lastLoadedScene));
            }
        }
        if (readyToClean)
        {
            readyToClean = false;
            StartCoroutine(UnLoadUnused());
        }
    }

    public void _Load(SceneList scnList, System.Action loadFinishCallback = null)
    {
        //Analytics
        string eventName = "sceneChange";
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("sceneName", scnList.ToString());
        Analytics.CustomEvent(eventName, parameters);

        levelToLoad = scnList;
        actionLoadFinished = loadFinishCallback;
        loadFloat = 0;

        SceneManager.LoadScene(SceneList.LoadScreen.ToString());
    }
    public void _LoadSceneAdd(SceneList sceneName)
    {
        readyToLoad = false;
        StartCoroutine(LoadSceneASync(sceneName));
    }
}
