/*
 * Persistent singleton that owns the player's records and the asset holders built from them.
 * CheckAccountVariant runs the startup sequence: the shop bundle, device and user registration
 * when missing, login, quests and skills, and then LoadAccount. LoadAccount turns the name lists
 * in plyCollection and mechCollection into loaded assets in the holders. Each step is a coroutine
 * awaited in turn, and a failed server call stops the sequence before mechCollectionLoaded becomes
 * true. The equipped emblem and the skill slots are derived last, because they depend on the
 * loaded logos and parts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the player's data across scenes: the device record, the account, the owned and equipped parts
/// by name and as assets, and the collections loaded from bundles.
/// </summary>
public class uManager_script : SingletonBehaviour<uManager_script>
{
	public U_Device_Info deviceObj;
	public U_Device_Key deviceKey;
	public U_Account_Info userObj;
	public U_Player_Info playerObj;
	public U_MasterData masterData;

	[Space(10)]
	public U_PlayerCollection_Info plyCollection;
	public U_PlayerCollection_Holder plyCollectionHolder;
	public U_MechCollection_Info mechCollection;
	public U_MechCollection_Holder mechColectHolder;
	public U_ShopCollection_Holder shopCollectionHolder;

	[Space(10)]
	public U_QuestList_Info questCollectionInfo;
	public news_Sobj myNewsInfo;
	public SkillCollection skillCollection;
	public Collection_Reference uBundle;
	public GameObject agreementCanvas;

	public List<string> _unlockedQuest = new List<string>();

	public bool mechCollectionLoaded { get; private set; }

	public C_Sigma_Info currentSigmaInfo { get { return mechColectHolder.currentSigma; } }

	/// <summary>
	/// The emblem by name; the holder takes the owned logo of that name.
	/// </summary>
	public string currentSigma
	{
		get { return mechCollection.currentSigma; }
		set
		{
			mechCollection.currentSigma = value;
			// The name is stored first, then plyCollectionHolder.FindSigma looks up the asset, so
			// the owned logos must already be loaded for the lookup to see them.
			mechColectHolder.currentSigma = plyCollectionHolder.FindSigma(value);
		}
	}

	protected override void Awake()
	{
		base.Awake();
		// A duplicate has already destroyed itself in CheckInstance, so it must not create data or
		// overwrite the fields of the kept instance.
		if (instance != this) return;

		// Fields left empty in the inspector get blank runtime instances, so later code can read
		// and write them without null checks.
		if (deviceObj == null) deviceObj = ScriptableObject.CreateInstance<U_Device_Info>();
		if (deviceKey == null) deviceKey = ScriptableObject.CreateInstance<U_Device_Key>();
		if (userObj == null) userObj = ScriptableObject.CreateInstance<U_Account_Info>();
		if (playerObj == null) playerObj = ScriptableObject.CreateInstance<U_Player_Info>();
		if (masterData == null) masterData = ScriptableObject.CreateInstance<U_MasterData>();
		if (plyCollection == null) plyCollection = ScriptableObject.CreateInstance<U_PlayerCollection_Info>();
		if (plyCollectionHolder == null) plyCollectionHolder = ScriptableObject.CreateInstance<U_PlayerCollection_Holder>();
		if (mechCollection == null) mechCollection = ScriptableObject.CreateInstance<U_MechCollection_Info>();
		if (mechColectHolder == null) mechColectHolder = ScriptableObject.CreateInstance<U_MechCollection_Holder>();
		if (shopCollectionHolder == null) shopCollectionHolder = ScriptableObject.CreateInstance<U_ShopCollection_Holder>();
		// Falls back to the bundle loader's own singleton when none was assigned.
		if (uBundle == null) uBundle = Collection_Reference.instance;
	}

	/// <summary>
	/// Feeds the loading screen's text and fraction through DB_Manager; the values 0.1 to 1 mark
	/// how far CheckAccountVariant has got.
	/// </summary>
	void SetProgress(string text, float perc)
	{
		DB_Manager.instance.dataInfoText = text;
		DB_Manager.instance.dataInfoPerc = perc;
	}

	/// <summary>
	/// Registers the device and the user when they are new, logs in, and loads every collection the
	/// hangar needs before mechCollectionLoaded is set.
	/// </summary>
	public IEnumerator CheckAccountVariant()
	{
		DB_Manager db = DB_Manager.instance;
		// Shared by the server callbacks below; each call overwrites it before it is checked.
		DBServerResponse res = DBServerResponse.None;

		SetProgress("shop", 0.1f);
		// A missing shop bundle keeps the holder that Awake made or the inspector set.
		yield return StartCoroutine(uBundle.LoadBundle(Collection_Reference.BundleType.shopCollect, "shopcollect", a => {
			if (a != null) shopCollectionHolder = (U_ShopCollection_Holder)a;
		}));

		// Registration runs only while no key is stored, and DataFormat.Save follows each
		// successful server step.
		if (string.IsNullOrEmpty(deviceKey.key))
		{
			SetProgress("device", 0.2f);
			yield return StartCoroutine(db._registerDeviceKey(r => res = r));
			// On failure the coroutine ends here, leaving mechCollectionLoaded false and
			// dataLoaded unchanged.
			if (res != DBServerResponse.Success) yield break;
			DataFormat.Save();
		}

		// A userID of 0 means no user has been created for this device yet.
		if (deviceObj.userID == 0)
		{
			SetProgress("user", 0.3f);
			yield return StartCoroutine(db._createUser(r => res = r));
			if (res != DBServerResponse.Success) yield break;
			DataFormat.Save();
		}

		// The read notices of the user data are marked on the news.
		yield return StartCoroutine(WorldBundle_Collector.instance.LoadNoticeBundle("mynews", a => myNewsInfo = a));

		SetProgress("login", 0.4f);
		yield return StartCoroutine(db._userData(r => res = r));
		if (res != DBServerResponse.Success) yield break;
		DataFormat.Save();
		// Set only after a successful login and save, and before the quest and mech loads.
		db.dataLoaded = true;

		SetProgress("quest", 0.5f);
		yield return StartCoroutine(WorldBundle_Collector.instance.LoadQuestBundle("singlelist", a => questCollectionInfo = a));
		// A loaded asset that is not a SkillCollection leaves skillCollection null.
		yield return StartCoroutine(uBundle.LoadBundle(Collection_Reference.BundleType.skill, "skill", a => skillCollection = a as SkillCollection));

		SetProgress("mech", 0.7f);
		yield return StartCoroutine(LoadAccount());

		SetProgress("complete", 1f);
		mechCollectionLoaded = true;
	}

	public void UpdateAccount()
	{
		// Starts the reload without waiting for it, so callers cannot tell when the holders are
		// complete.
		StartCoroutine(LoadAccount());
	}

	/// <summary>
	/// Rebuilds the asset holders from the name lists: the owned parts and logos, and the equipped set.
	/// </summary>
	IEnumerator LoadAccount()
	{
		// Logos load first, because the currentSigma assignment at the end looks its asset up
		// among them.
		yield return StartCoroutine(LoadList(Collection_Reference.BundleType.sigma, plyCollection.sigmaLogo, plyCollectionHolder.sigmaLogo));
		yield return StartCoroutine(LoadList(Collection_Reference.BundleType.head, plyCollection.mechHeadList, plyCollectionHolder.mechHeadList));
		yield return StartCoroutine(LoadList(Collection_Reference.BundleType.body, plyCollection.mechBodyList, plyCollectionHolder.mechBodyList));
		yield return StartCoroutine(LoadList(Collection_Reference.BundleType.arm, plyCollection.mechArmList, plyCollectionHolder.mechArmList));
		yield return StartCoroutine(LoadList(Collection_Reference.BundleType.leg, plyCollection.mechLegList, plyCollectionHolder.mechLegList));
		yield return StartCoroutine(LoadList(Collection_Reference.BundleType.wep, plyCollection.mechWepList, plyCollectionHolder.mechWepList));
		yield return StartCoroutine(LoadList(Collection_Reference.BundleType.drive, plyCollection.mechDriveList, plyCollectionHolder.mechDriveList));

		// Each equipped part is loaded by name into its slot of the equipped set; a result of
		// another type sets that slot to null through the as cast.
		yield return StartCoroutine(uBundle.LoadBundle(Collection_Reference.BundleType.head, mechCollection.currentHeadSet, a => mechColectHolder.currentHeadSet = a as U_MechHead_Info));
		yield return StartCoroutine(uBundle.LoadBundle(Collection_Reference.BundleType.body, mechCollection.currentBodySet, a => mechColectHolder.currentBodySet = a as U_MechBody_Info));
		yield return StartCoroutine(uBundle.LoadBundle(Collection_Reference.BundleType.arm, mechCollection.currentArmSet, a => mechColectHolder.currentArmSet = a as U_MechArm_Info));
		yield return StartCoroutine(uBundle.LoadBundle(Collection_Reference.BundleType.leg, mechCollection.currentLegSet, a => mechColectHolder.currentLegSet = a as U_MechLeg_Info));
		yield return StartCoroutine(uBundle.LoadBundle(Collection_Reference.BundleType.wep, mechCollection.currentWepLSet, a => mechColectHolder.currentWepLSet = a as U_MechWeapon_Info));
		yield return StartCoroutine(uBundle.LoadBundle(Collection_Reference.BundleType.wep, mechCollection.currentWepRSet, a => mechColectHolder.currentWepRSet = a as U_MechWeapon_Info));
		yield return StartCoroutine(uBundle.LoadBundle(Collection_Reference.BundleType.drive, mechCollection.currentDriveSet, a => mechColectHolder.currentDriveSet = a as U_MechDrive_Info));
		currentSigma = mechCollection.currentSigma;
		// Runs last, because the skill slots are read from the parts that were just loaded.
		UpdateSkillSlots();
	}

	/// <summary>
	/// The mech's skill slots: each takes the skill of that slot from the first equipped part that has one.
	/// </summary>
	void UpdateSkillSlots()
	{
		var h = mechColectHolder;
		// The array order is the priority: head first and drive last; FirstSkill skips null slots.
		var parts = new U_MechBase[] { h.currentHeadSet, h.currentBodySet, h.currentArmSet, h.currentLegSet, h.currentWepLSet, h.currentWepRSet, h.currentDriveSet };
		h.offense1Type = FirstSkill(parts, p => p.offense1Type);
		h.offense2Type = FirstSkill(parts, p => p.offense2Type);
		h.defense1Type = FirstSkill(parts, p => p.defense1Type);
		h.defense2Type = FirstSkill(parts, p => p.defense2Type);
	}

	/// <summary>
	/// Example: for one slot, a head with No_Action, a body with skill X and an arm with skill Y
	/// give X; if every part has No_Action or is null, the result is No_Action.
	/// </summary>
	static SpecialActionList FirstSkill(U_MechBase[] parts, System.Func<U_MechBase, SpecialActionList> slot)
	{
		foreach (var part in parts)
		{
			if (part != null && slot(part) != SpecialActionList.No_Action) return slot(part);
		}
		return SpecialActionList.No_Action;
	}

	IEnumerator LoadList<T>(Collection_Reference.BundleType type, List<string> names, List<T> assets) where T : Object
	{
		assets.Clear();
		// ToArray copies the names, so the list can change during the yields without breaking the
		// loop.
		foreach (string assetName in names.ToArray())
		{
			yield return StartCoroutine(uBundle.LoadBundle(type, assetName, a => {
				// Null or wrongly typed results are dropped, so assets can end up shorter than
				// names; their order follows names.
				if (a is T) assets.Add((T)a);
			}));
		}
	}

	/// <summary>
	/// Sets the equipped emblem again, so the mech built from the holder is rebuilt.
	/// </summary>
	public void UpdatePlyModel()
	{
		// Reassigning runs the setter, which looks the emblem asset up again among the owned
		// logos.
		currentSigma = mechCollection.currentSigma;
	}

	/// <summary>
	/// Adds the credit a finished quest earned.
	/// </summary>
	public void ScoreUpdate(int totalCredit)
	{
		playerObj.credit += totalCredit;
	}
}
