/*
 * Loads a prefab from Resources by path, instantiates it under this transform and builds a
 * three-level LODGroup from its child meshes. The load coroutine finds the first children named
 * with high, mid and low, and puts mid and low under high. It gives each level a transition height
 * scaled by the mesh height. readySet turns true once the group is set, which batch loaders poll.
 * The script also runs in the editor, where forceShow triggers a load on Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class prefab_placer_script : MonoBehaviour {
    /// <summary>
    /// Each pair spans x to y, and the three ranges do not overlap and descend, so when every level
    /// has a renderer the heights passed to SetLODs decrease from high to low.
    /// </summary>
    public static Vector2 lodDistanceHigh = new Vector2(0.98f, 0.9f);
    public static Vector2 lodDistanceMid = new Vector2(0.7f, 0.6f);
    public static Vector2 lodDistanceLow = new Vector2(0.25f, 0.1f);
    public static float baseLodMeshSize = 40f;

    [HideInInspector]
    public string currentPath = "none";
    public bool showPrefab;
    public string folderPath;
    public string lastPath;
    public string path;
    [HideInInspector]
    public string pathOld;
    public int choiceFolder;
    public int choiceIndex;
    public GameObject prefab;
    [HideInInspector]
    public bool readySet;
    Coroutine loading;
    public bool destroyChild;

    public GameObject highMesh;
    public GameObject midMesh;
    public GameObject lowMesh;

    public bool spawnPoint;

    [Space(25)]
    public bool forceShow;

    /// <summary>
    /// Interpolates from distance.x for small meshes to distance.y at baseLodMeshSize height and
    /// above; e.g. with lodDistanceHigh a mesh 20 units tall gives 0.98 + (0.9 - 0.98) * 0.5 =
    /// 0.94. A missing renderer gives 0.
    /// </summary>
    float LodHeight(Renderer render , Vector2 distance) {

        if(render != null) {
            float size = render.bounds.size.y;
            float scale = Mathf.Clamp01(size/baseLodMeshSize);
            return ( distance.y - distance.x ) * scale + distance.x;
        }

        return 0;
    }

    IEnumerator LoadGB()
    {
        ResourceRequest request = Resources.LoadAsync( path );
        yield return request;

        prefab = Instantiate(request.asset as GameObject, transform.position, transform.rotation, transform);
        // Clearing loading here lets LoadPrefab start a new load later if prefab goes missing.
        loading = null;

        foreach (Transform child in prefab.transform) {
            if (child.name.Contains("high")) {
                highMesh = child.gameObject;
                break;
            }
        }

        foreach (Transform child in prefab.transform) {
            if (child.name.Contains("mid")) {
                midMesh = child.gameObject;
                midMesh.transform.parent = highMesh.transform;
                break;
            }
        }

        foreach (Transform child in prefab.transform) {
            if (child.name.Contains("low")) {
                lowMesh = child.gameObject;
                lowMesh.transform.parent = highMesh.transform;
                break;
            }
        }



        LODGroup group = highMesh.AddComponent<LODGroup>();
        LOD[] lods = new LOD[3];

        for (int i = 0; i < 3; i++)
        {
            Renderer[] render = new Renderer[1];
            switch (i)
            {
                case 0:
                    render[0] = highMesh.GetComponent<Renderer>();
                    lods[i] = new LOD(LodHeight(render[0], lodDistanceHigh), render);
                    break;
                case 1:
                    render[0] = midMesh.GetComponent<Renderer>();
                    lods[i] = new LOD(LodHeight(render[0], lodDistanceMid), render);
                    break;
                case 2:
                    render[0] = lowMesh.GetComponent<Renderer>();
                    lods[i] = new LOD(LodHeight(render[0], lodDistanceLow), render);
                    break;
            }
        }

        group.SetLODs(lods);
        group.RecalculateBounds();
        readySet = true;
    }
	
    void Awake()
    {
        // An instance saved with the scene is destroyed only in play mode and is kept in edit
        // mode.
        if(prefab && Application.isPlaying) {
            Destroy(prefab.gameObject);
            prefab = null;
        }

        if( forceShow ) {
            LoadPrefab();
        }
    }

    public Coroutine LoadPrefab()
    {
        // currentPath is updated and loading kept while the load runs, so a second call during the
        // load gets the running one instead of starting another while the path stays the same.
        if (currentPath != path || (prefab == null && loading == null)) {
            if (prefab) {
                DestroyPrefab();
            }
            currentPath = path;
            // Cleared first so that pollers such as the batch loader wait for the new load.
            readySet = false;
            return loading = StartCoroutine( LoadGB() );
        }
        return loading;
    }

    public void DestroyPrefab()
    {
        if (prefab)
        {
            DestroyImmediate(prefab.gameObject);
        }
    }
}
