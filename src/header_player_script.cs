/*
 * Drives the hangar header and the player status panel from the player data on uManager_script,
 * and lets the player change the name and emblem through DB_Manager coroutines. Only one instance
 * is kept, reachable through instance. Start fills the texts and subscribes to the diamond and
 * credit events, and OnDestroy removes those subscriptions. The emblem picker builds one tab per
 * entry in plyCollectionHolder.sigmaLogo and marks the current one. A click moves the marker and
 * records the chosen index, and saving sends that entry's logoId. After a successful save, the
 * sigma is updated, the tabs are cleared and the texts are refilled.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class header_player_script : MonoBehaviour {

    /// <summary>
    /// Set by the first instance to wake up. Any later copy destroys its own GameObject in Awake.
    /// </summary>
    public static header_player_script instance;

    public Text userName;
    public Text expLevel;
    public Image expSlider;
    public RawImage logoImg;
    public GameObject plyStatus_Canvas;

    [Space(10f)]
    public Text playerName;
    public Text iconName;
    public Text expValue;
    public Text rankLevel;

    [Space(10f)]
    public Text rankerName;
    public Text rankerLv;
    public Image rankerLogo;
    public Image rankerMask;

    [Space(10f)]
    public Text diamondR;
    public Text creditR;

    [Space(10f)]
    public Text seasonTimeOut;
    public Text seasomLabel;
    public Text seasomCount;
    public Text seasomNext;

    public GameObject plyNameInput;
    public InputField plyNameField;

    public GameObject plyIconInput;
    public RawImage emblemImage;
    public GameObject emblemListContent;
    public List<GameObject> emblemIconList;
    public GameObject emblemIconTab;
    public GameObject emblemIconSelected;
    /// <summary>
    /// The single marker that shows the chosen tab. It lives under that tab, so it is destroyed
    /// along with the tabs.
    /// </summary>
    GameObject emblemSel;
    /// <summary>
    /// Index into emblemIconList of the tab to save. It matches the sigmaLogo index because tabs
    /// are added in list order.
    /// </summary>
    int _emblemChoosed;

    public GameObject tut_Begin;

    [Space(10f)]
    public GameObject shop_diamond_menu;
    public GameObject shop_credit_menu;


    [Header("Shop_Agreement")]
    GameObject shopAgreementInstance;

	public GameObject shopAgreementWindow;
	public GameObject shopAgreementContent;
	
	GameObject shopTermInstance;

	public GameObject shopTermWindow;
	public GameObject shopTermContent;

	private void Awake() {
		if (instance != null) {
			Destroy(gameObject);
			return;
		}

		instance = this;		
	}

	// Use this for initialization
	void Start () {
        // Replaces any list assigned in the Inspector, so the list starts empty before the first
        // Clear_Icon_List.
        emblemIconList = new List<GameObject>();
        plyStatus_Canvas.SetActive(false);
        shop_diamond_menu.SetActive(false);
        // Runs before the event subscriptions below, so it writes the diamond and credit values
        // itself through the same update methods.
        plyStatusReset();
        if(uManager_script.instance.playerObj.isTutorial) {
            tut_Begin.SetActive(true);
            // During the tutorial the hangar goes into Interact state, and the flag is raised so
            // the change takes effect.
            hangar_manager_script.instance.currentState = Hangar_State.Interact;
            hangar_manager_script.instance._updateTrack = true;
        } else {
            tut_Begin.SetActive(false);
        }

        if (uManager_script.instance.playerObj.rankerUnlocked) {
            rankerMask.enabled = false;
        } else {
            rankerMask.enabled = true;
        }

        uManager_script.instance.playerObj.actionUpdateDiamond += UpdateDiamondText;
        uManager_script.instance.playerObj.actionUpdateCredit += UpdateCreditText;
    }

    private void OnDestroy()
    {
		// Unity's bool test on the object is false once the manager is destroyed, so this step is
		// skipped during teardown.
		if(uManager_script.instance)
		{
			uManager_script.instance.playerObj.actionUpdateDiamond -= UpdateDiamondText;
			uManager_script.instance.playerObj.actionUpdateCredit -= UpdateCreditText;
		}
    }
    // Update is called once per frame
    void Update () {
		
	}

    /// <summary>
    /// Copies every header and status field from playerObj and the season info. The logo textures
    /// change only when a current sigma info exists; otherwise they keep their old textures.
    /// </summary>
    public void plyStatusReset() {
        userName.text = uManager_script.instance.playerObj.playerName;
        expLevel.text = uManager_script.instance.playerObj.exp.ToString();
        expSlider.fillAmount = uManager_script.instance.playerObj.exp / uManager_script.instance.playerObj.expNext;
        // Shows the raw pair, for example "120 / 300", next to the fill bar.
        expValue.text = uManager_script.instance.playerObj.exp +" / "+ uManager_script.instance.playerObj.expNext;

        C_Sigma_Info _sigmaInfo = uManager_script.instance.currentSigmaInfo;
        if(_sigmaInfo != null)
        {
            logoImg.texture = _sigmaInfo.sigmaLogo;
            emblemImage.texture = _sigmaInfo.sigmaLogo;
        }
        playerName.text = uManager_script.instance.playerObj.playerName;
        iconName.text = uManager_script.instance.playerObj.rankName.ToString();
        rankLevel.text = uManager_script.instance.playerObj.rankLevel.ToString();
        UpdateDiamondText(uManager_script.instance.playerObj.diamond);
        UpdateCreditText(uManager_script.instance.playerObj.credit);

        seasonTimeOut.text = uManager_script.instance.playerObj.seasonInfo.seasonTimeOut.ToString();
        seasomLabel.text = uManager_script.instance.playerObj.seasonInfo.seasomLabel;
        seasomCount.text = uManager_script.instance.playerObj.seasonInfo.seasomCount.ToString();
        seasomNext.text = uManager_script.instance.playerObj.seasonInfo.seasomNext.ToString();
    }

    /// <summary>
    /// Subscribed to actionUpdateDiamond, so it receives the new count each time that event fires.
    /// </summary>
    void UpdateDiamondText(int diamond)
    {
        diamondR.text = diamond.ToString();
    }
    void UpdateCreditText(int credit)
    {
        creditR.text = credit.ToString();
    }
    // ### Player Status Window ###
    public void plyStats_OnPullDown() {
        plyStatusReset();
        plyStatus_Canvas.SetActive(true);
    }

    public void plyStats_OnPullUp() {
        if (plyStatus_Canvas.GetComponent<Animator>()) {
            Animator _closeAnim = plyStatus_Canvas.GetComponent<Animator>();
            _closeAnim.SetTrigger("close_trigger");
        }
        plyStatus_Canvas.SetActive(false);
    }

    //***** Player Status Name Changer
    public void plyStats_OnNameInput() {
        plyNameInput.SetActive(true);
        plyNameField.text = uManager_script.instance.playerObj.playerName;
    }

    public void plyStats_OnNameInputSave() {
        // An empty field is ignored and leaves the input panel open.
        if(plyNameField.text != string.Empty) {
            StartCoroutine(plyStatNameChange());
        }
    }

    IEnumerator plyStatNameChange() {
        // The callback only logs and, during the tutorial, sets nameChanged on success.
        yield return StartCoroutine(DB_Manager.instance._changeName(plyNameField.text, (DBServerResponse response) => {
            if (response == DBServerResponse.Success) {
                if (uManager_script.instance.playerObj.isTutorial) {
                    begin_Tutorial_script.instance.nameChanged = true;
                }
                Debug.Log("Name Registered");
            } else {
                Debug.Log("Name NOT Registered");
            }
        }));

        // Runs after the server call on either outcome, so the panel closes even when the name was
        // refused.
        plyNameInput.SetActive(false);
        plyStatusReset();
    }

    public void plyStats_OnNameCancel() {
        plyNameInput.SetActive(false);
    }

    //***** Player Status Icon Changer
    C_Sigma_Info FindItem(string currentSigma)
    {
        // Returns the first logo whose name compares equal to currentSigma, or null when none
        // does.
        return uManager_script.instance.plyCollectionHolder.sigmaLogo.Find((C_Sigma_Info item) =>
        {
            return item.name.CompareTo(currentSigma) == 0;
        });
    }
    public void plyStats_OnIconInput() {
        plyIconInput.SetActive(true);

        // Clearing first resets the content width, so each call rebuilds from scratch instead of
        // adding to old tabs.
        Clear_Icon_List();
        for (int i = 0; i < uManager_script.instance.plyCollectionHolder.sigmaLogo.Count; i++) {
            // Widens the content by 300 per tab on top of the reset width of 300. For example, 4
            // logos give 300 + 4 × 300 = 1500.
            emblemListContent.GetComponent<RectTransform>().sizeDelta = new Vector2(emblemListContent.GetComponent<RectTransform>().sizeDelta.x + 300, emblemListContent.GetComponent<RectTransform>().sizeDelta.y);
            emblemIconList.Add(Instantiate(emblemIconTab, emblemListContent.transform));

            Check_Icon_Tab(emblemIconList[i], i);
        }
    }

    /// <summary>
    /// Copies the logo's texture, name and title onto the tab and hooks its button to
    /// _On_Icon_Click. The tab matching mechCollection.currentSigma gets _set, a new marker and
    /// becomes _emblemChoosed.
    /// </summary>
    void Check_Icon_Tab(GameObject tab, int index) {
        logo_tab_script _script = tab.GetComponent<logo_tab_script>();
        _script.logoSlot.texture = uManager_script.instance.plyCollectionHolder.sigmaLogo[index].sigmaLogo;
        _script.indexOfList = index;
        _script.sigmaName = uManager_script.instance.plyCollectionHolder.sigmaLogo[index].name;
        _script.title = uManager_script.instance.plyCollectionHolder.sigmaLogo[index].logoTitle; ;
        _script.button.onClick.AddListener(_On_Icon_Click);

        if (uManager_script.instance.plyCollectionHolder.sigmaLogo[index].name == uManager_script.instance.mechCollection.currentSigma) {
            _script._set.SetActive(true);
            emblemSel = Instantiate(emblemIconSelected, tab.transform);
            emblemSel.transform.localPosition = Vector3.zero;
            emblemSel.SetActive(true);
            _emblemChoosed = index;
        }
    }

    void Clear_Icon_List() {
        emblemListContent.GetComponent<RectTransform>().sizeDelta = new Vector2(300, emblemListContent.GetComponent<RectTransform>().sizeDelta.y);

        if(emblemIconList.Count > 0) {
            for (int i = 0; i < emblemIconList.Count; i++) {
                Destroy(emblemIconList[i].gameObject);
            }

            emblemIconList.Clear();
        }
    }

    void _On_Icon_Click() {
        // The selected object is the clicked button, whose parent is the tab that holds
        // logo_tab_script.
        GameObject _icon = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.gameObject;

        Transform _tr = _icon.transform;
        // The one marker object is moved under the clicked tab rather than a new one being made;
        // it is made here when no tab matched the current sigma (or it went with the old tabs).
        if (!emblemSel) {
            emblemSel = Instantiate(emblemIconSelected, _tr.transform.parent);
            emblemSel.SetActive(true);
        }
        emblemSel.transform.SetParent(_tr.transform.parent);
        emblemSel.transform.localPosition = Vector3.zero;
        _emblemChoosed = _icon.transform.parent.GetComponent<logo_tab_script>().indexOfList;
    }

    public void plyStats_OnIconInputSave() {
        StartCoroutine(plyStatsIconChange());
    }

    IEnumerator plyStatsIconChange() {
        // Reads the chosen tab's sigma name and looks up its logo entry to get the logoId the
        // server expects.
        C_Sigma_Info item = FindItem(emblemIconList[_emblemChoosed].GetComponent<logo_tab_script>().sigmaName);
        yield return StartCoroutine(DB_Manager.instance._changeIcon(item.logoId, (DBServerResponse response) => {
            if (response == DBServerResponse.Success) {
                // currentSigma takes the logo's name, while playerObj.sigmaName takes its display
                // title.
                uManager_script.instance.currentSigma = emblemIconList[_emblemChoosed].GetComponent<logo_tab_script>().sigmaName;
                uManager_script.instance.playerObj.sigmaName = emblemIconList[_emblemChoosed].GetComponent<logo_tab_script>().title;

                plyIconInput.SetActive(false);
                // On success the picker closes and its tabs are destroyed. On failure it stays
                // open with the choice kept.
                Clear_Icon_List();
                plyStatusReset();
                uManager_script.instance.UpdatePlyModel();

                if (uManager_script.instance.playerObj.isTutorial) {
                    begin_Tutorial_script.instance.iconSelected = true;
                }

                Debug.Log("Icon Registered");
            } else {
                Debug.Log("Icon NOT Registered");
            }
        }));
    }

    public void plyStats_OnIconCancel() {
        plyIconInput.SetActive(false);
        Clear_Icon_List();
    }

    public void reloadTitleScreen() {
        // Clears the game-init flag before loading Hangar_000.
        uManager_script.instance.playerObj.isGameInnit = false;
        loading_scn_script.instance._Load(SceneList.Hangar_000, null);
    }

    public void _On_ShopDiamondOpen() {
        shop_diamond_menu.SetActive(true);
    }

    public void _On_ShopDiamondClose() {
        shop_diamond_menu.SetActive(false);
    }

    public void _On_ShopCreditOpen() {
        shop_credit_menu.SetActive(true);
    }

    public void _On_ShopCreditClose() {
        shop_credit_menu.SetActive(false);
    }

	#region Shop_Agreement
    public void OnShopAgreement_Open() {
        // Each call makes a new window at the scene root, and the field keeps only the latest one.
        shopAgreementInstance = Instantiate(shopAgreementWindow);
    }
	#endregion

	public void OnShopTerm_Open() {
        shopTermInstance = Instantiate(shopTermWindow);
    }
}
