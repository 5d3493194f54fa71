/*
 * Tracks the equipped mech parts and turns their summed stats into gameplay values. Assigning a
 * part through its property marks the holder dirty. The next read of totalParameters sums all
 * non-null parts and all boost entries, caches the result and raises actionUpdateParameter once.
 * The final* methods read those totals and scale them with the coefficients in paramSetting, and a
 * second asset keeps equipped parts as strings only.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(menuName = "01_U_Data/00_uPreset/uMechCollection_Holder")]
public class U_MechCollection_Holder : ScriptableObject
{


    #region === 파라미터 연산 관련 ===

    /// <summary>
    /// Raised only when MakeTotalParameters actually rebuilds, not on every read.
    /// </summary>
    public event Action actionUpdateParameter = null;

    // 프로퍼티
    [SerializeField] private U_Mech_Parameters _totalParameters;     // 이제 수치는 필요할 때만 갱신되도록 하려고 함. 백업용 필드.
    /// <summary>
    /// Changing this list does not set _dirty, so the totals keep their old values until something
    /// marks the holder dirty again.
    /// </summary>
    public List<U_Mech_Parameters> boostParameters;                  // 갈고리 부스터 작동으로 인한 수치 증가를 위한 공간
    public ParameterSetting paramSetting;                            // 파라미터를 수치로 변환하는 계산식에 쓰이는 보정계수 등

    /// <summary>
    /// Coefficients that the final* methods combine with the summed stats.
    /// </summary>
    [System.Serializable]
    public class ParameterSetting
    {
        public float hpBase = 1000;
        public float shieldBase = 200; public float shieldRate = 0.25f;
        public float shieldRecoveryRate = 0.01f;
        public float skillUpRate = 0.0002f;
        public float damageRate = 0.1f;
        public float speedBase = 10; public float speedUpRate = 0.008f;
        public float rotateSpeedBase = 52; public float rotateSpeedUpRate = 0.024f;
        public float boosterBase = 400; public float boosterUpRate = 0.12f;
        [Header("Total Range Parameter")]
        public float totalParamRange = 10000;                         // 각 파라미터를 랭크화 할 때 활용하는게 이것
    }

    // 코어 유닛
    [Space(10)] public SpecialActionList offense1Type;
    public SpecialActionList offense2Type;
    public SpecialActionList defense1Type;
    public SpecialActionList defense2Type;

    // 등록전용 필드 - 세팅에 사용 한 아이템을 저장
    [SerializeField] private U_MechHead_Info _currentHeadSet;
    [SerializeField] private U_MechBody_Info _currentBodySet;
    [SerializeField] private U_MechArm_Info _currentArmSet;
    [SerializeField] private U_MechLeg_Info _currentLegSet;
    [SerializeField] private U_MechWeapon_Info _currentWepLSet;
    [SerializeField] private U_MechWeapon_Info _currentWepRSet;
    [SerializeField] private U_MechDrive_Info _currentDriveSet;
    [SerializeField] private C_Sigma_Info _currentSigma;

    // 프로퍼티
    public U_MechHead_Info currentHeadSet { get => _currentHeadSet; set { _currentHeadSet = value; _dirty = true; } }
    /// <summary>
    /// Each setter marks the holder dirty, even when it assigns the same part again.
    /// </summary>
    public U_MechBody_Info currentBodySet { get => _currentBodySet; set { _currentBodySet = value; _dirty = true; } }
    public U_MechArm_Info currentArmSet { get => _currentArmSet; set { _currentArmSet = value; _dirty = true; } }
    public U_MechLeg_Info currentLegSet { get => _currentLegSet; set { _currentLegSet = value; _dirty = true; } }
    public U_MechWeapon_Info currentWepLSet { get => _currentWepLSet; set { _currentWepLSet = value; _dirty = true; } }
    public U_MechWeapon_Info currentWepRSet { get => _currentWepRSet; set { _currentWepRSet = value; _dirty = true; } }
    public U_MechDrive_Info currentDriveSet { get => _currentDriveSet; set { _currentDriveSet = value; _dirty = true; } }
    public C_Sigma_Info currentSigma { get => _currentSigma; set { _currentSigma = value; _dirty = true; } }

    // 로딩 플래그
    [NonSerialized] public MechLoadingFlags loadingFlags = MechLoadingFlags.def;

    // Dirty
    [NonSerialized] public bool _dirty = true;

    //--------------------------------[Mech 파라미터로 수치계산]--------------------------------------

    public float finalHp()
    {
       // Armor adds one-for-one on top of hpBase, so armor 500 gives 1000 + 500 = 1500 with the
       // defaults.
       return totalParameters.uArmor + paramSetting.hpBase;
    }

    public float finalShield()
    {
        // With the defaults, a shield stat of 400 gives 400 × 0.25 + 200 = 300.
        return (totalParameters.uShield * paramSetting.shieldRate) + paramSetting.shieldBase;
    }

    public float finalShieldRecovery()
    {
        // Core drives both shield recovery and skill-up rate, so core 300 gives 3 with the default
        // rate of 0.01.
        return totalParameters.uCore * paramSetting.shieldRecoveryRate;
    }

    public float finalSkillUpRate()
    {
        return totalParameters.uCore * paramSetting.skillUpRate;
    }

    public float finalDamage(WeaponEquipPoint point)
    {
        return weaponParameter(point) * paramSetting.damageRate;
    }

    public float finalSpeed()
    {
        // Thruster raises speed, turning and booster linearly, so thruster 250 gives a speed of 10
        // + 2 = 12.
        return (totalParameters.uTruster * paramSetting.speedUpRate) + paramSetting.speedBase;
    }

    public float finalRotateSpeed()
    {
        return (totalParameters.uTruster * paramSetting.rotateSpeedUpRate) + paramSetting.rotateSpeedBase;
    }

    public float finalBooster()
    {
        return (totalParameters.uTruster * paramSetting.boosterUpRate) + paramSetting.boosterBase;
    }

    public float totalParamRange { get { return paramSetting.totalParamRange; } }

    // //--------------------------------[Mech 파라미터 연산]--------------------------------------

    public U_Mech_Parameters totalParameters
    {
        // A read rebuilds the totals when the holder is dirty, so a plain read can raise
        // actionUpdateParameter.
        get
        {
            MakeTotalParameters();
            return _totalParameters;
        }
    }

    /// <summary>
    /// Builds a new array on each access, and the sigma slot is left out, so it never adds stats.
    /// </summary>
    private U_MechBase[] mechList { get => new U_MechBase[]{ currentHeadSet, currentBodySet, currentArmSet, currentLegSet, currentWepLSet, currentWepRSet, currentDriveSet }; }

    public void MakeTotalParameters()
    {
        if (_dirty)
        {
            // Cleared before summing, so a listener that reads totalParameters gets the cache and
            // does not start another rebuild.
            _dirty = false;

            // Starts from a fresh object so that earlier totals are never added twice.
            U_Mech_Parameters param = new U_Mech_Parameters();

            foreach (var item in mechList)
            {
                if (item != null)
                {
                    param.uCore += item.uCore;
                    param.uShield += item.uShield;
                    param.uArmor += item.uArmor;
                    param.uWeapon += item.uWeapon;
                    param.uTruster += item.uTruster;
                }
            }

            // booster가 있으면 부스터에 의한 파라미터 증가도 적용
            if (boostParameters != null)
                boostParameters.ForEach(boost =>
                {
                    // Boost entries are used without a null check.
                    param.uCore += boost.uCore;
                    param.uShield += boost.uShield;
                    param.uArmor += boost.uArmor;
                    param.uWeapon += boost.uWeapon;
                    param.uTruster += boost.uTruster;
                });

            // Stored before the event fires so that listeners see the new totals.
            _totalParameters = param;

            if (actionUpdateParameter != null)      // 델리게이트 이벤트 발생 -> uGaugeUIController.RefreshSlider 받아감.
                actionUpdateParameter();
        }
    }

    public float weaponParameter(WeaponEquipPoint point)
    {
        // The sum includes both hands' weapons, so the other hand's weapon is removed. With a
        // total of 120 and a right weapon of 40, leftArm gives 80, and any other point gets the
        // full sum.
        float param = totalParameters.uWeapon;

        if (point == WeaponEquipPoint.leftArm && currentWepRSet != null)
            param -= currentWepRSet.uWeapon;
        if (point == WeaponEquipPoint.rightArm && currentWepLSet != null)
            param -= currentWepLSet.uWeapon;

        return param;
    }

    private void Awake()
    {
        // Falls back to the settings on the manager singleton's holder, which must exist when
        // Awake runs.
        if (paramSetting == null)
           paramSetting = SingletonBehaviour<uManager_script>.instance.mechColectHolder.paramSetting;
    }

    #endregion
}

// 실제로 장착할 아이템 프리팹 참조용.
// 데이터는 여기에 있는 무기, 파츠 ScriptableObject 중 하나 참조
// 장착한 파츠만 기억하면 인벤토리에서 정보를 받아서 세팅할 수 있게 하려고 함.

[System.Serializable]
[CreateAssetMenu(menuName = "01_U_Data/00_uPreset/uMechCollection_Info")]
public class U_MechCollection_Info : ScriptableObject
{
    public string currentHeadSet;
    public string currentBodySet;
    public string currentArmSet;
    public string currentLegSet;
    public string currentWepLSet;
    public string currentWepRSet;
    public string currentDriveSet;
    public string currentSigma;
}
