/*
 * A news list row. Its button opens banner newsIndex through option_script, and each frame its new
 * icon is matched to isNew.
 */
using UnityEngine;
using UnityEngine.UI;

public class news_list_info_script : MonoBehaviour {
    public GameObject newIcon;
    public Text iconLabel;
    public int newsIndex;
    public bool isNew;

    public Text newsHeader;
    public Text newsSummary;

    public Button tabSelect;

	// Use this for initialization
	void Start () {
        tabSelect.onClick.AddListener(delegate { 
            option_script.instance.OnBanner_Open(newsIndex);
        });
	}

    void Update(){
        // SetActive is called only when the icon's state differs from isNew.
        if(isNew && !newIcon.activeSelf){
            newIcon.SetActive(true);
        }
        else if(!isNew && newIcon.activeSelf){
            newIcon.SetActive(false);
        }
    }
}
