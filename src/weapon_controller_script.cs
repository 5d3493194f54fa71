/*
 * A front for the weapon that forwards trigger, target, range, local flag, damage and friction to
 * the WeaponBase on the same GameObject, which Awake caches. When the weapon reports that firing
 * started or stopped, it raises actionFuncFire with its equip point.
 */
using System;
using UnityEngine;

/// <summary>
/// 装備した武器の親から参照するスクリプト
/// 装着していない武器の場合は、管理を無視してください
/// </summary>
public class weapon_controller_script : MonoBehaviour
{
    /// <summary>
    /// 武器発射時のアクション
    /// </summary>
    public event Action<WeaponEquipPoint, bool> actionFuncFire;

    public GameObject owner;
    /// <summary>
    /// 装着しているポイント
    /// </summary>
    public WeaponEquipPoint equipPoint;

    private WeaponBase _weapon;

    void Awake()
    {
        _weapon = GetComponent<WeaponBase>();
    }

    public void callFuncFire(bool isFire)
    {
        if (actionFuncFire != null)
        {
            // Passing the equip point lets a single listener for several weapons tell which mount
            // changed.
            actionFuncFire(this.equipPoint, isFire);
        }
    }

    public void Fire()
    {
        _weapon.Fire();
    }

    public void FireStop()
    {
        _weapon.FireStop();
    }

    public bool IsTargetInRange(Vector3 target)
    {
        float sqrMagTarget = (transform.position - target).sqrMagnitude;
        // Compares squared distances, so no square root is needed. With range 100, a target offset
        // by 60 and 80 units on two axes sits at exactly 10000 and counts as out of range.
        return sqrMagTarget < range * range;
    }
    public bool trigger
    {
        get
        {
            return _weapon.isFire;
        }
        set { _weapon.isFire = value; }
    }

    public damage_system_script currentTarget
    {
        get { return _weapon.currentTarget; }
        set { _weapon.currentTarget = value; }
    }

    public WeaponType weaponType
    {
        get
        {
            return _weapon.weaponType;
        }
    }

    public float range
    {
        get
        {
            return _weapon.range;
        }
    }

    public bool isLocal
    {
        get { return _weapon.isLocal; }
        set { _weapon.isLocal = value; }
    }

    public float damageRate
    {
        set { _weapon.damageRate = value; }
    }

    public float runningFrictionValue
    {
        get
        {
            return _weapon.GetRunningFrictionValue();
        }
    }
}
