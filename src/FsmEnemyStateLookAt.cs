/*
 * Turning state. Enter starts a locked move toward the current target's position, and the state
 * finishes once the mover stops or IsRotation returns true.
 */
using UnityEngine;

public class FsmEnemyStateLookAt : FsmEnemyState
{
    public float speedRate = 1.0f;
    public float rotationRate = 1.0f;

    public override void Enter()
    {
        if (owner.currentTarget)
        {
            _mover.MoveTarget(owner.currentTarget.transform.position, speedRate * _mover.maxSpeed, rotationRate * _mover.maxRotationSpeed);
            _mover.moveLock = true;
        }
    }

    public override void Exit()
    {
        _mover.MoveStop();
    }

    public override bool OnUpdate()
    {
        return !_mover.IsRunning() || _mover.IsRotation();
    }
}
