using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the image of one banner; the image is set by news_comunity_info_script.
/// </summary>
public class news_comunity_tab_script : MonoBehaviour {
    public Image bannerImg;
    
	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
	}
}
