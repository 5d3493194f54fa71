/*
 * Builds one world block and switches its portals as the player enters and leaves. Awake hides the
 * child portals, clones the spawn point, quest, enemy and multiplayer-spot prefabs named in
 * block_Collect under the block, and adds a tiny SpawnJoint child. Start adds two ocean copies to
 * coast blocks, subscribes to the trigger under Area_Col, and gives each static mesh child the
 * parent's terrain textures. Entry reports the block to world_build_script and shows the portals,
 * and exit hides them.
 */
using System.Collections.Generic;
using UnityEngine;

public class world_block_script : MonoBehaviour {
	public Vector2 axisIndex = Vector2.zero;
	[SerializeField] private GameObject areaCol;
	public bool isCoast = false;
	public Texture2D weatherMask;
	public GameObject oceanPlate;
	public world_textures_collection wTextureCollection;
	public Vector3 boundSize;
	public bool blockActive;
	/// <summary>
	/// Compared with world_build_script's currentBlockIndex in updatePortal to decide whether this
	/// block may call instanceBlock.
	/// </summary>
	public int blockIndex;
	public block_info_collection_sObj block_Collect;
	[HideInInspector] public GameObject spawnP;
	public List<GameObject> quest_Colleciton;
	public List<GameObject> enemy_Colleciton;
	public List<GameObject> multiSpot_Colleciton;	
	public Transform spawnJoint;
	[SerializeField] private List<GameObject> listPortals = new List<GameObject>();

	// Use this for initialization
	void Awake () {
		// Read in Awake, so Start skips the material setup when there is no parent or the parent
		// has no world_textures_collection.
		if (transform.parent!=null) {
			wTextureCollection = transform.parent.GetComponent<world_textures_collection>();
		}

		//portals
		GameObject portalList = transform.Find("Area_Portals").gameObject;
		for (int i = 0; i < portalList.transform.childCount; i++) {
			listPortals.Add(portalList.transform.GetChild (i).gameObject);
			// Portals start hidden and appear only once the player's entry event sets blockActive.
			listPortals[i].SetActive (false);
		}

		//quest
		if (block_Collect) {
			//spawn point
			if (block_Collect.spwanPoint) {
				spawnP = Instantiate (block_Collect.spwanPoint, transform) as GameObject;
			}
			//quests
			if (uManager_script.instance.questCollectionInfo.questSequences.Count > 0 && (world_coord_info.instance==null || !world_coord_info.instance.isMultiplay)) {
				// Guards the index into questIDList so a player past the last quest, or with none selected, gets none.
				if (uManager_script.instance.playerObj.questInfo.questIndex >= 0 && uManager_script.instance.plyCollection.questIDList.Count>uManager_script.instance.playerObj.questInfo.questIndex) {
					for (int i = 0; i < uManager_script.instance.questCollectionInfo.questSequences.Count; i++) {
						// A quest sequence is cloned only if its questID equals the player's
						// current quest ID and the player's section, padded to three digits with
						// "(Clone)" appended, equals this block's name. For example, section 7
						// matches only a block named "007(Clone)", the name Unity gives a clone of
						// an object named "007".
						if(uManager_script.instance.questCollectionInfo.questSequences[i].GetComponent<quest_manager_script>().questID == uManager_script.instance.plyCollection.questIDList[uManager_script.instance.playerObj.questInfo.questIndex].questID && (uManager_script.instance.playerObj.section.ToString("000")+"(Clone)")==name){
							quest_Colleciton.Add(Instantiate (uManager_script.instance.questCollectionInfo.questSequences[i], transform) as GameObject);
						}
					}
				}
			} else{
				// Reached in multiplayer and also in single player when no quest sequences exist;
				// in the second case the isMultiplay test fails and no quest is added.
				if (block_Collect.multiQuestSequences.Count>0 && world_coord_info.instance!=null && world_coord_info.instance.isMultiplay) {
					// The int overload excludes the upper bound, so three sequences give an index
					// of 0, 1 or 2.
					int rIndex = Random.Range (0, block_Collect.multiQuestSequences.Count);
					quest_Colleciton.Add (Instantiate (block_Collect.multiQuestSequences [rIndex], transform) as GameObject);
				}
			}

			//enemy
			if (block_Collect.enemiesAreas.Count>0) {
				for (int i = 0; i < block_Collect.enemiesAreas.Count; i++) {
					enemy_Colleciton.Add (Instantiate (block_Collect.enemiesAreas[i], transform) as GameObject);
				}
			}
            //multi spots
            if (block_Collect.multiSpots) {
            	multiSpot_Colleciton.Add (Instantiate (block_Collect.multiSpots, transform) as GameObject);
            }
        }
        //spawn joint
        spawnJoint = new GameObject("SpawnJoint").transform;
        spawnJoint.localPosition = Vector3.zero;
        spawnJoint.localRotation = Quaternion.identity;
        spawnJoint.localScale = new Vector3(0.0005f, 0.0005f, 0.0005f);
        // Parenting with worldPositionStays false keeps the values set above as local ones, so the
        // joint sits unrotated at the block's origin at 0.0005 of the block's scale.
        spawnJoint.SetParent(transform, false);
	}

