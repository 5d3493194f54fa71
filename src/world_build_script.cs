/*
 * Streams world blocks in from asset bundles around the player and keeps them under this
 * transform. The first Update after a player object is assigned calls instanceBlock with a zero
 * axis, which loads the initial block. LoadBlock then waits for loadingObjects to empty, raises
 * actionLoadSpawnPoint and builds the low-detail area block together with its water bounds. Later
 * calls with a nonzero axis either reactivate a loaded neighbour or load a new one, recenter the
 * world on the player in singleplayer, and hide the opposite block and any block far from the
 * player. currentBlockIndex and currentBlockPos, set through updateBlock, are the base from which
 * neighbour indices and positions are computed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using AssetBundles;
using SimpleJSON;

public class world_build_script : MonoBehaviour {
	#region Events
	/// <summary>
	/// Raised from PlayerSpawnLoc with the first child of the chosen spawn object; it is only
	/// invoked when a handler is attached.
	/// </summary>
	public event Action<Transform> actionLoadSpawnPoint;

	#endregion
	#region References
	public static world_build_script instance;
	public LayerMask groundLauyer;

	public GameObject ply;
	/// <summary>
	/// Index of the first block to load, set in Awake from the player's saved section in
	/// singleplayer or from world_coord_info.lastKnowBlock in multiplayer.
	/// </summary>
	int initialBlockIndex;
	/// <summary>
	/// Set on the first Update that has a player, so the initial block is requested only once.
	/// </summary>
	bool initiated = false;
	public GameObject lowBlock;


	/// <summary>
	/// Every instantiated block, whether active or hidden. Blocks are found by their clone name,
	/// such as "012(Clone)" for index 12, and far or opposite blocks are hidden rather than
	/// destroyed.
	/// </summary>
	List<GameObject> instanceBlockCollection;

	public Color underseaColor;
	public float underseaLevel;
	public float underseaBlend;
	#endregion

	#region Public Variables

	public int currentBlockIndex;
	public string currentBlockName;
	public world_block_script currentBlock { get; private set; }
	/// <summary>
	/// World position of the current block, used as the origin for placing neighbours;
	/// ResetWorldPos shifts it together with the world.
	/// </summary>
	Vector3 currentBlockPos;

	/// <summary>
	/// Index into the first block's multiSpot_Colleciton that picks the multiplayer spawn.
	/// </summary>
	public int currentMultiSpot;
	#endregion

	#region New Block
	public Block_SO blockGO;

	#endregion
	#region Loading Elements
	/// <summary>
	/// After the first block is loaded, LoadBlock does not finish setup until this list is empty.
	/// </summary>
	public List<GameObject> loadingObjects = new List<GameObject>(1);
	/// <summary>
	/// Set in Awake and used by the next block loaded: that block's prefab_batching_script children
	/// get isFastLoading set, and then the flag is cleared.
	/// </summary>
	bool isFastLoading = false;
	public bool isLoadingFinished = false;
	#endregion

	#region Water Bounds
	/// <summary>
	/// World-space bounds of the low block's water meshes, rebuilt by ReadWaterBounds and read by
	/// IsInWater.
	/// </summary>
	public List<Bounds> waterBounds = new List<Bounds>();
	#endregion

	#region Quest
	public GameObject questGoal;
	#endregion

	#region Loading Section
	/// <summary>
	/// Loads block newIndex from its bundle, places it at newPos, applies the undersea values to
	/// its materials and registers it, then hides the opposite and far blocks. The first block
	/// loaded takes the spawn and area path, while later blocks trigger recentering in
	/// singleplayer.
	/// </summary>
	IEnumerator LoadBlock(Vector3 newPos, int newIndex, int opposIndex) {

		// Three-digit names match the bundle assets, so index 7 requests "007".
		yield return StartCoroutine(WorldBundle_Collector.instance.LoadBlockBundle(newIndex.ToString("000"), (Block_SO) => {
			blockGO = Block_SO;
		}));
		// The same block asked for again while its first load ran is in the collection by now.
		if (instanceBlockCollection.Exists(block => block.name == newIndex.ToString("000") + "(Clone)")) yield break;
		Debug.Log("add index: " + newIndex.ToString("000") + " || current index: " + currentBlockIndex + " || opposite index : " + opposIndex.ToString("000"));
		// Unity names the clone with a "(Clone)" suffix, and every name lookup in this class
		// depends on that suffix.
		var blockClone = Instantiate(blockGO.blockObj, newPos, Quaternion.identity, transform) as GameObject;


		// Only grandchildren (quadrant, then world object) are visited. Reading .material gives
		// each renderer its own material copy, so the prefab's shared material keeps its values.
		foreach (Transform quadrant in blockClone.transform) {
			foreach (Transform world in quadrant.transform) {
				if (world.gameObject.GetComponent<Renderer>()) {
					if (world.gameObject.GetComponent<Renderer>().material.HasProperty("_UnderSea")) {
						world.gameObject.GetComponent<Renderer>().material.SetColor("_UnderSea", underseaColor);
					}
					if (world.gameObject.GetComponent<Renderer>().material.HasProperty("_SeaLevel")) {
						world.gameObject.GetComponent<Renderer>().material.SetFloat("_SeaLevel", underseaLevel);
					}
					if (world.gameObject.GetComponent<Renderer>().material.HasProperty("_SeaFade")) {
						world.gameObject.GetComponent<Renderer>().material.SetFloat("_SeaFade", underseaBlend);
					}
				}
			}
		}

		if (isFastLoading) {
			isFastLoading = false;
			var lazyLoadingObjects = blockClone.GetComponentsInChildren<prefab_batching_script>();
			foreach (prefab_batching_script lazyObject in lazyLoadingObjects) {
				lazyObject.isFastLoading = true;
			}
		}
		// An empty collection means this is the first block, which gets the spawn and area setup.
		if (instanceBlockCollection.Count <= 0) {
			instanceBlockCollection.Add(blockClone);
			instanceBlockCollection[instanceBlockCollection.Count - 1].GetComponent<world_block_script>().blockIndex = newIndex;
			instanceBlockCollection[instanceBlockCollection.Count - 1].transform.localScale = new Vector3(world_coord_info.instance.blockScale, world_coord_info.instance.blockScale, world_coord_info.instance.blockScale);


			instanceBlockCollection[0].GetComponent<world_block_script>().blockIndex = initialBlockIndex;
			instanceBlockCollection[0].GetComponent<world_block_script>().blockActive = true;


			// One frame is yielded so the new block's components receive Start before
			// loadingObjects is polled.
			yield return null;

			while (loadingObjects.Count > 0) {
				yield return null;
			}
			isLoadingFinished = true;

			PlayerSpawnLoc();

			yield return StartCoroutine(LoadArea());

		}
		else {
			instanceBlockCollection.Add(blockClone);
			instanceBlockCollection[instanceBlockCollection.Count - 1].GetComponent<world_block_script>().blockIndex = newIndex;
			instanceBlockCollection[instanceBlockCollection.Count - 1].transform.localScale = new Vector3(world_coord_info.instance.blockScale, world_coord_info.instance.blockScale, world_coord_info.instance.blockScale);

			// In singleplayer, every later block shifts the whole world so the player returns to
			// the x/z origin.
			if (!world_coord_info.instance.isMultiplay) {
				ResetWorldPos(); // reset world position back to zero
			}
		}
		// Runs on both paths. The first load passes -1, which matches no block name, so only the
		// distance pass can hide blocks then.
		yield return StartCoroutine(CleanFarBlock(opposIndex));
		yield return null;
	}

	/// <summary>
	/// Instantiates the low-detail area prefab, centres it on the first block's grid cell 15 units
	/// down, copies the undersea values and reads the water bounds. Assigning the clone back to
	/// lowBlock makes later code work on the instance rather than the prefab.
	/// </summary>
	IEnumerator LoadArea() {
		yield return null;
		lowBlock = Instantiate(lowBlock);
		lowBlock.transform.parent = transform;

		// Centre of cell axisIndex: with blockScale 1000 and axisIndex (2,3), the local position
		// is (2500, -15, 3500).
		lowBlock.transform.localPosition = new Vector3(instanceBlockCollection[0].GetComponent<world_block_script>().axisIndex.x * world_coord_info.instance.blockScale + world_coord_info.instance.blockScale * 0.5f, -15f, instanceBlockCollection[0].GetComponent<world_block_script>().axisIndex.y * world_coord_info.instance.blockScale + world_coord_info.instance.blockScale * 0.5f);

		lowBlock.transform.localScale = new Vector3(world_coord_info.instance.blockScale, world_coord_info.instance.blockScale, world_coord_info.instance.blockScale);
		foreach (Transform quadrant in lowBlock.transform) {
			foreach (Transform world in quadrant.transform) {
				if (world.gameObject.GetComponent<Renderer>().material.HasProperty("_UnderSea")) {
					world.gameObject.GetComponent<Renderer>().material.SetColor("_UnderSea", underseaColor);
				}
				// Here _SeaFade is written only together with _SeaLevel, whereas LoadBlock checks
				// each property on its own.
				if (world.gameObject.GetComponent<Renderer>().material.HasProperty("_SeaLevel")) {
					world.gameObject.GetComponent<Renderer>().material.SetFloat("_SeaLevel", underseaLevel);
					world.gameObject.GetComponent<Renderer>().material.SetFloat("_SeaFade", underseaBlend);
				}
			}
		}

		ReadWaterBounds();
	}

	/// <summary>
	/// Picks the spawn transform from the first loaded block. In singleplayer it uses spawnP when a
	/// player exists; in multiplayer it uses the spot at currentMultiSpot. In both cases the chosen
	/// object's first child is the point passed on.
	/// </summary>
	void PlayerSpawnLoc() {
		if (!world_coord_info.instance.isMultiplay) {
			if (ply && instanceBlockCollection[0].GetComponent<world_block_script>().spawnP != null) {
				Transform spawnPoint = instanceBlockCollection[0].GetComponent<world_block_script>().spawnP.transform.GetChild(0);

				if (actionLoadSpawnPoint != null)
					actionLoadSpawnPoint(spawnPoint);

			}
		}
		else {
			// Nothing is raised when the block has no multiplayer spots.
			if (instanceBlockCollection[0].GetComponent<world_block_script>().multiSpot_Colleciton.Count > 0) {
				Transform spawnPoint = instanceBlockCollection[0].GetComponent<world_block_script>().multiSpot_Colleciton[currentMultiSpot].transform.GetChild(0);

				if (actionLoadSpawnPoint != null)
					actionLoadSpawnPoint(spawnPoint);

			}
		}
	}

	/// <summary>
	/// Hides, without destroying, the block named for opposIndex, then any active block whose
	/// horizontal distance from the player is more than 3000.
	/// </summary>
	IEnumerator CleanFarBlock(int opposIndex) {
		yield return null;
		for (int i = 0; i < instanceBlockCollection.Count; i++) { // cleanup opposed block
			if (instanceBlockCollection[i].name == opposIndex.ToString("000") + "(Clone)") {
				Debug.Log("Clean By Opposed!!! || " + instanceBlockCollection[i].name);
				instanceBlockCollection[i].SetActive(false);
			}
		}

		if (ply) {
			for (int i = 0; i < instanceBlockCollection.Count; i++) { // cleanup far block
				Vector3 pos = instanceBlockCollection[i].transform.position;
				// Height is ignored because the block position takes the player's y. For example,
				// a block at (3500, 0, 0) and a player at (0, 40, 0) are 3500 apart, so the block
				// is hidden.
				Vector3 flantPly = new Vector3(pos.x, ply.transform.position.y, instanceBlockCollection[i].transform.position.z);
				float distance = Vector3.Distance(flantPly, ply.transform.position);
				if (distance > 3000 && instanceBlockCollection[i].activeSelf) {
					Debug.Log("Clean By Distance!!! || " + instanceBlockCollection[i].name);
					instanceBlockCollection[i].SetActive(false);
					// Setting i to 0 restarts the scan; the loop increment then resumes it at
					// index 1.
					i = 0;
				}
			}
		}
	}
	#endregion
	#region Init Functions
	/// <summary>
	/// A later copy destroys its own game object, so only the first instance is kept.
	/// world_coord_info and uManager_script instances must already exist here, because the initial
	/// index is read from them.
	/// </summary>
	void Awake() {
		if (instance != null) {
			Destroy(gameObject);
		}
		else {
			instance = this;
			if (!world_coord_info.instance.isMultiplay) {
				initialBlockIndex = uManager_script.instance.playerObj.section; // always grab the last know block in singleplayer

				
			}
			else {
				initialBlockIndex = world_coord_info.instance.lastKnowBlock;
			}
			
			isFastLoading = true;
		}
	}
	/// <summary>
	/// The collection is created here, and Update, which Unity runs after Start, is the first place
	/// that uses it.
	/// </summary>
	void Start() {
		instanceBlockCollection = new List<GameObject>();
	}

	void Update() {
		// Nothing loads until a player object is assigned.
		if (!ply) return;
		if (!initiated) {
			initiated = true;
			instanceBlock(Vector2.zero);
		}
	}
	#endregion

	#region Callbacks
	/// <summary>
	/// Records the block the player is now in; instanceBlock computes neighbours from these values.
	/// </summary>
	public void updateBlock(world_block_script block) {
		currentBlock = block;
		currentBlockIndex = block.blockIndex;
		currentBlockName = block.name;
		currentBlockPos = block.transform.position;
	}

	/// <summary>
	/// Requests the neighbour one step along axis from the current block, or the initial block when
	/// axis is zero. A block that is already loaded is reactivated and nothing else happens.
	/// Otherwise its position is computed and LoadBlock starts without being awaited.
	/// </summary>
	public void instanceBlock(Vector2 axis) {
		int newIndex = 0;
		int oppositeIndex = 0;
		bool isInCheck = false;


		if (axis.x != 0 || axis.y != 0) {
			// The grid is 20 blocks wide, with x stepping by -20 and y by -1. From block 45, axis
			// (1,0) gives 25 with opposite 65, and axis (0,1) gives 44 with opposite 46.
			newIndex = currentBlockIndex + (int)((axis.x * -20) + (axis.y * -1));
			oppositeIndex = currentBlockIndex + (int)((axis.x * 20) + (axis.y * 1));
		}
		else {
			newIndex = initialBlockIndex;
			// The first block has no opposite one; index 0 would hide block 000 itself.
			oppositeIndex = -1;
		}


		for (int i = 0; i < instanceBlockCollection.Count; i++) {
			if (instanceBlockCollection[i].name == newIndex.ToString("000") + "(Clone)") {
				isInCheck = true;
				if (!instanceBlockCollection[i].activeSelf) {
					instanceBlockCollection[i].SetActive(true);
				}
				return;
			}
		}

		if (!isInCheck) {
			Debug.Log("Calculate New Pos :" + currentBlockPos);
			// One step moves blockSize × blockScale × 0.1 along x or z. With blockSize 10 and
			// blockScale 1000, that is 1000 units from currentBlockPos, and y is fixed at 0.
			Vector3 newPos = new Vector3(
				currentBlockPos.x + axis.x * world_coord_info.instance.blockSize * (world_coord_info.instance.blockScale *0.1f),
				0,
				currentBlockPos.z + axis.y * world_coord_info.instance.blockSize * (world_coord_info.instance.blockScale * 0.1f)
			);
			
			StartCoroutine(LoadBlock(newPos, newIndex, oppositeIndex));
		}
	}

	void cleanBlock(int index) {
		Destroy(instanceBlockCollection[index].gameObject);
		instanceBlockCollection.RemoveAt(index);
	}

	/// <summary>
	/// Shifts the player, low block, every loaded block, the Main_Light object and currentBlockPos
	/// by the player's negated x and z. For example, a player at (1200, 30, -400) ends at (0, 30,
	/// 0) and everything else moves by (-1200, 0, 400). Water bounds are re-read because they are
	/// stored in world space.
	/// </summary>
	public void ResetWorldPos() {
		if (ply == null) return;
		Vector3 newpos = -ply.transform.position;
		newpos.y = 0;
		ply.transform.position += newpos;
		lowBlock.transform.position += newpos;
		ReadWaterBounds();

		for (int i = 0; i < instanceBlockCollection.Count; i++) {
			instanceBlockCollection[i].transform.position += newpos;
		}

		var mlight = GameObject.FindGameObjectWithTag("Main_Light");
		if (mlight) mlight.transform.position += newpos;



		// set current position
		currentBlockPos += newpos;
	}
	/// <summary>
	/// Rebuilt from scratch on each call from the MeshRenderers under the low block's waterPlanes;
	/// when there is no low block the list stays empty.
	/// </summary>
	public void ReadWaterBounds() {
		waterBounds = new List<Bounds>();
		if (lowBlock) {
			var blockScr = lowBlock.GetComponent<world_area_script>();
			if (blockScr.waterPlanes) {
				var waters = blockScr.waterPlanes.GetComponentsInChildren<MeshRenderer>();
				Array.ForEach(waters, water => {
					waterBounds.Add(water.bounds);
				});
			}
		}
	}

	/// <summary>
	/// A point counts as in water when, taken 10 units lower, it is below a water bound's centre
	/// height and inside that bound's x/z rectangle. For example, y 5 becomes -5, so a bound
	/// centred at y 0 that covers the point's x/z matches.
	/// </summary>
	public bool IsInWater(Vector3 pos) {
		pos.y -= 10;
		var pos2d = new Vector2(pos.x, pos.z);
		return waterBounds.Exists(bound => {
			if (bound.center.y > pos.y) {
				var min = bound.min;
				var max = bound.max;
				var watRect = new Rect(min.x, min.z, max.x - min.x, max.z - min.z);
				if (watRect.Contains(pos2d)) {
					return true;
				}
			}
			return false;
		});
	}
	#endregion
}
