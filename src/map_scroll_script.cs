using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Drag pans the minimap camera on the XZ plane; screen Y maps to world Z.
/// </summary>
public class map_scroll_script : MonoBehaviour, IDragHandler {
    public GameObject mapCam;
    /// <summary>
    /// World units per pixel dragged, e.g. a 100 px drag moves the camera 0.5.
    /// </summary>
    public float mapScrollMultiply = 0.005f;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

    public void OnDrag(PointerEventData eventData){
        mapCam.transform.position += new Vector3(eventData.delta.x, 0, eventData.delta.y)*mapScrollMultiply;
    }
}
