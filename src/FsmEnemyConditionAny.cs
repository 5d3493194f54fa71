using UnityEngine;

/// <summary>
/// 전이 조건: 항상
/// </summary>
public class FsmEnemyConditionAny : FsmEnemyCondition
{
    /// <summary>
    /// 조건 체크
    /// </summary>
    /// <param name="state"></param>
    /// <returns></returns>
    public override bool OnExecute(FsmEnemyState state)
    {
        // Lets a transition fire unconditionally.
        return true;
    }
}
