using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Sits on the mech skin. Builds the model of every equipped part under setGroup and the arm
/// weapons on the chest joints, from a holder of part assets, and tints them with the sigma colours.
/// </summary>
public class chr_assembler_script : MonoBehaviour
{
	public GameObject setGroup;
	[SerializeField] private Transform wepLJoint;
	[SerializeField] private Transform wepRJoint;

	public bool isAutoUpdate;

	public Action<Transform> actionLWeaponLoaded;
	public Action<Transform> actionRWeaponLoaded;

	[SerializeField] private U_MechCollection_Holder _mechHolder;

	public U_MechCollection_Holder mechHolder
	{
		get { return _mechHolder; }
	}

	// One slot per MechLoadingFlags bit: head, body, arm, leg, wepL, wepR, drive, sigma.
	private UnityEngine.Object[] builtInfo = new UnityEngine.Object[8];
	private GameObject[] builtModel = new GameObject[8];
	private MechLoadingFlags builtFlags;

	void Update()
	{
		if (isAutoUpdate && _mechHolder != null)
		{
			BuildParts();
		}
	}

	/// <summary>
	/// Loads the named parts from the bundles into a holder of this mech's own, then builds them.
	/// The loading runs on the bundle loader, so it also goes on while the skin is still hidden.
	/// </summary>
	public void LoadNewMechs(U_MechCollection_Info info)
	{
		U_MechCollection_Holder holder = ScriptableObject.CreateInstance<U_MechCollection_Holder>();
		_mechHolder = holder;
		ClearParts();
		uManager_script.instance.uBundle.StartCoroutine(LoadParts(info, holder));
	}

	IEnumerator LoadParts(U_MechCollection_Info info, U_MechCollection_Holder holder)
	{
		Collection_Reference bundle = uManager_script.instance.uBundle;

		yield return bundle.StartCoroutine(bundle.LoadBundle(Collection_Reference.BundleType.head, info.currentHeadSet, a => holder.currentHeadSet = a as U_MechHead_Info));
		yield return bundle.StartCoroutine(bundle.LoadBundle(Collection_Reference.BundleType.body, info.currentBodySet, a => holder.currentBodySet = a as U_MechBody_Info));
		yield return bundle.StartCoroutine(bundle.LoadBundle(Collection_Reference.BundleType.arm, info.currentArmSet, a => holder.currentArmSet = a as U_MechArm_Info));
		yield return bundle.StartCoroutine(bundle.LoadBundle(Collection_Reference.BundleType.leg, info.currentLegSet, a => holder.currentLegSet = a as U_MechLeg_Info));
		yield return bundle.StartCoroutine(bundle.LoadBundle(Collection_Reference.BundleType.wep, info.currentWepLSet, a => holder.currentWepLSet = a as U_MechWeapon_Info));
		yield return bundle.StartCoroutine(bundle.LoadBundle(Collection_Reference.BundleType.wep, info.currentWepRSet, a => holder.currentWepRSet = a as U_MechWeapon_Info));
		yield return bundle.StartCoroutine(bundle.LoadBundle(Collection_Reference.BundleType.drive, info.currentDriveSet, a => holder.currentDriveSet = a as U_MechDrive_Info));
		if (!string.IsNullOrEmpty(info.currentSigma))
			yield return bundle.StartCoroutine(bundle.LoadBundle(Collection_Reference.BundleType.sigma, info.currentSigma, a => holder.currentSigma = a as C_Sigma_Info));

		// The mech may be gone, or given another holder, while the parts were loading.
		if (this != null && _mechHolder == holder)
			BuildParts();
	}

	/// <summary>
	/// Builds from a holder kept elsewhere (the player's equipped set in the hangar).
	/// </summary>
	public void SetMechHolder(U_MechCollection_Holder holder)
	{
		_mechHolder = holder;
		ClearParts();
		uManager_script.instance.uBundle.StartCoroutine(BuildNextFrame(holder));
	}

	// A frame later, so the mech's other components have set the weapon callbacks in their Awake.
	IEnumerator BuildNextFrame(U_MechCollection_Holder holder)
	{
		yield return null;
		if (this != null && _mechHolder == holder)
			BuildParts();
	}

