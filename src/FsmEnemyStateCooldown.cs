/*
 * Idle pause state. It picks a random duration between minTime and maxTime on entry and finishes
 * once that time has elapsed.
 */
using UnityEngine;

public class FsmEnemyStateCooldown : FsmEnemyState
{
    public float minTime = 1.0f;
    public float maxTime = 2.0f;

    float time;

    public override void Enter()
    {
        time = Random.Range(minTime, maxTime);
    }

    public override void Exit()
    {

    }

    public override bool OnUpdate()
    {
        time -= time_manager_script.deltaTime;
        if (time <= 0)
        {
            return true;
        }

        return false;
    }
}
