using UnityEngine;

/// <summary>
/// 전이 조건: 타겟 검색
/// </summary>
public class FsmEnemyConditionDetectTarget : FsmEnemyCondition
{
    public enum DetectMode
    {
        enter,
        exit,
    }

    public DetectMode detectMode;

    /// <summary>
    /// 조건 체크
    /// </summary>
    /// <param name="state"></param>
    /// <returns></returns>
    public override bool OnExecute(FsmEnemyState state)
    {
        // Any current target counts as detected; enter fires while one exists, exit while none
        // does.
        bool detected = state.owner.currentTarget != null;
        if( detectMode == DetectMode.enter )
            if (detected)
                return true;

        if (detectMode == DetectMode.exit && !detected)
        {
            return true;
        }

        return false;
    }
}