	public bool IsComplated()
	{
		if (_mechHolder == null)
			return false;
		return (builtFlags & _mechHolder.loadingFlags) == _mechHolder.loadingFlags;
	}

	/// <summary>
	/// Rebuilds only the slots whose part differs from the one already built.
	/// </summary>
	void BuildParts()
	{
		U_MechCollection_Holder h = _mechHolder;
		BuildPart(0, h.currentHeadSet, h.currentHeadSet ? h.currentHeadSet.uModel : null);
		BuildPart(1, h.currentBodySet, h.currentBodySet ? h.currentBodySet.uModel : null);
		BuildPart(2, h.currentArmSet, h.currentArmSet ? h.currentArmSet.uModel : null);
		BuildPart(3, h.currentLegSet, h.currentLegSet ? h.currentLegSet.uModel : null);
		BuildWeapon(4, h.currentWepLSet, h.currentWepLSet ? h.currentWepLSet.uModel_L : null, wepLJoint, actionLWeaponLoaded);
		BuildWeapon(5, h.currentWepRSet, h.currentWepRSet ? h.currentWepRSet.uModel_R : null, wepRJoint, actionRWeaponLoaded);
		BuildPart(6, h.currentDriveSet, h.currentDriveSet ? h.currentDriveSet.uModel : null);

		if (builtInfo[7] != h.currentSigma)
		{
			builtInfo[7] = h.currentSigma;
			ApplySigma();
		}
	}

	void BuildPart(int slot, UnityEngine.Object info, GameObject model)
	{
		// A part without a model (blank art) counts as built, with nothing to show.
		if (Build(slot, info, model, setGroup.transform))
		{
			builtModel[slot].layer = gameObject.layer;
			// A new part needs the current emblem colours.
			builtInfo[7] = null;
		}
	}

	void BuildWeapon(int slot, UnityEngine.Object info, GameObject model, Transform joint, Action<Transform> loaded)
	{
		if (Build(slot, info, model, joint) && loaded != null)
			loaded(builtModel[slot].transform);
	}

	// Replaces the slot's model when its info changed; true when a new model was made.
	bool Build(int slot, UnityEngine.Object info, GameObject model, Transform parent)
	{
		if (builtInfo[slot] == info)
			return false;
		RemovePart(slot);
		builtInfo[slot] = info;
		if (info == null)
			return false;

		builtFlags |= (MechLoadingFlags)(1 << slot);
		if (model == null)
			return false;
		builtModel[slot] = Instantiate(model, parent);
		return true;
	}

	void RemovePart(int slot)
	{
		if (builtModel[slot] != null)
			Destroy(builtModel[slot]);
		builtModel[slot] = null;
		builtInfo[slot] = null;
		builtFlags &= ~(MechLoadingFlags)(1 << slot);
	}

	void ClearParts()
	{
		for (int i = 0; i < 7; i++)
			RemovePart(i);
		builtInfo[7] = null;
		builtFlags &= ~MechLoadingFlags.sigma;
	}

	/// <summary>
	/// Puts the emblem's colours and logo on every part material, as the shop preview does.
	/// </summary>
	void ApplySigma()
	{
		C_Sigma_Info sigma = _mechHolder.currentSigma;
		if (sigma == null)
		{
			builtFlags &= ~MechLoadingFlags.sigma;
			return;
		}
		foreach (Renderer r in setGroup.GetComponentsInChildren<Renderer>(true))
		{
			Material mat = r.material;
			mat.SetColor("_Color01", sigma.color01);
			mat.SetColor("_Color02", sigma.color02);
			mat.SetColor("_Color03", sigma.color03);
			mat.SetColor("_Color04", sigma.color04);
			mat.SetColor("_Color05", sigma.color05);
			mat.SetColor("_Color06", sigma.color06);
			mat.SetTexture("_LogoMap", sigma.sigmaLogo);
		}
		builtFlags |= MechLoadingFlags.sigma;
	}
}
