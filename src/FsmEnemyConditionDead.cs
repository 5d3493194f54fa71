using UnityEngine;

/// <summary>
/// 전이 조건: 죽어있는 상태
/// </summary>
public class FsmEnemyConditionDead : FsmEnemyCondition
{
    /// <summary>
    /// base.Awake runs first; isOnce is set afterwards so it is not overwritten.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        // 한번만 체크하도록 한다
        isOnce = true;
    }

    /// <summary>
    /// 조건 체크
    /// </summary>
    /// <param name="state"></param>
    /// <returns></returns>
    public override bool OnExecute(FsmEnemyState state)
    {
        return state.owner.isDead;
    }
}
