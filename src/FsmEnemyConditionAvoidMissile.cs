using UnityEngine;

/// <summary>
/// 전이 조건: 미사일 피하기
/// </summary>
public class FsmEnemyConditionAvoidMissile : FsmEnemyCondition
{
    public float avoidRate = 50;

    /// <summary>
    /// Each missile gets only one dodge roll; the same nearest missile is not rolled again.
    /// </summary>
    GameObject currentMissile;

    /// <summary>
    /// 조건 체크
    /// </summary>
    /// <param name="state"></param>
    /// <returns></returns>
    public override bool OnExecute(FsmEnemyState state)
    {
        GameObject target = state.owner.missileSensor.NearDetectObject();
        if (target != null && target != currentMissile)
        {
            currentMissile = target;

            // Returns true when the roll is under avoidRate, so with 90 a roll of 0 to 90 triggers
            // the dodge.
            if(Random.Range(0, 100.0f) < avoidRate)
                return true;
        }
        return false;
    }
}
