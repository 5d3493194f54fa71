/*
 * Spawns one enemy at this transform and reports its death. Start calls LoadPrefab. In single
 * play, LoadPrefab loads the enemy asset from the bundle through ModuleBundler_Collector and
 * instantiates it here. In multiplayer, the master creates a networked transfer object and gives
 * it this placer, while other clients wait and retry if they become master. OnSetupEnemy links the
 * spawned controller, whose death sets _death and raises actionOnDeath. The static lookups find a
 * placer through the current quest's missions by mission and placer id.
 */
using UnityEngine;
using System;
using System.Collections;
using Project.Networking;

public class enemy_placer_script : MonoBehaviour {
    public event Action<enemy_placer_script> actionOnDeath;
    public EnemyBaseController _enemyObject { get; private set; }

    public bool fitGrount;
    public string folderPath;
    [HideInInspector] public string lastPath;
    public string path;
    [HideInInspector] public int choiceFolder;
    [HideInInspector] public int choiceIndex;
    [HideInInspector] public GameObject prefab;

    [Header("Settings")]
    public bool useCustomParam;
    public EnemyParamSettings enm_Param = new EnemyParamSettings();

    [Header("Quest Info (Auto)")]
    public int placerId;
    public int missionId;

    string currentPath = "none";

    [System.NonSerialized]
    public bool _death = false;

    IEnumerator LoadGB(Action<GameObject> objectLoaded = null) {
        while (ModuleBundler_Collector.instance == null) {
            yield return null;
        }

        Debug.Log(path);
        // The callback first stores the loaded asset in prefab, and the following Instantiate then
        // replaces that reference with the spawned instance, parented to this transform.
        yield return StartCoroutine(ModuleBundler_Collector.instance.LoadEnmBundle(path, (GameObject loadedAsset) => {
            prefab = loadedAsset;
        }));

        prefab = Instantiate(prefab, transform.position, transform.rotation, transform);
        var enemy = prefab.GetComponent<EnemyBaseController>();
        OnSetupEnemy(enemy);
        Debug.Log("Instance" + prefab.name);
        if (objectLoaded != null) {
            objectLoaded(prefab);
        }
    }

    bool isMultiPlay
    {
        get {
            return PhotonManager.instance != null;
        }
    }

    IEnumerator LoadNetworkEnemy()
    {
        while( world_event_script.instance == null || world_event_script.instance.currentQuest == null ) {
            yield return null;
        }

        // Only the master creates the scene object, and its transfer component receives this
        // placer.
        if(PhotonManager.isMaster) {
            prefab = PhotonNetwork.InstantiateSceneObject("Multiplayer/enemy_transfer_net", transform.position, transform.rotation, 0, null);
            EnemyNetworkTransfer Transfer = prefab.GetComponent<EnemyNetworkTransfer>();
            Transfer.SetEnemyPlacer(this);
        } else {
            StartCoroutine( WaitEnemyPlacer() );
        }
    }

    /// <summary>
    /// When this client becomes master with no enemy yet, the load is restarted from here; the
    /// check is repeated every frame until the enemy exists or has died.
    /// </summary>
    IEnumerator WaitEnemyPlacer()
    {
        while( _enemyObject == null && !_death ) {
            if( PhotonManager.isMaster ) {
                Debug.Log("WaitEnemyPlacer > MasterClientSwitched");
                StartCoroutine( LoadNetworkEnemy() );
                yield break;
            }
            yield return null;
        }
    }
    
    /// <summary>
    /// A prefab reference saved with the scene is destroyed when play starts, so LoadPrefab sees
    /// prefab as null and loads anew.
    /// </summary>
    void Awake() {
        if (prefab && Application.isPlaying) {
            Destroy(prefab.gameObject);
            prefab = null;
        }
    }
    
    // Use this for initialization
    void Start() {
        LoadPrefab();
    }
    
    // Update is called once per frame
    void Update() {

    }

    public void LoadPrefab() {
        // Reloads only when path has changed since the last request or no prefab exists;
        // currentPath records the path that was requested.
        if (currentPath != path || prefab == null) {
            if (prefab) {
                DestroyPrefab();
            }
            if( !isMultiPlay ) {
                StartCoroutine( LoadGB() );
            } else {
                StartCoroutine( LoadNetworkEnemy() );
            }
            currentPath = path;
        }
    }

    public void DestroyPrefab() {
        if (prefab) {
            DestroyImmediate(prefab.gameObject);
        }
    }

    /// <summary>
    /// Custom parameters replace the enemy's own only when useCustomParam is set. Subscribing
    /// OnDeath lets the placer mark itself dead, which area triggers check before reactivating it.
    /// </summary>
    public void OnSetupEnemy( EnemyBaseController enemy ) {
        if( useCustomParam ) {
            enemy.paramSetting = this.enm_Param;
        }

        enemy.actionOnDeath += OnDeath;
        this._enemyObject = enemy;
    }

    public void OnDeath() {
        _death = true;
        if( actionOnDeath != null ) {
            actionOnDeath( this );
        }
    }

    public static bool IsPlacerReady(int missionId, int placerId)
    {
        // Zero ids count as unset and give false; the mission ids assigned in
        // quest_class_info.Awake start at 1.
        if( placerId != 0 && missionId != 0 ) {
            quest_manager_script quest = world_event_script.instance.currentQuest;

            if( quest != null ) {
                var mission = quest.FindMission(missionId);

                if( mission ) {
                    return mission.FindPlacer( placerId ) != null;
                }
            }
        }

        return false;
    }

    public static enemy_placer_script FindPlacer(int missionId, int placerId)
    {
        if( placerId != 0 && missionId != 0 ) {
            quest_manager_script quest = world_event_script.instance.currentQuest;

            if( quest != null ) {
                var mission = quest.FindMission(missionId);

                if( mission ) {
                    return mission.FindPlacer( placerId );
                }
            }
        }

        return null;
    }
}
