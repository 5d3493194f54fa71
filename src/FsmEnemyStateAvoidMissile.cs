using UnityEngine;

/// <summary>
/// 적 상태: 미사일 회피
/// </summary>
public class FsmEnemyStateAvoidMissile : FsmEnemyState
{
    private CharacterMechController _mechController;

    public float speedRate = 40;

    /// <summary>
    /// 이 상태로 전이 시 SP 소모
    /// SP가 없이 전이되지 않도록 한다
    /// </summary>
    public float shieldCost = 5;
    public float wait = 1;

    float waitTime;

    /// <summary>
    /// The state is unavailable unless the shield can pay shieldCost.
    /// </summary>
    public override bool IsAvailable()
    {
        return owner.damageSystem.IsShieldAvailable(shieldCost);
    }

    /// <summary>
    /// 초기화
    /// </summary>
    public override void Init()
    {
        base.Init();
        _mechController = owner.GetComponent<CharacterMechController>();
    }

    /// <summary>
    /// 시작
    /// </summary>
    public override void Enter()
    {
        waitTime = 0;

        GameObject target = owner.missileSensor.NearDetectObject();
        if( target != null)
        {
            Vector3 d = target.transform.position - _transform.position;
            // The dodge goes sideways to the side the missile is on; a missile straight ahead
            // counts as right.
            int dir = Vector3.Dot(d, _transform.right) >= 0 ? 1 : -1;

            Vector3 dirT = _transform.right * dir;

            float maxSpeed = owner._mover.maxSpeed * speedRate;
            // The force is scaled by the frame's delta time times 100, so it stays the same across
            // frame rates.
            float coef = time_manager_script.deltaTime * 100;
            dirT = Vector3_Helper.Force(dirT, maxSpeed, _rigidBody) * coef;
            _rigidBody.AddForce(dirT);

            _mechController.StartSideBoost(dir);

            // The shield is charged only when a missile was found; otherwise waitTime stays 0 and
            // the next update leaves.
            owner.damageSystem.AddShieldDamage(shieldCost, null);

            waitTime = wait;
        }
    }

    /// <summary>
    /// 끝
    /// </summary>
    public override void Exit()
    {
    }

    /// <summary>
    /// 업데이트 처리
    /// </summary>
    /// <returns>TRUE 시 상태 변경</returns>
    public override bool OnUpdate()
    {
        // Returns true once the wait has elapsed, ending the state.
        waitTime -= time_manager_script.deltaTime;
        if (waitTime <= 0)
            return true;
        return false;
    }
}
