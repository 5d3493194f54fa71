using UnityEngine;
using UnityEngine.UI;


public class multiGame_assetManager_script : MonoBehaviour {
	
	public GameObject _InGameCanvas;
	public GameObject _SpawnManager;

	void Awake()
	{
		if(_InGameCanvas)
		{
			_InGameCanvas.SetActive(false);
		}
		if(_SpawnManager)
		{
			_SpawnManager.SetActive(false);
		}
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
