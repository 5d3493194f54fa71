/*
 * Ranged attack state. On entry it enables the listed weapons, picks a random range fraction, side
 * offset and duration, and subscribes to wall collisions. Each update steers toward a point set by
 * that fraction of the weapons' average range from the target, shifted sideways and shortened by a
 * raycast, and the offsets are picked again after a wall is hit. The state finishes when the time
 * runs out or the target is lost, and Exit disables the weapons and stops the mover.
 */
using UnityEngine;

public class FsmEnemyStateShooting : FsmEnemyState
{
    [Tooltip("相手を追いかける位置(1.0 は射程距離)")]
    public float chaserMaxRangeRate = 0.6f;
    public float chaserMinRangeRate = 0.3f;
    [Tooltip("横方向の位置")]
    public float chaserSideMaxPos = 0;
    public float chaserSideMinPos = 0;
    public float timeMin = 3.0f;
    public float timeMax = 5.0f;
    public WeaponEquipPoint[] equipPoints = new WeaponEquipPoint[1];
    public float speedRate = 1.0f;
    public float rotationRate = 1.0f;
    public bool isTargetLockRotaion = true;
    public bool isWeaponAutoEnable = true;

    [SerializeField, ReadOnly]
    float time;
    float rangeRate;
    [SerializeField, ReadOnly]
    float sidePos;
    bool isCollideWall;

    public override void Enter()
    {
        if (isWeaponAutoEnable)
        {
            foreach (WeaponEquipPoint e in equipPoints)
            {
                owner.WeaponEnabled(e, true);
            }
        }

        ResetChaserStaus();

        isCollideWall = false;

        time = Random.Range(timeMin, timeMax);

        _mover.actionOnCollideWall += OnCollideWall;
    }

    public override void Exit()
    {
        if (isWeaponAutoEnable)
        {
            foreach (WeaponEquipPoint e in equipPoints)
            {
                owner.WeaponEnabled(e, false);
            }
        }

        _mover.actionOnCollideWall -= OnCollideWall;
        _mover.MoveStop();
    }

    public override bool OnUpdate()
    {
        bool isFinish = false;

        time -= time_manager_script.deltaTime;

        if (time > 0.0f && owner && owner.currentTarget)
        {
            if( isCollideWall )
            {
                ResetChaserStaus();
                isCollideWall = false;
            }

            _mover.MoveTarget(TargetPosition(), speedRate * _mover.maxSpeed, rotationRate * _mover.maxRotationSpeed);
            if (isTargetLockRotaion)
            {
                _mover.lookAtTarget = owner.currentTarget.transform;
            }
        }
        else
        {
            isFinish = true;
        }

        return isFinish;
    }

    void ResetChaserStaus()
    {
        rangeRate = Random.Range(chaserMinRangeRate, chaserMaxRangeRate);
        // These sign flags come from the previous sidePos. After a positive offset the upper bound
        // becomes 0, and after a negative one the lower bound does. For example, sidePos 3 with a
        // side range of -5 to 5 gives Range(-5, 0), and sidePos 0 keeps the full range.
        float plus = sidePos >= 0 ? 1 : 0;
        float minus = sidePos <= 0 ? 1 : 0;
        sidePos = Random.Range(chaserSideMinPos * plus, chaserSideMaxPos * minus);
    }

    float RayToTarget(Vector3 pos, Vector3 dir, float distance)
    {
        float radius = 5.0f;
        RaycastHit ray;
        // The mask excludes layer 2 and this object's own layer.
        LayerMask mask = ~(1 << 2 | 1 << gameObject.layer);

        if (Physics.Raycast(pos, dir, out ray, distance, mask))
        {
            Debug.DrawRay(pos, ray.point - pos, Color.cyan);
            // Returns the distance to the hit minus a fixed 5-unit margin, so the result is
            // negative when an obstacle is closer than 5 units.
            return (ray.point - pos).magnitude - radius;
        }
        return distance;
    }

    Vector3 TargetPosition()
    {
        float averageRange = 0;
        int equipWeaponCount = 0;
        foreach (WeaponEquipPoint e in equipPoints)
        {
            weapon_controller_script weapon = owner.GetWeapon(e);
            if (weapon)
            {
                averageRange += weapon.range;
                ++equipWeaponCount;
            }
        }

        // With no equipped weapon, the goal is the target itself.
        if( equipWeaponCount == 0 )
        {
            return owner.currentTarget.transform.position;
        }

        // For example, two weapons with ranges 20 and 40 and a rangeRate of 0.5 give a range of
        // 15.
        float range = averageRange / equipWeaponCount * rangeRate;

        Vector3 target = owner.currentTarget.transform.position;

        Vector3 dirXZ = target - _transform.position;
        dirXZ.y = 0;
        float distanceXZ = dirXZ.magnitude;

        // diff points from the owner toward the target with length range, so subtracting it puts
        // the goal range units short of the target on the XZ plane. The cross product has length
        // distanceXZ, so dividing by it leaves a sideways shift of length sidePos.
        Vector3 diff = dirXZ * (range / distanceXZ);

        if (sidePos*sidePos > 0)
        {
            Vector3 side = Vector3.Cross(dirXZ, Vector3.up);
            diff += side * (sidePos / distanceXZ);
        }

        target -= diff;
        dirXZ = target - _transform.position;
        dirXZ.y = 0;

        // Obstacles between the damage point and the goal clip the path, and range becomes the
        // usable distance.
        range = RayToTarget(owner.damageSystem.damagePoint, dirXZ, dirXZ.magnitude);

        dirXZ *= range / dirXZ.magnitude;

        // A negative range means an obstacle lies within the margin. The move vector then points
        // back, and the offsets are picked again on the next update.
        if (range < 0.0f)
        {
            isCollideWall = true;
        }

        return _transform.position + dirXZ;
    }

    void OnCollideWall(Vector3 normal)
    {
        // Only contacts whose normal has a y component above 0.75 set the flag.
        if (normal.y > 0.75f)
        {
            isCollideWall = true;
        }
    }
}
