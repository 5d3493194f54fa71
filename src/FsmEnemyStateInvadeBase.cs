/*
 * Moves the owner toward basedObject on each update with scaled speed and rotation. It finishes
 * only when basedObject is missing, never on arrival.
 */
using UnityEngine;

public class FsmEnemyStateInvadeBase : FsmEnemyState
{
    public GameObject basedObject;
    public float speedRate = 1.0f;
    public float rotationRate = 1.0f;

    public override void Enter()
    {
    }

    public override void Exit()
    {
    }

    public override bool OnUpdate()
    {
        bool isFinish = false;

        if (basedObject)
        {
            Vector3 target = basedObject.transform.position;
            _mover.MoveTarget(target, speedRate * _mover.maxSpeed, rotationRate * _mover.maxRotationSpeed);
        }
        else
        {
            // With no object to move toward, the state ends at once.
            isFinish = true;
        }

        return isFinish;
    }
}
