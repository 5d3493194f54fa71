/*
 * Chase state. Each update it moves the owner toward a point chaseDistance away from the current
 * target, and it finishes when its timer runs out, the target is gone or the mover stops.
 */
using UnityEngine;

public class FsmEnemyStateChaser : FsmEnemyState
{
    public float speedRate = 1.0f;
    public float rotationRate = 1.0f;
    public float time = 60;
    public float chaseDistanceMin;
    public float chaseDistanceMax;
    [ReadOnly] public float chaseDistance;

    float timer;

    float radius;
    public override void Init()
    {
        base.Init();

        if( owner._capsuleCollider )
        {
            // Uses half of the capsule radius, scaled by the x component of lossyScale only.
            radius = owner._capsuleCollider.radius * owner.transform.lossyScale.x * 0.5f;
        }
    }

    public override void Enter()
    {
        timer = time;

        float targetRange = 0;
        if (owner.currentTarget != null)
        {
            var targetCollider = owner.currentTarget.GetComponent<CapsuleCollider>();
            if (targetCollider)
            {
                targetRange = targetCollider.radius * targetCollider.transform.lossyScale.x * 0.5f;
            }
        }

        // The minimum is raised to the sum of both half radii, and the maximum is raised to the
        // minimum so Random.Range gets ordered bounds. These are the fields themselves, so the
        // raised values stay for later entries.
        chaseDistanceMin = Mathf.Max( chaseDistanceMin, radius + targetRange );
        chaseDistanceMax = Mathf.Max( chaseDistanceMin, chaseDistanceMax );
        chaseDistance = Random.Range( chaseDistanceMin, chaseDistanceMax );
    }

    public override void Exit()
    {
        _mover.MoveStop();
    }

    public override bool OnUpdate()
    {
        bool isFinish = false;

        timer -= time_manager_script.deltaTime;

        if (timer <= 0.0f)
        {
            timer = 0.0f;
            isFinish = true;
        }

        if(!isFinish && owner.currentTarget )
        {
            Vector3 target = owner.currentTarget.transform.position;
            if( chaseDistance > 0.0f )
            {
                Vector3 direction = _transform.position - target;
                float magnitude = direction.magnitude;

                // Moves the goal along the line from the target toward the owner until it sits
                // chaseDistance from the target. For example, with the owner 10 units away and
                // chaseDistance 2, the goal is 2 units from the target on the owner's side.
                target = direction * (chaseDistance / magnitude) + target;
            }

            _mover.MoveTarget(target, speedRate * _mover.maxSpeed, rotationRate * _mover.maxRotationSpeed);
            // When the mover stops it has arrived, which finishes the chase.
            if (!_mover.IsRunning())
            {
                isFinish = true;
            }
        }
        else
        {
            _mover.MoveStop();
            isFinish = true;
        }

        return isFinish;
    }
}