	void Start(){
		//create Ocean plate
		if (isCoast && oceanPlate!=null) {
			// Two otherwise identical copies go on the Ground and MidGround layers, so a camera
			// whose culling mask holds either layer can draw the ocean.
			var ocean = GameObject.Instantiate (oceanPlate, transform);
			// Each copy is a third of the block's scale and is lifted 790 world units above the
			// block's origin.
			ocean.transform.localScale = new Vector3 (0.3333f, 0.3333f, 0.3333f);
			ocean.transform.position = transform.position + Vector3.up*790f;
			for (int i = 0; i < ocean.transform.childCount; i++) {
				// setup layer
				ocean.transform.GetChild (i).gameObject.layer = LayerMask.NameToLayer ("Ground");
				// modify shader
				ocean.transform.GetChild (i).gameObject.GetComponent<MeshRenderer>().material.SetTexture("_Weather", weatherMask);
				ocean.transform.GetChild (i).gameObject.GetComponent<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			}
			var ocean2 = GameObject.Instantiate (oceanPlate, transform);
			ocean2.transform.localScale = new Vector3 (0.3333f, 0.3333f, 0.3333f);
			ocean2.transform.position = transform.position + Vector3.up*790f;
			for (int i = 0; i < ocean2.transform.childCount; i++) {
				// setup layer
				ocean2.transform.GetChild (i).gameObject.layer = LayerMask.NameToLayer ("MidGround");
				// modify shader
				ocean2.transform.GetChild (i).gameObject.GetComponent<MeshRenderer>().material.SetTexture("_Weather", weatherMask);
				ocean2.transform.GetChild (i).gameObject.GetComponent<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			}
		}
		// The first child of Area_Col must carry world_blockCol_script; its events arrive in
		// OnTriggerBlockCollision.
		GameObject colHolder = transform.Find ("Area_Col").gameObject;
		areaCol = colHolder.transform.GetChild (0).gameObject;
		world_blockCol_script wColInfo = areaCol.GetComponent<world_blockCol_script> ();
		wColInfo.actionTriggerChanged += OnTriggerBlockCollision;
		// Starts inactive so that the first entry event turns the portals on.
		blockActive = false;
		// material update
		GameObject mesh = transform.Find ("Area_Static_Mesh").gameObject;
		if (wTextureCollection!=null) {
			for (int i = 0; i < mesh.transform.childCount; i++) {
				mesh.transform.GetChild (i).gameObject.AddComponent<recall_Shader_script>();
				var mat = mesh.transform.GetChild (i).gameObject.GetComponent<MeshRenderer> ();
				// Renderer.material returns a per-renderer copy, so these textures change only
				// this mesh and not the shared material.
				mat.material.SetTexture ("_BaseBlendL", wTextureCollection.rgbTexCollection.baseChannelTexture);
				mat.material.SetTextureScale ("_BaseBlendL", new Vector2 (95f, 95f));
				mat.material.SetTexture ("_RBlendL", wTextureCollection.rgbTexCollection.rChannelTexture);
				mat.material.SetTextureScale ("_RBlendL", new Vector2 (240f, 240f));
				mat.material.SetTexture ("_GBlendL", wTextureCollection.rgbTexCollection.gChannelTexture);
				mat.material.SetTextureScale ("_GBlendL", new Vector2 (80f, 80f));
				mat.material.SetTexture ("_BBlendL", wTextureCollection.rgbTexCollection.bChannelTexture);
				mat.material.SetTextureScale ("_BBlendL", new Vector2 (250f, 250f));
				mat.material.SetTexture ("_ABlendL", wTextureCollection.rgbTexCollection.aChannelTexture);
				mat.material.SetTextureScale ("_ABlendL", new Vector2 (90f, 90f));
				mat.material.SetTexture ("_RDecalL", wTextureCollection.rgbTexCollection.rDecalTexture);
				mat.material.SetTextureScale ("_RDecalL", new Vector2 (65f, 65f));
				mat.material.SetTexture ("_GDecalL", wTextureCollection.rgbTexCollection.gDecalTexture);
				mat.material.SetTextureScale ("_GDecalL", new Vector2 (80f, 80f));
				mat.material.SetTexture ("_BDecalL", wTextureCollection.rgbTexCollection.bDecalTexture);
				mat.material.SetTextureScale ("_BDecalL", new Vector2 (60f, 60f));
				mat.material.SetTexture ("_ADecalL", wTextureCollection.rgbTexCollection.aDecalTexture);
				mat.material.SetTextureScale ("_ADecalL", new Vector2 (50f, 50f));
				float seaLevel = mat.material.GetFloat ("_SeaLevel");
				mat.material.SetFloat ("_SeaLevel", seaLevel);
				mat.material.SetTexture ("_NormalDetail", wTextureCollection.rgbTexCollection.detailNormalTexture);
				mat.material.SetTextureScale ("_NormalDetail", new Vector2 (25f, 25f));
			}
		}
	}

	void OnTriggerBlockCollision(bool enable){
		if (enable) {
			// send current block instance
			if(world_build_script.instance){
				world_build_script.instance.updateBlock(this);
			}
			// blockActive guards both loops, so repeated enter or exit events toggle the portals
			// only on a real change.
			if (!blockActive) {
				blockActive = true;
				for (int i = 0; i < listPortals.Count; i++) {
					listPortals [i].SetActive (true);
				}
			}
		} else {
			if (blockActive) {
				blockActive = false;
				for (int i = 0; i < listPortals.Count; i++) {
					listPortals [i].SetActive (false);
				}
			}
		}
	}

	public void updatePortal(Vector2 axis){
		// Only the block whose index matches the current one forwards the axis; calls from other
		// blocks do nothing.
		if(world_build_script.instance && world_build_script.instance.currentBlockIndex == blockIndex){
			world_build_script.instance.instanceBlock (axis);
		}
	}
}
