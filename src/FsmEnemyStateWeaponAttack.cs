/*
 * Weapon attack state. It starts the attack animation, fires the weapon at equipPoint while the
 * animation's damage window is open, and finishes once at least one second has passed and layer 0
 * is back in locomotion.
 */
using UnityEngine;

public class FsmEnemyStateWeaponAttack : FsmEnemyState
{
    public int attackIdx;
    public WeaponEquipPoint equipPoint;

    bool isAttackEnabled;
    float delay;

    public override void Enter()
    {
        isAttackEnabled = true;

        delay = 1.0f;

        _animator.SetInteger(ANM_ID_ATTACK_IDX, attackIdx);
        _animator.SetBool(ANM_ID_ATTACK_A, true);

        // Cleared on entry, because Exit reads it to decide whether the weapon may still be
        // firing.
        owner._animatorCommand.isDamageEnabled = false;
        owner._animatorCommand.actionDamageOn += OnDamageOn;
        owner._animatorCommand.actionDamageOff += OnDamageOff;
    }

    /// <summary>
    /// Unsubscribing undoes the handlers added on each entry; a weapon still firing because the
    /// state is left before the damage-off event is stopped.
    /// </summary>
    public override void Exit()
    {
        owner._animatorCommand.actionDamageOn -= OnDamageOn;
        owner._animatorCommand.actionDamageOff -= OnDamageOff;
        if (owner._animatorCommand.isDamageEnabled)
            owner.WeaponFire(equipPoint, false);
    }

    public override bool OnUpdate()
    {
        bool ret = false;

        delay -= time_manager_script.deltaTime;

        if (delay <= 0)
        {
            if (_animator.GetCurrentAnimatorStateInfo(0).fullPathHash.Equals(ANM_STATE_LOCOMOTION))
            {
                ret = true;
            }
        }

        return ret;
    }

    void OnDamageOn(string[] targets)
    {
        // The targets argument is ignored; only the weapon at equipPoint fires.
        owner.WeaponFire(equipPoint, true);
    }

    void OnDamageOff(string[] targets)
    {
        owner.WeaponFire(equipPoint, false);
    }
}
