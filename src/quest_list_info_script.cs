/*
 * A row in the quest list. Start wires the info button and draws the title, requirement, reward
 * and new label. Update shows the highlight and the info button only while active is true.
 * UpdateQuestInfo pushes this quest into the console menu and sets the player's quest index, area
 * and section.
 */
using UnityEngine;
using UnityEngine.UI;

public class quest_list_info_script : MonoBehaviour {
    public int questIndex;
    public int questID;

    public bool active;

    public int questArea;
    public int questBlock;
    public bool _isNew;

    public GameObject isNewLabel;

    public string questTitle;
    public int questRequire;
    public string questDescription;
    public int questReward;

    public Text nameUI;
    public Text requireUI;
    public Text rewardUI;

    public GameObject highlightMask;
    public Button infoButton;

    void Awake(){
        isNewLabel.SetActive(false);
    }

	// Use this for initialization
	void Start () {
        // The fields are read when the click happens, so later changes to them reach the info box.
        infoButton.onClick.AddListener(delegate{
            console_menu_script.instance._OnQuestInfoBox(questTitle, questRequire, questReward, questDescription);
        });

        // The button stays hidden until Update sees active set to true.
        infoButton.gameObject.SetActive(false);

        UpdateDisplay();
	}
	
	// Update is called once per frame
	void Update () {
        if(active && !highlightMask.activeSelf){
            highlightMask.SetActive(true);
            infoButton.gameObject.SetActive(true);
        }
        else if(!active && highlightMask.activeSelf){
            highlightMask.SetActive(false);
            infoButton.gameObject.SetActive(false);
        }
	}

    public void UpdateDisplay(){
        nameUI.text = questTitle;
        requireUI.text = questRequire.ToString();
        // The reward appears with a " C" suffix; for example, 250 shows as "250 C".
        rewardUI.text = questReward.ToString()+" C";

        if(_isNew){
            isNewLabel.SetActive(true);
        }
        else{
            isNewLabel.SetActive(false);
        }
    }

    /// <summary>
    /// Besides updating the menu text and tab highlight, this rewrites the player's quest index,
    /// area and section.
    /// </summary>
    public void UpdateQuestInfo(){
        console_menu_script.instance.questTopic.text = questTitle;
        console_menu_script.instance.questDescription.text = questDescription;

        console_menu_script.instance._HighlightTabs(questID);

        SingletonBehaviour<uManager_script>.instance.playerObj.questInfo.questIndex = questIndex;

        // The player's area is stored one above questArea; for example, questArea 0 becomes area
        // 1.
        SingletonBehaviour<uManager_script>.instance.playerObj.area = questArea+1;
        SingletonBehaviour<uManager_script>.instance.playerObj.section = questBlock;
    }

    public void Destroy(){
        Destroy(this.gameObject);
    }
}
