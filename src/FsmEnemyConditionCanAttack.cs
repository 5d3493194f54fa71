/*
 * Decides whether the owner can hit its current target. The target must be alive, or have shield
 * left in shield mode. It must also lie inside a forward cone and a distance band scaled by the
 * owner's x scale.
 */
using UnityEngine;

/// <summary>
/// 전이 조건: 공격 가능
/// FsmEnemyStateAttack가 실패 시킨다
/// </summary>
public class FsmEnemyConditionCanAttack : FsmEnemyCondition
{
    public float attackRange = 4;
    public float attackRangeMin = 0;
    public float attackAngle = 45;
    public bool isShieldAttack = false;

    /// <summary>
    /// 조건 체크
    /// </summary>
    /// <param name="state"></param>
    /// <returns></returns>
    public override bool OnExecute(FsmEnemyState state)
    {
        if( state.owner.currentTarget != null )
        {
            damage_system_script target = state.owner.currentTarget;
            bool isTargetAlive = target.IsLive();

            // In shield mode only the remaining shield counts, so IsLive is ignored.
            if (isShieldAttack)
                isTargetAlive = target.shield > 0;
            if (!isTargetAlive)
                return false;

            Vector3 d = target.transform.position - state.owner.transform.position;
            float angle = Vector3.Angle(state.owner.transform.forward, d);

            float dist = d.sqrMagnitude;
            float scale = state.owner.transform.lossyScale.x;
            float r = attackRange * scale;
            float r2 = attackRangeMin * scale;
            // Compares squared distance with squared radii. With attackRange 4, attackRangeMin 0
            // and x scale 2, r is 8, so a target passes if it is up to 8 units away and within 45
            // degrees of forward.
            if (angle <= attackAngle && dist <= r*r && dist >= r2*r2)
            {
                return true;
            }
        }
        return false;
    }
}
