/*
 * Holds world-wide settings as a singleton: the multiplayer flag, block size and scale, the area,
 * block, spot and quest given to MultiPlayerCoordRegister, and a saved player pose.
 * inGameSavePosition stores a transform's position and rotation. inGameLoadPosition applies that
 * pose once and clears the flag, so a second call returns false. LoadInnitialBlock loads a block
 * through WorldBundle_Collector and copies the prefab's axisIndex into blockIndex.
 */
using UnityEngine;
using System.Collections;

public class world_coord_info : SingletonBehaviour<world_coord_info> {
	#region Values
	public bool isMultiplay = false;
	public float blockSize = 10;
	public float worldSize2x = 20;
	public float blockScale = 1000;
	public Vector2 blockIndex = Vector2.zero;
	#endregion
	#region New Block system
	IEnumerator LoadInnitialBlock(int newIndex)
	{
		yield return StartCoroutine(WorldBundle_Collector.instance.LoadBlockBundle(newIndex.ToString("000"), (Block_SO) =>
		{
			blockGO = Block_SO;
		}));
		// Reads axisIndex from the block prefab itself; no instance is created here.
		blockIndex = blockGO.blockObj.gameObject.GetComponent<world_block_script>().axisIndex;
		
	}

	Block_SO blockGO;
	#endregion

	#region Token Data
	public int lastKnowArea;
	public int lastKnowBlock;
	public int multiSpotIndex;
	public int multiQuestId;
	#endregion

	#region Pause Function
	
	public Vector3 lastPosition;
	public Quaternion lastRotation;
	public bool isSavePositon = false;
	#endregion

	#region CallBacks
	protected override void Awake () {
		base.Awake ();
		if (!CheckInstance ())
			return;
		
	}
	void Start () {
	}
	// Update is called once per frame
	void Update () {
	
	}
	#endregion
	#region MultiPlayer Function
	public void MultiPlayerCoordRegister(int area, int block, int spot, int questId) {
		lastKnowArea = area;
		lastKnowBlock = block;
		multiSpotIndex = spot;
		multiQuestId = questId;
		isMultiplay = true;
	}
	/// <summary>
	/// Clears only the flag; the registered area, block, spot and quest values are left as they
	/// were.
	/// </summary>
	public void MultiPlayerCoordUnregister() {
		isMultiplay = false;
	}
	#endregion
	#region Message Bridge with Singleplayer
	public void inGameSavePosition(Transform transform) {
		
		isSavePositon = true;
		lastPosition = transform.position;
		lastRotation = transform.rotation;
	}
	public bool inGameLoadPosition(Transform transform) {
		if (isSavePositon) {
			isSavePositon = false;
			transform.position = lastPosition;
			transform.rotation = lastRotation;
			return true;
		}
		return false;
	}
	/// <summary>
	/// Drops a saved pose without applying it, so the next inGameLoadPosition returns false.
	/// </summary>
	public void ResetLastPosition() {
		isSavePositon = false;
	}
	#endregion
}
