using UnityEngine;

/// <summary>
/// Keeps the highlight object active exactly when _isSelected is true, checked every frame.
/// </summary>
public class ui_icon_highlight : MonoBehaviour {

    public bool _isSelected = false;
    public GameObject highLight;

	// Use this for initialization
	void Start () {
        highLight.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
        if(_isSelected == true && highLight.activeSelf == false)
        {
            highLight.SetActive(true);
        }
        else if(_isSelected == false && highLight.activeSelf == true)
        {
            highLight.SetActive(false);
        }
    }
}
