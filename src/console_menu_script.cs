/*
 * Runs the hangar console's quest list and part shop, and each frame it reads and writes
 * hangar_manager_script.instance.currentState, so entering the shop closes the quests and the
 * quest state closes the shop. Quest tabs are built by matching the player's quest ID list against
 * the quest sequence prefabs, then sorted so new quests come first. The shop loads one part
 * category at a time in a coroutine that pulls each item from an asset bundle, makes a tab for it
 * and feeds the preview generator. Selecting a tab sets five stat targets that Update eases the
 * bars toward. A purchase goes through the confirm window, a DB_Manager request, a local ownership
 * and credit update, the result window, and an account refresh when the shop later closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Singleton console component: the first instance to run Start keeps the static reference, and
/// later copies destroy their own GameObject.
/// </summary>
public class console_menu_script : MonoBehaviour {

    public static console_menu_script instance;

    public GameObject topicMenu;

    public GameObject mapMenu;
    public GameObject mapGen;

    /// <summary>
    /// Title label whose UILocalization key SetConsoleTitle swaps between the default console title
    /// and the shop title.
    /// </summary>
    public Text consoleTopName;

    // menu ------------------------------------------------------------------

    [Space (10)]
    public GameObject questMenu;

    public Text questTopic;
    /// <summary>
    /// Parent of the quest tabs; _LoadQuestBlock stretches its bottom offset by 190 units per
    /// player quest entry.
    /// </summary>
    public GameObject questList;
    public GameObject questTab;
    public Text questDescription;

    /// <summary>
    /// Tabs from the last _LoadQuestBlock in creation order; SortQuestTabs reorders the hierarchy
    /// but not this list.
    /// </summary>
    public List<quest_list_info_script> _quests;
    public List<GameObject> _questTabs;

    // Shop menu -----------------------------------------------------------------
    [Space (10)]
    [Header ("Shop Menus")]

    public GameObject shopGenerator;
    public GameObject shopBG;

    public GameObject shopMenu;
    public GameObject shopList;
    public GameObject shopTab;
    public GameObject shopInfoButton;

    public Button shopBuyButton;

    /// <summary>
    /// Tabs are added in load order, so each item's itemIndex equals its position here, which
    /// TabHighlightSet relies on when it selects by index.
    /// </summary>
    public List<shopItem_list_info_script> _shopItems;
    /// <summary>
    /// Category icons indexed by the BundleType integer that _OnLoadBlock passes to
    /// IconHighlightSet.
    /// </summary>
    public List<GameObject> _selectionIcon;
    /// <summary>
    /// Five stat bars, filled in order from _enParam, _shParam, _amParam, _wepParam and _thParam by
    /// _ParamUpdate.
    /// </summary>
    public List<Image> _paramList;
    /// <summary>
    /// Targets the bars ease toward; they stay zero until a tab is selected, and then come from
    /// that tab's values.
    /// </summary>
    private float _enParam = 0.0f;
    private float _shParam = 0.0f;
    private float _amParam = 0.0f;
    private float _wepParam = 0.0f;
    private float _thParam = 0.0f;

    [Space (10)]
    [Header ("Shop Confirms Windows")]
    public RenderTexture _shopRenderTex;

    /// <summary>
    /// The confirm and result windows each carry a shop_confirm_script that is filled in before the
    /// window is shown.
    /// </summary>
    public GameObject _purchiseConfirm;
    public GameObject _purchiseNotEnough;
    public GameObject _purchiseResult;

    [Space (10)]
    public GameObject infoBox;
    public GameObject infoQuestBox;

    /// <summary>
    /// Part data loaded by _ReloadPartBundler for the preview, one field per category.
    /// </summary>
    [HideInInspector] public U_MechDrive_Info u_Driver;
    [HideInInspector] public U_MechHead_Info u_Head;
    [HideInInspector] public U_MechBody_Info u_Body;
    [HideInInspector] public U_MechArm_Info u_Arm;
    [HideInInspector] public U_MechLeg_Info u_Leg;
    [HideInInspector] public U_MechWeapon_Info u_Wep;

    [Space (10)]
    public Sprite emptyActionSprite;
    private SkillCollection skillCollection;

    /// <summary>
    /// List.Find gives the first tab flagged selected, or null when none is, and every caller
    /// checks for that null.
    /// </summary>
    private shopItem_list_info_script GetSelectShopItem () {
        return _shopItems.Find (s => s._isSelected);
    }

    /// <summary>
    /// Awake runs before OnEnable, which turns the quest menu back on, so the menu ends up visible
    /// whenever the object is enabled.
    /// </summary>
    void Awake () {
        questMenu.SetActive (false);
    }

    // Use this for initialization
    void Start () {

        // A second console that reaches Start finds the reference already set and removes itself.
        if (instance != null) {
            Destroy (gameObject);
            return;
        } else {
            instance = this;
        }

        // Cached for ActionInfoUpdate, so uManager_script.instance must exist by the time Start
        // runs.
        skillCollection = uManager_script.instance.skillCollection;
    }

    void OnEnable () {
        questMenu.SetActive (true);

        shopMenu.SetActive (false);
        shopBG.SetActive (false);
    }

    /// <summary>
    /// Closing both panels clears their tabs, releases the preview texture and applies any pending
    /// account refresh.
    /// </summary>
    void OnDisable () {
        _CloseQuest ();
        _CloseShop ();
    }

    // Update is called once per frame
    void Update () {
        // Runs every frame, so the state switch is reapplied continuously and not only when the
        // state changes.
        _MenuState ();
        _ParamUpdate ();
    }

    /// <summary>
    /// A null key falls back to the default console title key, which is how _CloseShop resets the
    /// label.
    /// </summary>
    void SetConsoleTitle(string key = null) {
        if (key == null)
            key = "console_name_top";

        consoleTopName.GetComponent<UILocalization>().Key = key;
    }

    void _MenuState () {

        switch (hangar_manager_script.instance.currentState) {
            case Hangar_State.Default:
                topicMenu.SetActive (true);
                // _OpenQuest switches the state to Quest, so Default lasts only one frame;
                // _CloseShop sets Default, so the quests reopen on the next frame.
                _OpenQuest ();
                break;

            case Hangar_State.Map:
                break;

            case Hangar_State.Quest:
                topicMenu.SetActive (true);
                // Called every frame in this state; _CloseShop skips its main work once shopMenu
                // is inactive, but it still resets the title key each time.
                _CloseShop ();
                break;

            case Hangar_State.Shop:
                topicMenu.SetActive (false);

                // Destroys any quest tabs on every frame in the shop state; after the first frame
                // the list is already empty.
                _CloseQuest ();
                break;
        }

    }

    /// <summary>
    /// 
    /// Quests Menu --------------------------------
    /// 
    /// </summary>
    public void _OpenQuest () {

        // The state check stops Update from rebuilding the tabs every frame; they load once per
        // entry into the Quest state.
        if (hangar_manager_script.instance.currentState != Hangar_State.Quest) {

            hangar_manager_script.instance.currentState = Hangar_State.Quest;

            _LoadQuestBlock ();

            questMenu.SetActive (true);
        }

    }

    public void _CloseQuest () {

        _ClearQuestBlock ();

        if (questMenu.activeSelf) {
            questMenu.SetActive (false);
        }
    }

    /// <summary>
    /// For each entry in the player's quest list, scans every quest sequence for the same questID
    /// and makes one tab per match, copying text and reward data from the sequence and the new flag
    /// from the player entry.
    /// </summary>
    void _LoadQuestBlock () {

        // Only the list is emptied here; the old tab objects are destroyed by _ClearQuestBlock,
        // which runs whenever _CloseQuest does.
        _quests.Clear ();

        for (int p = 0; p < uManager_script.instance.plyCollection.questIDList.Count; p++) {

            for (int i = 0; i < uManager_script.instance.questCollectionInfo.questSequences.Count; i++) {

                if (uManager_script.instance.questCollectionInfo.questSequences[i].GetComponent<quest_manager_script> ().questID == uManager_script.instance.plyCollection.questIDList[p].questID) {

                    Debug.Log ("Match! " + uManager_script.instance.questCollectionInfo.questSequences[i].GetComponent<quest_manager_script> ().questID + " : " + uManager_script.instance.plyCollection.questIDList[p].questID);

                    quest_manager_script questTemp = uManager_script.instance.questCollectionInfo.questSequences[i].GetComponent<quest_manager_script> ();

                    quest_list_info_script questItem = Instantiate (questTab, questList.transform).GetComponent<quest_list_info_script> ();

                    _quests.Add (questItem);

                    // Stores the position in the player's list, not in the sequence list, because
                    // that is what playerObj.questInfo.questIndex is compared against.
                    questItem.questIndex = p;

                    questItem.questID = questTemp.questID;
                    questItem.questArea = uManager_script.instance.plyCollection.questIDList[p].questArea;
                    questItem.questArea = questTemp.areaID;
                    questItem.questBlock = questTemp.blockID;

                    questItem._isNew = uManager_script.instance.plyCollection.questIDList[p]._isNew;

                    questItem.questDescription = questTemp.questDescription;
                    questItem.questRequire = questTemp.questRequire;
                    questItem.questReward = questTemp.questReward;
                    questItem.questTitle = questTemp.questTitle;

                    // A questIndex of -1 means no current quest, so in that case no tab starts
                    // active.
                    if (uManager_script.instance.playerObj.questInfo.questIndex != -1 && p == uManager_script.instance.playerObj.questInfo.questIndex)
                        questItem.active = true;
                    else
                        questItem.active = false;
                }
            }

            // Set on every pass, so it ends at -190 times the entry count: three entries give an
            // offset of -570. With no entries it is left unchanged.
            questList.GetComponent<RectTransform> ().offsetMin = new Vector2 (0f, -190f * (p + 1));
        }

        SortQuestTabs ();

        // The highlight is matched by quest ID, taken from the player's entry at the current quest
        // index.
        if (uManager_script.instance.playerObj.questInfo.questIndex != -1)
            _HighlightTabs (uManager_script.instance.plyCollection.questIDList[uManager_script.instance.playerObj.questInfo.questIndex].questID);

    }

    /// <summary>
    /// New quests first, and within each group the higher questID comes first; for example, (3 new,
    /// 5 old, 7 new) sorts to 7, 3, 5.
    /// </summary>
    void SortQuestTabs () {
        List<quest_list_info_script> _sortedQuests = new List<quest_list_info_script> (_quests);

        _sortedQuests.Sort ((a, b) => {
            if (a._isNew == b._isNew)
                return b.questID - a.questID;

            // When exactly one of the two quests is new, y minus x is -1 if a is the new one,
            // which puts a before b.
            int x = a._isNew ? 1 : 0;
            int y = b._isNew ? 1 : 0;

            return y - x;
        });

        // Moving each tab to the end in sorted order leaves the hierarchy, and so the layout, in
        // that order.
        _sortedQuests.ForEach (q => q.transform.SetAsLastSibling ());
    }

    void _ClearQuestBlock () {

        _quests.ForEach (q => q.Destroy ());
        _quests.Clear ();
    }

    /// <summary>
    /// Every tab whose questID matches is marked active and all the others are cleared, so
    /// duplicate IDs would all light up.
    /// </summary>
    public void _HighlightTabs (int _id) {
        for (int i = 0; i < _quests.Count; i++) {
            if (_quests[i].questID != _id)
                _quests[i].active = false;
            else
                _quests[i].active = true;
        }
    }

    /// <summary>
    /// 
    /// Shop Menu ------------------------------
    /// 
    /// </summary>

    public void _OpenShop () {

        SetConsoleTitle ("console_name_shop");

        _purchiseConfirm.SetActive (false);
        _purchiseNotEnough.SetActive (false);

        // _MenuState reads this state on the next frame and closes the quest panel.
        hangar_manager_script.instance.currentState = Hangar_State.Shop;

        shopMenu.SetActive (true);
        shopBG.SetActive (true);

        hangar_manager_script.instance._updateTrack = true;

        // Opening the shop always starts on the drive category.
        _OnLoadBlock ((int) Collection_Reference.BundleType.drive);

    }

    public void _CloseShop () {

        SetConsoleTitle (); // Just reset to null

        // _CloseShop runs every frame in the Quest state, so this check keeps the teardown to once
        // per real close.
        if (shopMenu.activeSelf) {

            // The account refresh happens at most once per shop session, and only after a purchase
            // result has been acknowledged.
            if (isBuyDirty) {
                isBuyDirty = false;
                if (uManager_script.instance)
                    uManager_script.instance.UpdateAccount ();
            }

            _shopRenderTex.Release ();
            _ClearShopBlock ();

            hangar_manager_script.instance.currentState = Hangar_State.Default;

            shopMenu.SetActive (false);
            shopBG.SetActive (false);

            ShopGeneratorReset ();

            hangar_manager_script.instance._updateTrack = true;
        }
    }

    /// <summary>
    /// Set by _OnResultOk and consumed by _CloseShop.
    /// </summary>
    bool isBuyDirty = false;

    /// <summary>
    /// Handle of the running category load; the coroutine clears it when it finishes.
    /// </summary>
    Coroutine loadItemBlockBundleCoroutine;

    [EnumAction (typeof (Collection_Reference.BundleType))]
    public void _OnLoadBlock (int bundleType) {
        // Converts the inspector's integer to the enum; the same integer also indexes the category
        // icons.
        Collection_Reference.BundleType bt = TypeData.ToType<Collection_Reference.BundleType> (bundleType);

        ShopGeneratorReset ();
        _ClearShopBlock ();

        IconHighlightSet (bundleType);

        // Stopping the previous load keeps two loops from appending tabs to _shopItems at the same
        // time after the list was cleared.
        if (loadItemBlockBundleCoroutine != null)
            StopCoroutine(loadItemBlockBundleCoroutine);

        loadItemBlockBundleCoroutine = StartCoroutine (_LoadShopItemBlock (bt));
    }

    IEnumerator _LoadShopItemBlock (Collection_Reference.BundleType bundleType) {
        // A normalized position of 1 scrolls the list back to the top for the new category.
        shopList.transform.parent.GetComponent<ScrollRect> ().verticalNormalizedPosition = 1f;

        // The first item in the category is always the one selected after loading.
        int selected = 0;
        bool isSale = false;

        List<string> shopMechList = null;
        List<string> plyMechList = null;

        switch (bundleType) {
            case Collection_Reference.BundleType.drive:
                shopMechList = uManager_script.instance.shopCollectionHolder.mechDriveList;
                plyMechList = uManager_script.instance.plyCollection.mechDriveList;
                break;
            case Collection_Reference.BundleType.head:
                shopMechList = uManager_script.instance.shopCollectionHolder.mechHeadList;
                plyMechList = uManager_script.instance.plyCollection.mechHeadList;
                break;
            case Collection_Reference.BundleType.body:
                shopMechList = uManager_script.instance.shopCollectionHolder.mechBodyList;
                plyMechList = uManager_script.instance.plyCollection.mechBodyList;
                break;
            case Collection_Reference.BundleType.arm:
                shopMechList = uManager_script.instance.shopCollectionHolder.mechArmList;
                plyMechList = uManager_script.instance.plyCollection.mechArmList;
                break;
            case Collection_Reference.BundleType.leg:
                shopMechList = uManager_script.instance.shopCollectionHolder.mechLegList;
                plyMechList = uManager_script.instance.plyCollection.mechLegList;
                break;
            case Collection_Reference.BundleType.wep:
                shopMechList = uManager_script.instance.shopCollectionHolder.mechWepList;
                plyMechList = uManager_script.instance.plyCollection.mechWepList;
                break;
        }

        // Each item waits for its bundle to finish loading before the next one starts, so tabs
        // appear one at a time in list order.
        for (int i = 0; i < shopMechList.Count; i++) {

            U_MechBase mechInfo = null;

            // The callback casts with as, so mechInfo is null if the loaded object is not a
            // U_MechBase.
            yield return StartCoroutine(uManager_script.instance.uBundle.LoadBundle(bundleType, shopMechList[i], delegate (UnityEngine.Object info) {
                mechInfo = info as U_MechBase;
            }));

            // Fields are written onto the tab template and the template is then instantiated, so
            // each clone carries the values set just before it was made.
            GameObject itemObj = shopTab;
            shopItem_list_info_script sList = itemObj.GetComponent<shopItem_list_info_script>();

            // Runs for each non-drive item, so after the loop the preview shows the last item's
            // model. The focus index is the enum value minus one, in line with the 0 to 4 that
            // _ReloadPartBundler uses for head through weapon.
            if (bundleType > Collection_Reference.BundleType.drive) {
                ShopGeneratorInnit (mechInfo.previewModel, (int) bundleType - 1);
            }

            sList.bundleType = bundleType;

            sList.itemIndex = i;
            sList.iIcon = mechInfo.uIcon;
            sList.iName = mechInfo.uName;

            sList.iBundlerName = shopMechList[i];
            sList.bundlerIndex = i;

            sList.rankCost = mechInfo.uRank;

            sList._enParam = mechInfo.uCore;
            sList._shParam = mechInfo.uShield;
            sList._amParam = mechInfo.uArmor;
            sList._wepParam = mechInfo.uWeapon;
            sList._thParam = mechInfo.uTruster;

            sList.shopID = mechInfo.shopID;

            // Set Action Infomation
            ActionInfoUpdate (mechInfo.offense1Type, sList, 1);
            ActionInfoUpdate (mechInfo.offense2Type, sList, 2);
            ActionInfoUpdate (mechInfo.defense1Type, sList, 3);
            ActionInfoUpdate (mechInfo.defense2Type, sList, 4);

            // A cost of -1 marks a part the player owns; only parts whose asset name is missing
            // from the player's list get their real price.
            sList.itemCost = -1;
            sList._isSelected = false;

            if (!plyMechList.Contains(mechInfo.name)) {
                sList.itemCost = mechInfo.uCost;
            } 

            _shopItems.Add (Instantiate (itemObj, shopList.transform).GetComponent<shopItem_list_info_script> ());

            // IsSale is read from the template while it holds the selected item's data, before
            // later items overwrite it.
            if (i == selected)
                isSale = sList.IsSale ();
        }

        TabHighlightSet (selected, isSale);

        loadItemBlockBundleCoroutine = null;
    }
    /// <summary>
    /// Called with a tab's data: it reloads the preview for that part, sets the bar targets
    /// directly, and then selects the tab by itemIndex.
    /// </summary>
    public void _ReloadBundler (shopItem_list_info_script info) {

        StartCoroutine (_ReloadPartBundler (info.bundlerIndex, info.bundleType));

        _enParam = info._enParam;
        _shParam = info._shParam;
        _amParam = info._amParam;
        _wepParam = info._wepParam;
        _thParam = info._thParam;

        TabHighlightSet (info.itemIndex, info.IsSale ());
    }
    IEnumerator _ReloadPartBundler (int partIndex, Collection_Reference.BundleType bundleType) {
        // Drive parts get no preview model; the generator is only cleared.
        if (bundleType == Collection_Reference.BundleType.drive) {
            ShopGeneratorReset ();

        } else if (bundleType == Collection_Reference.BundleType.head) {
            yield return StartCoroutine (uManager_script.instance.uBundle.LoadBundle (Collection_Reference.BundleType.head, uManager_script.instance.shopCollectionHolder.mechHeadList[partIndex], delegate (UnityEngine.Object d) {
                u_Head = d as U_MechHead_Info;
            }));
            // The generator is reset only after the bundle arrives, so the old preview stays
            // visible while the load runs.
            ShopGeneratorReset ();
            ShopGeneratorInnit (u_Head.uModel, 0);

        } else if (bundleType == Collection_Reference.BundleType.body) {
            yield return StartCoroutine (uManager_script.instance.uBundle.LoadBundle (Collection_Reference.BundleType.body, uManager_script.instance.shopCollectionHolder.mechBodyList[partIndex], delegate (UnityEngine.Object d) {
                u_Body = d as U_MechBody_Info;
            }));
            ShopGeneratorReset ();
            ShopGeneratorInnit (u_Body.uModel, 1);

        } else if (bundleType == Collection_Reference.BundleType.arm) {
            yield return StartCoroutine (uManager_script.instance.uBundle.LoadBundle (Collection_Reference.BundleType.arm, uManager_script.instance.shopCollectionHolder.mechArmList[partIndex], delegate (UnityEngine.Object d) {
                u_Arm = d as U_MechArm_Info;
            }));
            ShopGeneratorReset ();
            ShopGeneratorInnit (u_Arm.uModel, 2);

        } else if (bundleType == Collection_Reference.BundleType.leg) {
            yield return StartCoroutine (uManager_script.instance.uBundle.LoadBundle (Collection_Reference.BundleType.leg, uManager_script.instance.shopCollectionHolder.mechLegList[partIndex], delegate (UnityEngine.Object d) {
                u_Leg = d as U_MechLeg_Info;
            }));
            ShopGeneratorReset ();
            ShopGeneratorInnit (u_Leg.uModel, 3);

        } else if (bundleType == Collection_Reference.BundleType.wep) {
            yield return StartCoroutine (uManager_script.instance.uBundle.LoadBundle (Collection_Reference.BundleType.wep, uManager_script.instance.shopCollectionHolder.mechWepList[partIndex], delegate (UnityEngine.Object d) {
                u_Wep = d as U_MechWeapon_Info;
            }));
            ShopGeneratorReset ();
            // The weapon preview uses the left-hand model.
            ShopGeneratorInnit (u_Wep.uModel_L, 4);
        }
    }

    void IconHighlightSet (int index) {

        for (int i = 0; i < _selectionIcon.Count; i++) {
            if (i == index)
                _selectionIcon[i].GetComponent<ui_icon_highlight> ()._isSelected = true;
            else
                _selectionIcon[i].GetComponent<ui_icon_highlight> ()._isSelected = false;
        }
    }

    /// <summary>
    /// Selects the tab at index and clears every other tab; an index of -1 selects none and hides
    /// the info button.
    /// </summary>
    public void TabHighlightSet (int index, bool isSale) {

        for (int i = 0; i < _shopItems.Count; i++) {
            if (i == index) {

                _shopItems[i]._isSelected = true;

                // The bar targets only change when a real tab is selected.
                _enParam = _shopItems[i].GetComponent<shopItem_list_info_script> ()._enParam;
                _shParam = _shopItems[i].GetComponent<shopItem_list_info_script> ()._shParam;
                _amParam = _shopItems[i].GetComponent<shopItem_list_info_script> ()._amParam;
                _wepParam = _shopItems[i].GetComponent<shopItem_list_info_script> ()._wepParam;
                _thParam = _shopItems[i].GetComponent<shopItem_list_info_script> ()._thParam;

            } else {
                _shopItems[i]._isSelected = false;
            }
        }

        shopInfoButton.SetActive (index >= 0);

        // The buy button only works for an item that IsSale reports as on sale.
        shopBuyButton.interactable = isSale;
    }

    /// <summary>
    /// Fills one of the four action slots on a tab with a skill icon and type; slot 1 and 2 are
    /// offense, 3 and 4 are defense, and any other value writes nothing.
    /// </summary>
    void ActionInfoUpdate (SpecialActionList actionType, shopItem_list_info_script shopList, int type) {

        SkillHolder tempSkill = skillCollection.GetSkill(actionType);

        Sprite tempIcon = emptyActionSprite;

        if (tempSkill != null) {
            tempIcon = tempSkill.icon;
        } else {
            // An unknown skill is stored as No_Action with the empty sprite, which the info box
            // then shows without skill text.
            actionType = SpecialActionList.No_Action;
        }

        if (type == 1) {
            shopList.offense1Icon = tempIcon;
            shopList.offense1Type = actionType;
        }
        if (type == 2) {
            shopList.offense2Icon = tempIcon;
            shopList.offense2Type = actionType;
        }

        if (type == 3) {
            shopList.defense1Icon = tempIcon;
            shopList.defense1Type = actionType;
        }
        if (type == 4) {
            shopList.defense2Icon = tempIcon;
            shopList.defense2Type = actionType;
        }
    }

    /// <summary>
    /// 
    /// Shop Generator -----------------------------
    /// 
    /// </summary>

    void ShopGeneratorInnit (GameObject part, int camFocus) {

        // The part and camera focus are assigned before the generator object is activated.
        shopGenerator.GetComponent<shop_generator_script> ().mechPart = part;
        shopGenerator.GetComponent<shop_generator_script> ().camFocus = camFocus;

        shopGenerator.SetActive (true);

    }
    void ShopGeneratorReset () {

        // The render texture is released on every reset, while OnClose is only called on a
        // generator that is active.
        _shopRenderTex.Release ();

        if (shopGenerator.activeSelf) {
            shopGenerator.GetComponent<shop_generator_script> ().OnClose ();
        }
    }

    /// <summary>
    /// Destroys every shop tab and empties the list so a new category can start again from index 0.
    /// </summary>
    void _ClearShopBlock () {
        for (int i = 0; i < _shopItems.Count; i++) {
            _shopItems[i].Destroy ();
        }
        _shopItems.Clear ();
    }

    /// <summary>
    /// 
    /// Others
    /// 
    /// </summary>

    void _ParamUpdate () {

        // Each bar eases toward its value divided by half of totalParamRange. With a range of 200
        // and a value of 50 the target is 0.5; at 60 fps and a multiplier of 1, t is about 0.04,
        // so each frame closes about 4 percent of the gap. Mathf.Lerp clamps t to the range 0 to
        // 1.
        _paramList[0].fillAmount = Mathf.Lerp (_paramList[0].fillAmount, _enParam / (uManager_script.instance.mechColectHolder.totalParamRange * 0.5f), Time.deltaTime * time_manager_script.time_Multiply * 2.5f);
        _paramList[1].fillAmount = Mathf.Lerp (_paramList[1].fillAmount, _shParam / (uManager_script.instance.mechColectHolder.totalParamRange * 0.5f), Time.deltaTime * time_manager_script.time_Multiply * 2.5f);
        _paramList[2].fillAmount = Mathf.Lerp (_paramList[2].fillAmount, _amParam / (uManager_script.instance.mechColectHolder.totalParamRange * 0.5f), Time.deltaTime * time_manager_script.time_Multiply * 2.5f);
        _paramList[3].fillAmount = Mathf.Lerp (_paramList[3].fillAmount, _wepParam / (uManager_script.instance.mechColectHolder.totalParamRange * 0.5f), Time.deltaTime * time_manager_script.time_Multiply * 2.5f);
        _paramList[4].fillAmount = Mathf.Lerp (_paramList[4].fillAmount, _thParam / (uManager_script.instance.mechColectHolder.totalParamRange * 0.5f), Time.deltaTime * time_manager_script.time_Multiply * 2.5f);

    }

    /// <summary>
    /// 
    /// Buy Function ------------------------
    /// 
    /// </summary>

    public void _OnConfirmPurchise () {

        // With nothing selected the button does nothing.
        shopItem_list_info_script tempItem = GetSelectShopItem();

        if (tempItem) {

            // Compares player credit with the selected tab's cost; if there is too little, the
            // not-enough window opens instead.
            if (uManager_script.instance.playerObj.credit >= tempItem.itemCost) {

                shop_confirm_script temp = _purchiseConfirm.GetComponent<shop_confirm_script> ();

                temp.itemCost.text = tempItem.itemCost.ToString ();
                // The localized confirm text is a format string that receives the item name.
                temp.itemName.text = string.Format(LocalizationHelper.GetTextByKey(LocCSV.UI, "shop_buy_confirm"), tempItem.iName);
                temp.itemIcon.sprite = tempItem.iconUI.sprite;
                temp.iBundlerName = tempItem.iBundlerName;
                temp.bundleType = tempItem.bundleType;

                temp.shopIds = tempItem.shopID;

                // Buttons are re-enabled here each time, after _OnBuyPurchise turned them off for
                // the previous request.
                temp.EnableButtons (true);

                _purchiseConfirm.SetActive (true);

            } else {

                _purchiseNotEnough.SetActive (true);

            }
        }

    }

    public void _OnNotEnoughtOpenCredit () {

        _purchiseNotEnough.SetActive (false);

    }

    public void _OnBuyPurchise () {

        var confirmScript = _purchiseConfirm.GetComponent<shop_confirm_script>();
        // The confirm buttons stay off while the server request is pending.
        confirmScript.EnableButtons(false);

        U_PlayerCollection_Info userCol = uManager_script.instance.plyCollection;
        List<string> mechList = null;

        // Picks the player's owned list for the category of the item being confirmed, so a success
        // can record ownership locally.
        switch (confirmScript.bundleType) {
            case Collection_Reference.BundleType.drive:
                mechList = userCol.mechDriveList;
                break;
            case Collection_Reference.BundleType.head:
                mechList = userCol.mechHeadList;
                break;
            case Collection_Reference.BundleType.body:
                mechList = userCol.mechBodyList;
                break;
            case Collection_Reference.BundleType.arm:
                mechList = userCol.mechArmList;
                break;
            case Collection_Reference.BundleType.leg:
                mechList = userCol.mechLegList;
                break;
            case Collection_Reference.BundleType.wep:
                mechList = userCol.mechWepList;
                break;
        }

        // The shop ID is copied from the confirm window before the request starts.
        int shopId = confirmScript.shopIds;
        
        StartCoroutine(DB_Manager.instance._buyPart(shopId, delegate (DBServerResponse response) {
            if (response == DBServerResponse.Success) {
                // Adding the asset name makes later category loads treat the part as owned and
                // give it a cost of -1.
                mechList.Add(confirmScript.iBundlerName);

                // Uses whichever tab is selected when the response arrives.
                PostShopConfirm(GetSelectShopItem());

                Debug.Log("Part Purchised : ");
            } else {
                // On failure the confirm window just closes, with no credit change.
                _purchiseConfirm.SetActive(false);
                Debug.Log("Part Purchised Fail! : ");
            }
        }));
    }

    /// <summary>
    /// Marks the account for refresh; the refresh itself waits until the shop closes.
    /// </summary>
    public void _OnResultOk () {

        isBuyDirty = true;
        _purchiseResult.SetActive (false);
    }

    void PostShopConfirm (shopItem_list_info_script shopItem) {
        // Credit is reduced locally by the price, then the cost is set to -1 so the tab shows the
        // part as owned.
        uManager_script.instance.playerObj.credit -= shopItem.itemCost;
        shopItem.itemCost = -1;
        shopItem.UpdateDisplay();

        shop_confirm_script temp = _purchiseResult.GetComponent<shop_confirm_script> ();

        temp.itemCost.text = shopItem.itemCost.ToString ();
        temp.itemName.text = shopItem.iName;
        temp.itemIcon.sprite = shopItem.iconUI.sprite;
        temp.iBundlerName = shopItem.iBundlerName;

        temp.bundleType = shopItem.bundleType;

        temp.shopIds = shopItem.shopID;

        _purchiseConfirm.SetActive (false);
        _purchiseResult.SetActive (true);

        // Reselecting the same tab recomputes IsSale after the change, which updates the buy
        // button.
        TabHighlightSet (shopItem.itemIndex, shopItem.IsSale());
    }

    public void _OnCancelPurchise () {

        _purchiseConfirm.SetActive (false);

    }
    public void _OnCancelNotEnough () {

        _purchiseNotEnough.SetActive (false);

    }

    /// <summary>
    /// 
    /// Info Box Function ---------------------
    /// 
    /// </summary>

    public void _OnInfoBox () {

        // Copies the selected tab's name, icon, five stats and four action slots into the info
        // box, then shows it.
        shopItem_list_info_script tempItem = GetSelectShopItem ();

        if (tempItem) {
            info_box_script temp = infoBox.GetComponent<info_box_script> ();

            temp.iconImg.sprite = tempItem.iconUI.sprite;
            temp.nameText.text = tempItem.iName;
            temp.enParam.text = tempItem._enParam.ToString ();
            temp.shParam.text = tempItem._shParam.ToString ();
            temp.amParam.text = tempItem._amParam.ToString ();
            temp.weapParam.text = tempItem._wepParam.ToString ();
            temp.thParam.text = tempItem._thParam.ToString ();

            temp.offense1Icon.sprite = tempItem.offense1Icon;
            temp.offense1Type = tempItem.offense1Type;
            // No_Action shows only its display name, with an empty second line and no skill info.
            temp.offense1Info.text = Skill.GetDisplayName (tempItem.offense1Type) + "\n" + (tempItem.offense1Type == SpecialActionList.No_Action ? string.Empty : Skill.GetInfo (tempItem.offense1Type));
            temp.offense2Icon.sprite = tempItem.offense2Icon;
            temp.offense2Type = tempItem.offense2Type;
            temp.offense2Info.text = Skill.GetDisplayName (tempItem.offense2Type) + "\n" + (tempItem.offense2Type == SpecialActionList.No_Action ? string.Empty : Skill.GetInfo (tempItem.offense2Type));
            temp.defense1Icon.sprite = tempItem.defense1Icon;
            temp.defense1Type = tempItem.defense1Type;
            temp.defense1Info.text = Skill.GetDisplayName (tempItem.defense1Type) + "\n" + (tempItem.defense1Type == SpecialActionList.No_Action ? string.Empty : Skill.GetInfo (tempItem.defense1Type));
            temp.defense2Icon.sprite = tempItem.defense2Icon;
            temp.defense2Type = tempItem.defense2Type;
            temp.defense2Info.text = Skill.GetDisplayName (tempItem.defense2Type) + "\n" + (tempItem.defense2Type == SpecialActionList.No_Action ? string.Empty : Skill.GetInfo (tempItem.defense2Type));

            temp._ShowInfoBox ();
        }

    }

    public void _OnQuestInfoBox (string questTitle, int questRequire, int questReward, string questDescription) {

        quest_infoBox_script temp = infoQuestBox.GetComponent<quest_infoBox_script> ();

        temp.questTitle.text = questTitle;
        temp.questRequire.text = questRequire.ToString ();
        // The reward is shown with a C suffix after the number.
        temp.questReward.text = questReward.ToString () + "C";
        temp.questDescription.text = questDescription;

        infoQuestBox.SetActive (true);
    }

    public void _OnCloseQuestInfo () {
        infoQuestBox.SetActive (false);
    }
}
