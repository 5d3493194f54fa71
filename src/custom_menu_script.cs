/*
 * Runs a mech customization menu in Unity: it lists the parts held in plyCollectionHolder, lets
 * the player preview swapping them on the current mech, then either commits the choice to the
 * server or rolls it back. Each List_On* handler switches from the part overview (customPart) to
 * the item canvas, rebuilds one row per part through Build_ItemList, and points the render camera
 * animator at that slot. UpdateViz writes a previewed part straight into mechColectHolder and
 * records its shop id, which List_OnCheck later sends through DB_Manager; List_OnCancel instead
 * copies back the snapshot that FillPreviousSet took. The part data, current loadout and skill
 * lookup all live on the shared uManager_script.instance, and Update eases the five stat bars
 * toward its totals every frame.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// Only the first copy to reach Start keeps running; any later copy destroys its own GameObject
/// there.
/// </summary>
public class custom_menu_script : MonoBehaviour
{

    /// <summary>
    /// Assigned in Start by the surviving copy; a later copy finds it non-null and removes itself.
    /// </summary>
    public static custom_menu_script instance;

    /// <summary>
    /// Camera animator driven by seven bool parameters, one per slot: each List_On* handler sets
    /// its own bool to true and defaultRenderCam sets all seven to false.
    /// </summary>
    public Animator renderCamControl;

    /// <summary>
    /// Overview panel of the fitted parts; the handlers keep it and itemCanvas in opposite states,
    /// so only one of them is shown at a time.
    /// </summary>
    public GameObject customPart;
    public GameObject itemCanvas;
    /// <summary>
    /// Parent of the instantiated rows; Build_ItemList stretches its RectTransform bottom offset
    /// and Clean_ItemList resets both offsets to zero.
    /// </summary>
    public GameObject rollList;
    /// <summary>
    /// Prefab for one list row; it must carry an item_list_info_script, which Build_ItemList reads
    /// right after instantiating it.
    /// </summary>
    public GameObject tabs;
    /// <summary>
    /// Apply button, made non-interactable by UpdateViz when the previewed item is flagged
    /// equipped.
    /// </summary>
    public Button itemApply;
    /// <summary>
    /// Rows currently on screen, in build order; a row's position here equals the itemIndex written
    /// into it, which TabHighlightSet relies on.
    /// </summary>
    public List<GameObject> newList;
    /// <summary>
    /// Localization keys for the five stat labels, in the same order ParamCollector packs values:
    /// core, shield, armor, weapon, thruster.
    /// </summary>
    private static string[] parameterNames = { "shop_tag_core", "shop_tag_shield", "shop_tag_armor", "shop_tag_weapon", "shop_tag_thruster" };

    /// <summary>
    /// Info panel carrying an info_box_script, which _FillInfoBox fills and then shows.
    /// </summary>
    [Space(10f)]
    public GameObject infoBox;
    /// <summary>
    /// Tint for action slots that hold a skill; infoDeactiveColor tints slots set to No_Action.
    /// </summary>
    public Color infoActiveColor;
    public Color infoDeactiveColor;

    /// <summary>
    /// Sprite shown by DisplayIcon in an action slot whose type is No_Action.
    /// </summary>
    [Space(10f)]
    public Sprite act00Sprite;
    /// <summary>
    /// Four action slot images; UpdateActionIcon decides which offense or defense type each one
    /// shows.
    /// </summary>
    public Image act01Icon;
    public Image act02Icon;
    public Image act03Icon;
    public Image act04Icon;
    /// <summary>
    /// Cached in Awake from the shared manager and used by both DisplayIcon and _FillInfoBox.
    /// </summary>
    private SkillCollection skillCollection;

    /// <summary>
    /// Snapshot of the seven part slots taken by FillPreviousSet; RestorePreviousSet writes these
    /// back when the player cancels.
    /// </summary>
    private U_MechArm_Info previousArmSet;
    private U_MechBody_Info previousBodySet;
    private U_MechDrive_Info previousDriveSet;
    private U_MechHead_Info previousHeadSet;
    private U_MechLeg_Info previousLegSet;
    private U_MechWeapon_Info previousWepLSet;
    private U_MechWeapon_Info previousWepRSet;
    
    /// <summary>
    /// Part icons on the overview, redrawn by UpdatePartIcon from the live loadout.
    /// </summary>
    public Image headIcon;
    public Image bodyIcon;
    public Image armIcon;
    public Image legIcon;
    public Image wepLIcon;
    public Image wepRIcon;
    public Image DriveIcon;

    /// <summary>
    /// Shop id of the part most recently previewed in UpdateViz; starts at 0, and List_OnCheck only
    /// contacts the server when it is above zero.
    /// </summary>
    private int setPartId;
    /// <summary>
    /// 0 for head, body, arm, leg and drive, 1 for the right weapon and 2 for the left, as set in
    /// UpdateViz and sent together with setPartId.
    /// </summary>
    private int setPartType;
    
    /// <summary>
    /// Fill images for the stat bars in parameterNames order; _ParamUpdate reads indices 0 to 4, so
    /// the list needs at least five entries.
    /// </summary>
    public List<Image> _paramList;
    
    /// <summary>
    /// Sprite used in the info box for an action slot whose skill lookup returns null.
    /// </summary>
    [Space(10f)]
    public Sprite emptyActionSprite;


    /// <summary>
    /// Caches the skill lookup; uManager_script.instance must already be assigned when this Awake
    /// runs, or the access throws.
    /// </summary>
    private void Awake()
    {
        skillCollection = uManager_script.instance.skillCollection;
    }

    // Use this for initialization
    private void Start()
    {
        // Unity runs Start after Awake and after the first OnEnable, so this copy has already
        // redrawn itself once before a duplicate is removed here.
        if (instance != null)
        {
            Destroy(this.gameObject);
            return;
        }

        instance = this;
        // Opens on the overview with the item list hidden and takes the first loadout snapshot.
        customPart.SetActive(true);
        itemCanvas.SetActive(false);
        FillPreviousSet();
    }

    private void OnEnable()
    {
        // Each time the menu is shown it resets the camera, returns to the overview, retakes the
        // snapshot from the live loadout and redraws both icon sets, so a later cancel returns to
        // the loadout as it stood when the menu opened.
        defaultRenderCam();
        customPart.SetActive(true);
        itemCanvas.SetActive(false);
        FillPreviousSet();
        UpdateActionIcon();
        UpdatePartIcon();
    }

    /// <summary>
    /// Copies the seven current part slots of mechColectHolder into the previous* fields so a
    /// cancel can put them back.
    /// </summary>
    private void FillPreviousSet()
    {
        previousArmSet = uManager_script.instance.mechColectHolder.currentArmSet;
        previousBodySet = uManager_script.instance.mechColectHolder.currentBodySet;
        previousDriveSet = uManager_script.instance.mechColectHolder.currentDriveSet;
        previousHeadSet = uManager_script.instance.mechColectHolder.currentHeadSet;
        previousLegSet = uManager_script.instance.mechColectHolder.currentLegSet;
        previousWepLSet = uManager_script.instance.mechColectHolder.currentWepLSet;
        previousWepRSet = uManager_script.instance.mechColectHolder.currentWepRSet;
    }

    /// <summary>
    /// Inverse of FillPreviousSet: writes each of the seven snapshot slots back into
    /// mechColectHolder, undoing any UpdateViz previews made since the snapshot was taken.
    /// </summary>
    private void RestorePreviousSet()
    {
        uManager_script.instance.mechColectHolder.currentArmSet = previousArmSet;
        uManager_script.instance.mechColectHolder.currentBodySet = previousBodySet;
        uManager_script.instance.mechColectHolder.currentDriveSet = previousDriveSet;
        uManager_script.instance.mechColectHolder.currentHeadSet = previousHeadSet;
        uManager_script.instance.mechColectHolder.currentLegSet = previousLegSet;
        uManager_script.instance.mechColectHolder.currentWepLSet = previousWepLSet;
        uManager_script.instance.mechColectHolder.currentWepRSet = previousWepRSet;
    }

    // Update is called once per frame
    private void Update()
    {
        // The bars ease toward the live totals every frame, including while the item list is open,
        // so a previewed part shows in the bars before it is confirmed.
        _ParamUpdate();
    }


    #region DRIVE_ENGINE___
    /// <summary>
    /// Opens the drive list: focuses the camera on the drive, swaps the panels, clears old rows,
    /// then builds one row per entry in mechDriveList, marking the entry that compares equal (==)
    /// to currentDriveSet as both equipped and selected.
    /// </summary>
    public void List_OnDrive()
    {
        renderCamControl.SetBool("drive", true);

        customPart.SetActive(false);
        itemCanvas.SetActive(true);

        Clean_ItemList();

        // With an empty list the item canvas still opens, already cleared, and only a log line is
        // written.
        if (uManager_script.instance.plyCollectionHolder.mechDriveList.Count > 0)
        {
            for (int i = 0; i < uManager_script.instance.plyCollectionHolder.mechDriveList.Count; i++)
            {
                bool select = false;

                if (uManager_script.instance.plyCollectionHolder.mechDriveList[i] == uManager_script.instance.mechColectHolder.currentDriveSet)
                {
                    select = true;
                }

                // Stats are packed in parameterNames order so Build_ItemList can pair label i with
                // value i.
                List<float> paramList = ParamCollector(uManager_script.instance.plyCollectionHolder.mechDriveList[i].uCore,uManager_script.instance.plyCollectionHolder.mechDriveList[i].uShield,
                    uManager_script.instance.plyCollectionHolder.mechDriveList[i].uArmor, uManager_script.instance.plyCollectionHolder.mechDriveList[i].uWeapon,uManager_script.instance.plyCollectionHolder.mechDriveList[i].uTruster);

                // Index i is used only for the list height; the row's own itemIndex comes from
                // newList.Count, which equals i here because Clean_ItemList emptied newList first.
                Build_ItemList(uManager_script.instance.plyCollectionHolder.mechDriveList[i].uIcon, uManager_script.instance.plyCollectionHolder.mechDriveList[i].uName, "drive",
                    select, select, i, paramList);
            }
        }
        else
        {
            Debug.Log("NO DRIVE ITEM!");
        }
    }
    #endregion

    #region WEAPON_SYSTEM_LEFT___
    /// <summary>
    /// Lists every entry of the shared mechWepList for the left hand. Both hands draw from this one
    /// list, so a weapon in either hand is flagged equipped (select), while only the one in
    /// currentWepLSet is highlighted (mark).
    /// </summary>
    public void List_OnWepL()
    {
        

        renderCamControl.SetBool("wepL", true);

        customPart.SetActive(false);
        itemCanvas.SetActive(true);
        Clean_ItemList();
        // Live loadout; its two weapon slots decide each row's flags.
        U_MechCollection_Holder tmpHolder = uManager_script.instance.mechColectHolder;

        if (uManager_script.instance.plyCollectionHolder.mechWepList.Count > 0)
        {
            for (int i = 0; i < uManager_script.instance.plyCollectionHolder.mechWepList.Count; i++)
            {

                bool select = false;
                bool mark = false;

                // Tested first, so a weapon that sits in both hands is treated as the left-hand
                // one and gets the highlight.
                if(uManager_script.instance.plyCollectionHolder.mechWepList[i] == tmpHolder.currentWepLSet)
                {
                    select = true; mark = true;
                }
                else if (uManager_script.instance.plyCollectionHolder.mechWepList[i] == tmpHolder.currentWepRSet)
                {
                    select = true;
                }

                List<float> paramList = ParamCollector(uManager_script.instance.plyCollectionHolder.mechWepList[i].uCore, uManager_script.instance.plyCollectionHolder.mechWepList[i].uShield,
                uManager_script.instance.plyCollectionHolder.mechWepList[i].uArmor, uManager_script.instance.plyCollectionHolder.mechWepList[i].uWeapon, uManager_script.instance.plyCollectionHolder.mechWepList[i].uTruster);

                // select goes to the equipped flag and mark to the highlight; for example, a
                // weapon held only in the right hand appears equipped but not highlighted.
                Build_ItemList(uManager_script.instance.plyCollectionHolder.mechWepList[i].uIcon, uManager_script.instance.plyCollectionHolder.mechWepList[i].uName, "wep_L",
                    select, mark, i, paramList);
            }
        }
        else
        {
            Debug.Log("NO L WEP ITEM!");
        }
    }
    #endregion

    #region WEAPON_SYSTEM_RIGHT___

    /// <summary>
    /// Mirror of List_OnWepL with the hands swapped: the highlight follows currentWepRSet, and a
    /// weapon in the left hand shows as equipped only.
    /// </summary>
    public void List_OnWepR()
    {
       

        renderCamControl.SetBool("wepR", true);

        customPart.SetActive(false);
        itemCanvas.SetActive(true);
        Clean_ItemList();
        U_MechCollection_Holder tmpHolder = uManager_script.instance.mechColectHolder;

        if (uManager_script.instance.plyCollectionHolder.mechWepList.Count > 0)
        {
            for (int i = 0; i < uManager_script.instance.plyCollectionHolder.mechWepList.Count; i++)
            {

                bool select = false;
                bool mark = false;

                // Tested first, so a weapon in both hands is treated as the right-hand one here.
                if (uManager_script.instance.plyCollectionHolder.mechWepList[i] == tmpHolder.currentWepRSet)
                {
                    select = true; mark = true;
                }
                else if (uManager_script.instance.plyCollectionHolder.mechWepList[i] == tmpHolder.currentWepLSet)
                {
                    select = true;
                }

                List<float> paramList = ParamCollector(uManager_script.instance.plyCollectionHolder.mechWepList[i].uCore, uManager_script.instance.plyCollectionHolder.mechWepList[i].uShield,
                uManager_script.instance.plyCollectionHolder.mechWepList[i].uArmor, uManager_script.instance.plyCollectionHolder.mechWepList[i].uWeapon, uManager_script.instance.plyCollectionHolder.mechWepList[i].uTruster);

                Build_ItemList(uManager_script.instance.plyCollectionHolder.mechWepList[i].uIcon, uManager_script.instance.plyCollectionHolder.mechWepList[i].uName, "wep_R",
                    select, mark, i, paramList);
            }
        }
        else
        {
            Debug.Log("NO R WEP ITEM!");
        }
    }
    #endregion

    #region HEAD_PARTS___
    /// <summary>
    /// Head list, built the same way as the drive list, with currentHeadSet deciding the equipped
    /// and selected row.
    /// </summary>
    public void List_OnHead()
    {
        renderCamControl.SetBool("head", true);

        customPart.SetActive(false);
        itemCanvas.SetActive(true);
        Clean_ItemList();

        if (uManager_script.instance.plyCollectionHolder.mechHeadList.Count > 0)
        {
            for (int i = 0; i < uManager_script.instance.plyCollectionHolder.mechHeadList.Count; i++)
            {

                bool select = false;

                if (uManager_script.instance.plyCollectionHolder.mechHeadList[i] == uManager_script.instance.mechColectHolder.currentHeadSet)
                {
                    select = true;
                }

                List<float> paramList = ParamCollector(uManager_script.instance.plyCollectionHolder.mechHeadList[i].uCore, uManager_script.instance.plyCollectionHolder.mechHeadList[i].uShield,
                uManager_script.instance.plyCollectionHolder.mechHeadList[i].uArmor, uManager_script.instance.plyCollectionHolder.mechHeadList[i].uWeapon, uManager_script.instance.plyCollectionHolder.mechHeadList[i].uTruster);

                Build_ItemList(uManager_script.instance.plyCollectionHolder.mechHeadList[i].uIcon, uManager_script.instance.plyCollectionHolder.mechHeadList[i].uName, "head",
                    select, select,i, paramList);
            }
        }
        else
        {
            Debug.Log("NO HEAD ITEM!");
        }
    }
    #endregion

    #region BODY_PARTS___
    /// <summary>
    /// Body list; currentBodySet decides the equipped and selected row.
    /// </summary>
    public void List_OnBody()
    {
        
        renderCamControl.SetBool("body", true);

        customPart.SetActive(false);
        itemCanvas.SetActive(true);

        Clean_ItemList();

        if (uManager_script.instance.plyCollectionHolder.mechBodyList.Count > 0)
        {
            for (int i = 0; i < uManager_script.instance.plyCollectionHolder.mechBodyList.Count; i++)
            {
                bool select = false;

                if (uManager_script.instance.plyCollectionHolder.mechBodyList[i] == uManager_script.instance.mechColectHolder.currentBodySet)
                {
                    select = true;
                }

                List<float> paramList = ParamCollector(uManager_script.instance.plyCollectionHolder.mechBodyList[i].uCore, uManager_script.instance.plyCollectionHolder.mechBodyList[i].uShield,
                uManager_script.instance.plyCollectionHolder.mechBodyList[i].uArmor, uManager_script.instance.plyCollectionHolder.mechBodyList[i].uWeapon, uManager_script.instance.plyCollectionHolder.mechBodyList[i].uTruster);

                Build_ItemList(uManager_script.instance.plyCollectionHolder.mechBodyList[i].uIcon, uManager_script.instance.plyCollectionHolder.mechBodyList[i].uName, "body",
                    select, select, i, paramList);
            }
        }
        else
        {
            Debug.Log("NO BODY ITEM!");
        }
    }
    #endregion

    #region ARM_PARTS___
    /// <summary>
    /// Arm list; currentArmSet decides the equipped and selected row.
    /// </summary>
    public void List_OnArm()
    {
        renderCamControl.SetBool("arm", true);

        customPart.SetActive(false);
        itemCanvas.SetActive(true);

        Clean_ItemList();

        if (uManager_script.instance.plyCollectionHolder.mechArmList.Count > 0)
        {
            for (int i = 0; i < uManager_script.instance.plyCollectionHolder.mechArmList.Count; i++)
            {
                bool select = false;

                if (uManager_script.instance.plyCollectionHolder.mechArmList[i] == uManager_script.instance.mechColectHolder.currentArmSet)
                {
                    select = true;
                }

                List<float> paramList = ParamCollector(uManager_script.instance.plyCollectionHolder.mechArmList[i].uCore, uManager_script.instance.plyCollectionHolder.mechArmList[i].uShield,
                uManager_script.instance.plyCollectionHolder.mechArmList[i].uArmor, uManager_script.instance.plyCollectionHolder.mechArmList[i].uWeapon, uManager_script.instance.plyCollectionHolder.mechArmList[i].uTruster);

                Build_ItemList(uManager_script.instance.plyCollectionHolder.mechArmList[i].uIcon, uManager_script.instance.plyCollectionHolder.mechArmList[i].uName, "arm",
                    select, select, i, paramList);
            }
        }
        else
        {
            Debug.Log("NO ARM ITEM!");
        }
    }
    #endregion

    #region LEG_PARTS___
    /// <summary>
    /// Leg list; currentLegSet decides the equipped and selected row.
    /// </summary>
    public void List_OnLeg()
    {
        renderCamControl.SetBool("leg", true);

        customPart.SetActive(false);
        itemCanvas.SetActive(true);
        Clean_ItemList();

        if (uManager_script.instance.plyCollectionHolder.mechLegList.Count > 0)
        {
            for (int i = 0; i < uManager_script.instance.plyCollectionHolder.mechLegList.Count; i++)
            {
                bool select = false;

                if (uManager_script.instance.plyCollectionHolder.mechLegList[i] == uManager_script.instance.mechColectHolder.currentLegSet)
                {
                    select = true;
                }

                List<float> paramList = ParamCollector(uManager_script.instance.plyCollectionHolder.mechLegList[i].uCore, uManager_script.instance.plyCollectionHolder.mechLegList[i].uShield,
                uManager_script.instance.plyCollectionHolder.mechLegList[i].uArmor, uManager_script.instance.plyCollectionHolder.mechLegList[i].uWeapon, uManager_script.instance.plyCollectionHolder.mechLegList[i].uTruster);

                Build_ItemList(uManager_script.instance.plyCollectionHolder.mechLegList[i].uIcon, uManager_script.instance.plyCollectionHolder.mechLegList[i].uName, "leg",
                    select, select, i, paramList);
            }
        }
        else
        {
            Debug.Log("NO LEG ITEM!");
        }
    }
    #endregion

    #region CHECK_VALUES___
    /// <summary>
    /// Confirms the previewed loadout: resets the camera and panels, makes the live loadout the new
    /// cancel baseline, redraws both icon sets, and sends the last previewed part to the server if
    /// one was picked.
    /// </summary>
    public void List_OnCheck()
    {
        defaultRenderCam();

        customPart.SetActive(true);
        itemCanvas.SetActive(false);

        // The baseline moves here, before and regardless of the server call; the response is only
        // logged.
        FillPreviousSet();
        UpdateActionIcon();
        UpdatePartIcon();

        // setPartId holds only the part from the last UpdateViz call, so a single part id and slot
        // type are sent per confirm.
        if (setPartId > 0)
        {
            ConfirmSetToServer();
        }
    }
    
    /// <summary>
    /// Starts DB_Manager._setPart as a coroutine and returns at once; the result arrives later in
    /// the callback, which only logs it, so the returned value does not reflect the server
    /// response.
    /// </summary>
    private bool ConfirmSetToServer()
    {

        DB_Manager dB_Manager = DB_Manager.instance;
        int setItemId = setPartId;
        int setItemType = setPartType;

        StartCoroutine(dB_Manager._setPart(setItemId, setItemType, delegate (DBServerResponse response) {
            if (response == DBServerResponse.Success)
            {
                Debug.Log("Part Changed : ");
            }
            else
            {
                Debug.Log("Part Changed Fail! : ");
            }
        }));

        return true;
    }

    /// <summary>
    /// Leaves the item list without committing: resets the camera and panels, then writes the
    /// snapshot back into mechColectHolder. Part icons are not redrawn, since they were drawn when
    /// the snapshot was taken and already match the restored parts.
    /// </summary>
    public void List_OnCancel()
    {
        
        
        defaultRenderCam();

        customPart.SetActive(true);
        itemCanvas.SetActive(false);

        RestorePreviousSet();
        UpdateActionIcon();
    }
    #endregion

    /// <summary>
    /// Instantiates one row under rollList, fills its item_list_info_script, writes its stat labels
    /// and stretches rollList to fit. Each row is appended to newList, and its itemIndex is its
    /// position there.
    /// </summary>
    private void Build_ItemList(Sprite icon, string name, string type, bool equiped, bool selected, int index, List<float> paramaters)
    {
        GameObject newItem = Instantiate(tabs, rollList.transform);

        item_list_info_script tmpScript = newItem.GetComponent<item_list_info_script>();

        tmpScript.iIcon = icon;
        tmpScript.iName = name;
        tmpScript.itemType = type;
        tmpScript.itemIndex = newList.Count;
        tmpScript.itemEquiped = equiped;
        newList.Add(newItem);

        // Pairs text i with parameterNames[i] and paramaters[i], which both hold five entries, so
        // the row prefab must have at most five stat texts or the lookup throws
        // IndexOutOfRangeException.
        for (int i = 0; i < tmpScript.paramCollection.Count; i++)
        {
            tmpScript.paramCollection[i].text = LocalizationHelper.GetTextByKey(LocCSV.UI, parameterNames[i]) + " : " + paramaters[i].ToString();
        }

        // This only ever sets the flag; when selected is false the row keeps whatever value the
        // prefab carries.
        if (selected)
        {
            tmpScript.itemSelect = true;
        }

        // Each row pushes the bottom offset down to 230 units per row so far; three rows (index 0
        // to 2) end at -230 * 3 = -690.
        rollList.GetComponent<RectTransform>().offsetMin = new Vector2(0, -230.0f * (index + 1));
    }

    /// <summary>
    /// Packs the five stats in the fixed order core, shield, armor, weapon, thruster that
    /// Build_ItemList's label loop expects.
    /// </summary>
    private List<float> ParamCollector(float Core, float Shield, float Armor, float Weapon, float Truster)
    {
        List<float> paramCollection = new List<float>();

        paramCollection.Add(Core);
        paramCollection.Add(Shield);
        paramCollection.Add(Armor);
        paramCollection.Add(Weapon);
        paramCollection.Add(Truster);

        return paramCollection;
    }

    /// <summary>
    /// Resets rollList's offsets to zero, destroys every row in newList, then empties the list so
    /// row numbering restarts at zero.
    /// </summary>
    private void Clean_ItemList()
    {
        rollList.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);
        rollList.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);

        for (int i = 0; i < newList.Count; i++)
        {
            // DestroyImmediate removes each row at once rather than at the end of the frame, so
            // the old rows are gone before new ones are instantiated under the same parent.
            DestroyImmediate(newList[i].gameObject);
        }

        newList.Clear();
    }

    /// <summary>
    /// Shows one action slot: a set skill gets its icon, the active tint and its display name;
    /// No_Action gets act00Sprite, the inactive tint and an empty label. A Text must exist on the
    /// image or one of its children.
    /// </summary>
    private void DisplayIcon(Image image, SpecialActionList skillNo)
    {
        if (skillNo != SpecialActionList.No_Action)
        {
            SkillHolder skill = skillCollection.GetSkill(skillNo);

            image.sprite = skill.icon;
            image.color = infoActiveColor;
            image.GetComponentInChildren<UnityEngine.UI.Text>().text = skill.displayName;
        }
        else
        {
            image.sprite = act00Sprite;
            image.color = infoDeactiveColor;
            image.GetComponentInChildren<UnityEngine.UI.Text>().text = string.Empty;
        }
    }

    /// <summary>
    /// Slot mapping: act01 and act02 show the two offense types, act04 shows defense1 and act03
    /// shows defense2.
    /// </summary>
    private void UpdateActionIcon()
    {
        DisplayIcon(act01Icon, uManager_script.instance.mechColectHolder.offense1Type);
        DisplayIcon(act02Icon, uManager_script.instance.mechColectHolder.offense2Type);
        DisplayIcon(act04Icon, uManager_script.instance.mechColectHolder.defense1Type);
        DisplayIcon(act03Icon, uManager_script.instance.mechColectHolder.defense2Type);        
    }

    /// <summary>
    /// Reads the icon straight from each of the seven live parts, so every slot must hold a part
    /// when this runs.
    /// </summary>
    private void UpdatePartIcon()
    {
        headIcon.sprite = uManager_script.instance.mechColectHolder.currentHeadSet.uIcon;
        bodyIcon.sprite = uManager_script.instance.mechColectHolder.currentBodySet.uIcon;
        armIcon.sprite = uManager_script.instance.mechColectHolder.currentArmSet.uIcon;
        legIcon.sprite = uManager_script.instance.mechColectHolder.currentLegSet.uIcon;
        wepLIcon.sprite = uManager_script.instance.mechColectHolder.currentWepLSet.uIcon;
        wepRIcon.sprite = uManager_script.instance.mechColectHolder.currentWepRSet.uIcon;
        DriveIcon.sprite = uManager_script.instance.mechColectHolder.currentDriveSet.uIcon;
    }

    #region _PARAMETER_BAR_DRAW_
    /// <summary>
    /// Each bar moves a fraction t = Time.deltaTime * time_manager_script.time_Multiply * 2.5 of
    /// the way to total / totalParamRange. With deltaTime 0.02 and a multiplier of 1, t is 0.05, so
    /// a bar at 0 aiming for 40 / 100 = 0.4 reaches 0.02 this frame. Mathf.Lerp clamps t to 0..1,
    /// so a large step jumps straight to the target.
    /// </summary>
    private void _ParamUpdate()
    {

        _paramList[0].fillAmount = Mathf.Lerp(_paramList[0].fillAmount, (uManager_script.instance.mechColectHolder.totalParameters.uCore /
           uManager_script.instance.mechColectHolder.totalParamRange), Time.deltaTime * time_manager_script.time_Multiply * 2.5f);
        _paramList[1].fillAmount = Mathf.Lerp(_paramList[1].fillAmount, (uManager_script.instance.mechColectHolder.totalParameters.uShield / 
            uManager_script.instance.mechColectHolder.totalParamRange), Time.deltaTime * time_manager_script.time_Multiply * 2.5f);
        _paramList[2].fillAmount = Mathf.Lerp(_paramList[2].fillAmount, (uManager_script.instance.mechColectHolder.totalParameters.uArmor /
            uManager_script.instance.mechColectHolder.totalParamRange), Time.deltaTime * time_manager_script.time_Multiply * 2.5f);
        _paramList[3].fillAmount = Mathf.Lerp(_paramList[3].fillAmount, (uManager_script.instance.mechColectHolder.totalParameters.uWeapon /
            uManager_script.instance.mechColectHolder.totalParamRange), Time.deltaTime * time_manager_script.time_Multiply * 2.5f);
        _paramList[4].fillAmount = Mathf.Lerp(_paramList[4].fillAmount, (uManager_script.instance.mechColectHolder.totalParameters.uTruster /
            uManager_script.instance.mechColectHolder.totalParamRange), Time.deltaTime * time_manager_script.time_Multiply * 2.5f);
    }
    #endregion


    #region CUSTOM_PAINT_SYSTEM
    /// <summary>
    /// Clears all seven slot bools, which is needed because the List_On* handlers only ever set
    /// their own bool to true.
    /// </summary>
    private void defaultRenderCam()
    {
        renderCamControl.SetBool("head", false);
        renderCamControl.SetBool("body", false);
        renderCamControl.SetBool("arm", false);
        renderCamControl.SetBool("leg", false);
        renderCamControl.SetBool("wepL", false);
        renderCamControl.SetBool("wepR", false);
        renderCamControl.SetBool("drive", false);
    }
    #endregion

    #region List_Item_Selector

    /// <summary>
    /// Previews one item: the type string, one of those Build_ItemList writes, picks the list; the
    /// entry at itemIndex goes straight into the live loadout, and its shopID and slot type are
    /// stored for List_OnCheck. An unknown type changes no part but still updates the apply button
    /// and the highlight.
    /// </summary>
    public void UpdateViz(string itemType, int itemIndex, bool equiped)
    {

        if (itemType == "drive")
        {
            // An out-of-range itemIndex throws at this lookup, before the slot or setPartId is
            // changed.
            uManager_script.instance.mechColectHolder.currentDriveSet = uManager_script.instance.plyCollectionHolder.mechDriveList[itemIndex];
            setPartId = uManager_script.instance.plyCollectionHolder.mechDriveList[itemIndex].shopID;
            setPartType = 0;
        }

        if (itemType == "head")
        {
            uManager_script.instance.mechColectHolder.currentHeadSet = uManager_script.instance.plyCollectionHolder.mechHeadList[itemIndex];
            setPartId = uManager_script.instance.plyCollectionHolder.mechHeadList[itemIndex].shopID;
            setPartType = 0;
        }

        if (itemType == "body")
        {
            uManager_script.instance.mechColectHolder.currentBodySet = uManager_script.instance.plyCollectionHolder.mechBodyList[itemIndex];
            setPartId = uManager_script.instance.plyCollectionHolder.mechBodyList[itemIndex].shopID;
            setPartType = 0;
        }

        if (itemType == "arm")
        {
            uManager_script.instance.mechColectHolder.currentArmSet = uManager_script.instance.plyCollectionHolder.mechArmList[itemIndex];
            setPartId = uManager_script.instance.plyCollectionHolder.mechArmList[itemIndex].shopID;
            setPartType = 0;
        }

        if (itemType == "leg")
        {
            uManager_script.instance.mechColectHolder.currentLegSet = uManager_script.instance.plyCollectionHolder.mechLegList[itemIndex];
            setPartId = uManager_script.instance.plyCollectionHolder.mechLegList[itemIndex].shopID;
            setPartType = 0;
        }

        // Weapon slots use type 1 for the right hand and 2 for the left; every other part uses 0.
        if (itemType == "wep_R")
        {
            uManager_script.instance.mechColectHolder.currentWepRSet = uManager_script.instance.plyCollectionHolder.mechWepList[itemIndex];
            setPartId = uManager_script.instance.plyCollectionHolder.mechWepList[itemIndex].shopID;
            setPartType = 1;
        }

        if (itemType == "wep_L")
        {
            uManager_script.instance.mechColectHolder.currentWepLSet = uManager_script.instance.plyCollectionHolder.mechWepList[itemIndex];
            setPartId = uManager_script.instance.plyCollectionHolder.mechWepList[itemIndex].shopID;
            setPartType = 2;
        }

        // Apply is disabled for an item flagged equipped, so a part that is already fitted cannot
        // be applied again from its row.
        if (equiped)
        {
            itemApply.interactable = false;
        }
        else
        {
            itemApply.interactable = true;
        }

        // The highlight follows itemIndex, which matches the row's position in newList.
        TabHighlightSet(itemIndex);

    }

    /// <summary>
    /// Marks only the row at index as selected and clears the rest; an index outside 0..Count-1
    /// clears every row.
    /// </summary>
    private void TabHighlightSet(int index)
    {
        for (int l = 0; l < newList.Count; l++)
        {
            if (l == index)
            {
                newList[l].GetComponent<item_list_info_script>().itemSelect = true;
                continue;
            }
            newList[l].GetComponent<item_list_info_script>().itemSelect = false;
        }
    }
    #endregion

    #region INFO_SYSTEM

    /// <summary>
    /// Fills the info box for one listed item: the type string picks the list and index picks the
    /// entry, which must be valid for that list. A null or unrecognized type does nothing.
    /// </summary>
    public void _OnInfoBox(string itemType, int index)
    {
        if (itemType != null)
        {
            switch(itemType)
            {

                case "head" :
                    _FillInfoBox(uManager_script.instance.plyCollectionHolder.mechHeadList[index].uIcon,
                        uManager_script.instance.plyCollectionHolder.mechHeadList[index].uName,
                        uManager_script.instance.plyCollectionHolder.mechHeadList[index].uCore.ToString(),
                        uManager_script.instance.plyCollectionHolder.mechHeadList[index].uShield.ToString(),
                        uManager_script.instance.plyCollectionHolder.mechHeadList[index].uArmor.ToString(),
                        uManager_script.instance.plyCollectionHolder.mechHeadList[index].uWeapon.ToString(),
                        uManager_script.instance.plyCollectionHolder.mechHeadList[index].uTruster.ToString(),
                        uManager_script.instance.plyCollectionHolder.mechHeadList[index].offense1Type,
                        uManager_script.instance.plyCollectionHolder.mechHeadList[index].offense2Type,
                        uManager_script.instance.plyCollectionHolder.mechHeadList[index].defense1Type,
                        uManager_script.instance.plyCollectionHolder.mechHeadList[index].defense2Type);
                    break;
               
                case "body":
                    _FillInfoBox(uManager_script.instance.plyCollectionHolder.mechBodyList[index].uIcon,
                        uManager_script.instance.plyCollectionHolder.mechBodyList[index].uName,
                        uManager_script.instance.plyCollectionHolder.mechBodyList[index].uCore.ToString(),
                        uManager_script.instance.plyCollectionHolder.mechBodyList[index].uShield.ToString(),
                        uManager_script.instance.plyCollectionHolder.mechBodyList[index].uArmor.ToString(),
                        uManager_script.instance.plyCollectionHolder.mechBodyList[index].uWeapon.ToString(),
                        uManager_script.instance.plyCollectionHolder.mechBodyList[index].uTruster.ToString(),
                        uManager_script.instance.plyCollectionHolder.mechBodyList[index].offense1Type,
                        uManager_script.instance.plyCollectionHolder.mechBodyList[index].offense2Type,
                        uManager_script.instance.plyCollectionHolder.mechBodyList[index].defense1Type,
                        uManager_script.instance.plyCollectionHolder.mechBodyList[index].defense2Type);
                    break;

                case "arm": _FillInfoBox(uManager_script.instance.plyCollectionHolder.mechArmList[index].uIcon,
                        uManager_script.instance.plyCollectionHolder.mechArmList[index].uName,
                        uManager_script.instance.plyCollectionHolder.mechArmList[index].uCore.ToString(),
                        uManager_script.instance.plyCollectionHolder.mechArmList[index].uShield.ToString(),
                        uManager_script.instance.plyCollectionHolder.mechArmList[index].uArmor.ToString(),
                        uManager_script.instance.plyCollectionHolder.mechArmList[index].uWeapon.ToString(),
                        uManager_script.instance.plyCollectionHolder.mechArmList[index].uTruster.ToString(),
                        uManager_script.instance.plyCollectionHolder.mechArmList[index].offense1Type,
                        uManager_script.instance.plyCollectionHolder.mechArmList[index].offense2Type,
                        uManager_script.instance.plyCollectionHolder.mechArmList[index].defense1Type,
                        uManager_script.instance.plyCollectionHolder.mechArmList[index].defense2Type);
                    break;

                case "leg": _FillInfoBox(uManager_script.instance.plyCollectionHolder.mechLegList[index].uIcon,
                        uManager_script.instance.plyCollectionHolder.mechLegList[index].uName,
                        uManager_script.instance.plyCollectionHolder.mechLegList[index].uCore.ToString(),
                        uManager_script.instance.plyCollectionHolder.mechLegList[index].uShield.ToString(),
                        uManager_script.instance.plyCollectionHolder.mechLegList[index].uArmor.ToString(),
                        uManager_script.instance.plyCollectionHolder.mechLegList[index].uWeapon.ToString(),
                        uManager_script.instance.plyCollectionHolder.mechLegList[index].uTruster.ToString(),
                        uManager_script.instance.plyCollectionHolder.mechLegList[index].offense1Type,
                        uManager_script.instance.plyCollectionHolder.mechLegList[index].offense2Type,
                        uManager_script.instance.plyCollectionHolder.mechLegList[index].defense1Type,
                        uManager_script.instance.plyCollectionHolder.mechLegList[index].defense2Type);
                    break;

                case "drive": _FillInfoBox(uManager_script.instance.plyCollectionHolder.mechDriveList[index].uIcon,
                        uManager_script.instance.plyCollectionHolder.mechDriveList[index].uName,
                        uManager_script.instance.plyCollectionHolder.mechDriveList[index].uCore.ToString(),
                        uManager_script.instance.plyCollectionHolder.mechDriveList[index].uShield.ToString(),
                        uManager_script.instance.plyCollectionHolder.mechDriveList[index].uArmor.ToString(),
                        uManager_script.instance.plyCollectionHolder.mechDriveList[index].uWeapon.ToString(),
                        uManager_script.instance.plyCollectionHolder.mechDriveList[index].uTruster.ToString(),
                        uManager_script.instance.plyCollectionHolder.mechDriveList[index].offense1Type,
                        uManager_script.instance.plyCollectionHolder.mechDriveList[index].offense2Type,
                        uManager_script.instance.plyCollectionHolder.mechDriveList[index].defense1Type,
                        uManager_script.instance.plyCollectionHolder.mechDriveList[index].defense2Type);
                    break;

                // Both weapon cases read the same mechWepList, so wep_L and wep_R show identical
                // data for the same index.
                case "wep_L": _FillInfoBox(uManager_script.instance.plyCollectionHolder.mechWepList[index].uIcon,
                        uManager_script.instance.plyCollectionHolder.mechWepList[index].uName,
                        uManager_script.instance.plyCollectionHolder.mechWepList[index].uCore.ToString(),
                        uManager_script.instance.plyCollectionHolder.mechWepList[index].uShield.ToString(),
                        uManager_script.instance.plyCollectionHolder.mechWepList[index].uArmor.ToString(),
                        uManager_script.instance.plyCollectionHolder.mechWepList[index].uWeapon.ToString(),
                        uManager_script.instance.plyCollectionHolder.mechWepList[index].uTruster.ToString(),
                        uManager_script.instance.plyCollectionHolder.mechWepList[index].offense1Type,
                        uManager_script.instance.plyCollectionHolder.mechWepList[index].offense2Type,
                        uManager_script.instance.plyCollectionHolder.mechWepList[index].defense1Type,
                        uManager_script.instance.plyCollectionHolder.mechWepList[index].defense2Type);
                    break;

                case "wep_R": _FillInfoBox(uManager_script.instance.plyCollectionHolder.mechWepList[index].uIcon,
                        uManager_script.instance.plyCollectionHolder.mechWepList[index].uName,
                        uManager_script.instance.plyCollectionHolder.mechWepList[index].uCore.ToString(),
                        uManager_script.instance.plyCollectionHolder.mechWepList[index].uShield.ToString(),
                        uManager_script.instance.plyCollectionHolder.mechWepList[index].uArmor.ToString(),
                        uManager_script.instance.plyCollectionHolder.mechWepList[index].uWeapon.ToString(),
                        uManager_script.instance.plyCollectionHolder.mechWepList[index].uTruster.ToString(),
                        uManager_script.instance.plyCollectionHolder.mechWepList[index].offense1Type,
                        uManager_script.instance.plyCollectionHolder.mechWepList[index].offense2Type,
                        uManager_script.instance.plyCollectionHolder.mechWepList[index].defense1Type,
                        uManager_script.instance.plyCollectionHolder.mechWepList[index].defense2Type);
                    break;
            }
        }
    }

    /// <summary>
    /// Writes the icon, name and five stat strings into info_box_script, then fills one block per
    /// action slot, and finally shows the box.
    /// </summary>
    private void _FillInfoBox(Sprite _icon, string _name, string _core, string _shield, string _armor, string _weapon, string _thruster, SpecialActionList off1Type, 
        SpecialActionList off2Type, SpecialActionList def1Type, SpecialActionList def2Type)
    {
        info_box_script tmpScript = infoBox.GetComponent<info_box_script>();

        tmpScript.iconImg.sprite = _icon;
        tmpScript.nameText.text = _name;
        tmpScript.enParam.text = _core;
        tmpScript.shParam.text = _shield;
        tmpScript.amParam.text = _armor;
        tmpScript.weapParam.text = _weapon;
        tmpScript.thParam.text = _thruster;

        
        // Fallback label for empty slots, fetched once and reused by all four blocks.
        string noActionName = Skill.GetDisplayName(SpecialActionList.No_Action);

        // A null skill from GetSkill gets emptyActionSprite and the fallback label; in that branch
        // offense1Type on the box is not written and keeps its earlier value. The next three
        // blocks follow the same pattern.
        var skill = skillCollection.GetSkill(off1Type);
        if (skill != null)
        {
            tmpScript.offense1Icon.sprite = skill.icon;
            tmpScript.offense1Type = off1Type;
            tmpScript.offense1Info.text = skill.displayName + "\n" + skill.info;
        }
        else
        {
            tmpScript.offense1Icon.sprite = emptyActionSprite;
            tmpScript.offense1Info.text = noActionName;
        }

        skill = skillCollection.GetSkill(off2Type);
        if (skill != null)
        {
            tmpScript.offense2Icon.sprite = skill.icon;
            tmpScript.offense2Type = off2Type;
            tmpScript.offense2Info.text = skill.displayName + "\n" + skill.info;
        }
        else
        {
            tmpScript.offense2Icon.sprite = emptyActionSprite;
            tmpScript.offense2Info.text = noActionName;
        }

        skill = skillCollection.GetSkill(def1Type);
        if (skill != null)
        {
            tmpScript.defense1Icon.sprite = skill.icon;
            tmpScript.defense1Type = def1Type;
            tmpScript.defense1Info.text = skill.displayName + "\n" + skill.info;
        }
        else
        {
            tmpScript.defense1Icon.sprite = emptyActionSprite;
            tmpScript.defense1Info.text = noActionName;
        }

        skill = skillCollection.GetSkill(def2Type);
        if (skill != null)
        {
            tmpScript.defense2Icon.sprite = skill.icon;
            tmpScript.defense2Type = def2Type;
            tmpScript.defense2Info.text = skill.displayName + "\n" + skill.info;
        }
        else
        {
            tmpScript.defense2Icon.sprite = emptyActionSprite;
            tmpScript.defense2Info.text = noActionName;
        }

        // Called last so the box appears with every field already filled.
        tmpScript._ShowInfoBox();
    }
    #endregion
}
