/*
 * Builds a scaled-down minimap around the player each time this object is enabled. OnEnable resets
 * and hides the map camera, then starts one coroutine for area bundle 0 and nine for block
 * bundles: the player's section and eight offsets around it. LoadArea places the area model and
 * turns the camera back on. Each LoadLocBlock adds a spawn point, enemy markers and a multiplayer
 * spot from its block's data. Every spawned root goes into collections so _DestroyAll can tear it
 * down and deactivate the map, letting the next activation rebuild it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class map_generator_script : MonoBehaviour {

    public GameObject mapCam;
    public Vector3 mapCamInnitPos;

    public Area_SO areaGO;
    block_info_collection_sObj blockInfo;

    GameObject currentSpawnLoc;

    public List<string> childName;
    public List<GameObject> collections;

    /// <summary>
    /// Waits for the bundle collector to hand back the Area_SO through the callback; only after
    /// that is areaGO valid for the instantiation below.
    /// </summary>
    IEnumerator LoadArea(int newIndex){
        yield return StartCoroutine(SingletonBehaviour<WorldBundle_Collector>.instance.LoadAreaBundle(newIndex.ToString("000"), (Area_SO Area_SO) =>
        {
            areaGO = Area_SO;
        }));

        var spawnedObj = Instantiate(areaGO.areaPrefab, Vector3.zero, Quaternion.identity, this.transform);
        // The whole map works at a 0.0001 factor of world units, so the area model shrinks by
        // blockScale times that factor.
        spawnedObj.transform.localScale *= ((SingletonBehaviour<world_coord_info>.instance.blockScale * 0.0001f));
        // Puts the model at the centre of the current block, scaled to map units. For example,
        // blockScale 1000 and blockIndex (3,5) give (3*1000+500, 0, 5*1000+500)*0.0001 = (0.35, 0,
        // 0.55).
        spawnedObj.transform.localPosition = new Vector3(
            (SingletonBehaviour<world_coord_info>.instance.blockIndex.x * SingletonBehaviour<world_coord_info>.instance.blockScale)+(SingletonBehaviour<world_coord_info>.instance.blockScale*0.5f),
            0,
            (SingletonBehaviour<world_coord_info>.instance.blockIndex.y * SingletonBehaviour<world_coord_info>.instance.blockScale)+(SingletonBehaviour<world_coord_info>.instance.blockScale*0.5f)
        )*0.0001f;

        // Only the grandchildren of the area model are visited. Each one must have a Renderer, and
        // reading .material gives that renderer its own material instance, so these overrides do
        // not touch the shared asset.
        foreach(Transform child in spawnedObj.transform)
        {
            foreach(Transform grandChild in child.transform)
            {
                childName.Add(grandChild.name);

                if(grandChild.gameObject.GetComponent<Renderer>().material.HasProperty("_UnderSea"))
                {
                    grandChild.gameObject.GetComponent<Renderer>().material.SetColor("_UnderSea", Color.clear);
                }
                if(grandChild.gameObject.GetComponent<Renderer>().material.HasProperty("_SeaLevel"))
                {
                    // The sea level is set 100 units below this map object's world height.
                    grandChild.gameObject.GetComponent<Renderer>().material.SetFloat("_SeaLevel", transform.position.y-100);
                }
                if(grandChild.gameObject.GetComponent<Renderer>().material.HasProperty("_Weather"))
                {
                    // The weather mask comes from the world_area_script on the spawned area root,
                    // not from the grandchild.
                    grandChild.gameObject.GetComponent<Renderer>().material.SetTexture("_Weather", spawnedObj.GetComponent<world_area_script>().weatherMask);
                }
            }
        }

        collections.Add(spawnedObj.gameObject);

        // The camera comes on only once the area is in place; OnEnable switched it off.
        mapCam.SetActive(true);
    }

    /// <summary>
    /// Loads one block bundle and adds its markers. Several of these run at once, so each keeps its
    /// own blockGO across the yield; blockInfo is set and used with no yield between.
    /// </summary>
    IEnumerator LoadLocBlock(int newIndex){
        Block_SO blockGO = null;
        yield return StartCoroutine(SingletonBehaviour<WorldBundle_Collector>.instance.LoadBlockBundle(newIndex.ToString("000"), (Block_SO Block_SO) =>
        {
            blockGO = Block_SO;
        }));

        // Blocks without a block_Collect add no markers at all.
        if(blockGO.blockObj.GetComponent<world_block_script>().block_Collect){
            blockInfo = blockGO.blockObj.GetComponent<world_block_script>().block_Collect;

            // Only the first block to finish loading with data places the spawn point, and that
            // depends on load order rather than on which section it is. After _DestroyAll destroys
            // the point, Unity's null check treats it as missing, so the next opening creates a
            // new one.
            if(!currentSpawnLoc){
                UpdateSpawnP();
            }
            if(blockInfo.enemiesAreas.Count > 0){
                UpdateEnemiesLocations(blockGO.blockObj.GetComponent<world_block_script>().axisIndex);
            }
            if(blockInfo.multiSpots){
                UpdateMultiSpots(blockGO.blockObj.GetComponent<world_block_script>().axisIndex);
            }
        }
    }

    /// <summary>
    /// Hides the map until it is opened. The camera's starting position is recorded once so every
    /// opening can restore it.
    /// </summary>
    void Awake(){
        if(gameObject.activeSelf){
            gameObject.SetActive(false);
        }

        mapCamInnitPos = mapCam.transform.position;
    }

    void OnEnable () {
        mapCam.transform.position = mapCamInnitPos;
        mapCam.SetActive(false);

        //Clean Up Previous Instance
        if(childName.Count > 0){childName.Clear();}
        

        // Store New BLockInfo at Current Index
        StartCoroutine(LoadArea(0));
        // The loads run at the same time, and their markers appear in whatever order the bundles
        // finish.
        StartCoroutine(LoadLocBlock(SingletonBehaviour<uManager_script>.instance.playerObj.section));

        //Start Map Generation
        StartCoroutine(LoadLocBlock(SingletonBehaviour<uManager_script>.instance.playerObj.section-19));
        // If sections are numbered row by row with 20 per row, the offsets ±1, ±20 and ±19/±21 are
        // the left/right, up/down and diagonal neighbours of the player's section.
        StartCoroutine(LoadLocBlock(SingletonBehaviour<uManager_script>.instance.playerObj.section-20));
        StartCoroutine(LoadLocBlock(SingletonBehaviour<uManager_script>.instance.playerObj.section-21));
        StartCoroutine(LoadLocBlock(SingletonBehaviour<uManager_script>.instance.playerObj.section-1));
        StartCoroutine(LoadLocBlock(SingletonBehaviour<uManager_script>.instance.playerObj.section+1));
        StartCoroutine(LoadLocBlock(SingletonBehaviour<uManager_script>.instance.playerObj.section+19));
        StartCoroutine(LoadLocBlock(SingletonBehaviour<uManager_script>.instance.playerObj.section+20));
        StartCoroutine(LoadLocBlock(SingletonBehaviour<uManager_script>.instance.playerObj.section+21));
    }


	// Update is called once per frame
	void Update () {
	}

    void UpdateSpawnP(){
        currentSpawnLoc = Instantiate(blockInfo.spwanPoint, this.transform);
        currentSpawnLoc.transform.localScale *= 0.1f;

        collections.Add(currentSpawnLoc.gameObject);
    }
    /// <summary>
    /// Markers are placed at their world positions while the holder is still at its spawn
    /// transform. Moving the holder to local zero and scaling it by 0.1 then shrinks their offsets
    /// tenfold. The holder is also shifted by 0.1 per block of difference: for example, blockIndex
    /// (4,4) and axisIndex (5,3) give a shift of (-0.1, 0, 0.1).
    /// </summary>
    void UpdateEnemiesLocations(Vector2 blockAxis){
        GameObject initGO = new GameObject();
        initGO.transform.parent = this.transform;


        for(int i = 0; i < blockInfo.enemiesAreas.Count; i++){
            // The marker goes where the first child of the enemy area sits.
            GameObject newGO = Instantiate(Resources.Load("danger_interact_prefab"), initGO.transform) as GameObject;
            newGO.transform.position = blockInfo.enemiesAreas[i].transform.GetChild(0).gameObject.transform.position;
            newGO.transform.localScale *= 0.002f;

            // Layer 25 is applied to the marker and all its descendants.
            SetLayerRecursively(newGO, 25);
        }

        initGO.transform.localPosition = Vector3.zero;
        initGO.transform.localScale *= 0.1f;

        Vector2 newRoot = SingletonBehaviour<world_coord_info>.instance.blockIndex - blockAxis;
        initGO.transform.position += new Vector3(newRoot.x*0.1f, 0, newRoot.y*0.1f);

        collections.Add(initGO.gameObject);
    }

    /// <summary>
    /// This follows the same holder pattern as UpdateEnemiesLocations, but places a single marker
    /// at the first child of multiSpots.
    /// </summary>
    void UpdateMultiSpots(Vector2 blockAxis){
        GameObject initGO = new GameObject();
        initGO.transform.parent = this.transform;

        if(blockInfo.multiSpots){
            GameObject newGO = Instantiate(Resources.Load("multiSpot_prefab"), initGO.transform) as GameObject;
            newGO.transform.position = blockInfo.multiSpots.transform.GetChild(0).gameObject.transform.position;
            newGO.transform.localScale *= 0.002f;

            SetLayerRecursively(newGO, 25);
        }

        initGO.transform.localPosition = Vector3.zero;
        initGO.transform.localScale *= 0.1f;

        Vector2 newRoot = SingletonBehaviour<world_coord_info>.instance.blockIndex - blockAxis;
        initGO.transform.position += new Vector3(newRoot.x*0.1f, 0, newRoot.y*0.1f);

        collections.Add(initGO.gameObject);
    }


    /// <summary>
    /// Walks depth-first, changing the layer of every descendant and skipping null objects.
    /// </summary>
    void SetLayerRecursively(GameObject obj, int newLayer) // move layer function recursively through the children of the object
     {
         if (null == obj) {
             return;
         }
         
         obj.layer = newLayer;
         
         foreach (Transform child in obj.transform) {
             if (null == child) {
                 continue;
             }

             SetLayerRecursively(child.gameObject, newLayer);
     }
 }



    /// <summary>
    /// Destroys the area, the spawn point and every marker holder. It then deactivates itself so
    /// the next activation runs OnEnable and rebuilds the map.
    /// </summary>
    public void _DestroyAll(){
        for(int i = 0; i < collections.Count; i++){
            Destroy(collections[i].gameObject);
        }

        collections.Clear();

        this.gameObject.SetActive(false);
    }
}
