/*
 * Wandering state that never finishes on its own. It alternates between resting for a random time
 * and walking to a random point 15 to 30 units away by default, switching back to rest when the
 * mover stops. The inner state field carries over between entries, so Enter resumes whichever
 * phase was last active.
 */
using UnityEngine;

public class FsmEnemyStateWander : FsmEnemyState
{
    public enum State
    {
        rest,
        walk,
    }

    public float speedRate = 0.25f;
    public float rotationRate = 1.0f;
    public float restMinTime = 2.0f;
    public float restMaxTime = 4.0f;
    public float moveMinDistance = 15.0f;
    public float moveMaxDistance = 30.0f;

    Vector3 targetPoint;
    float time;

    [ReadOnly] public State state;

    public override void Enter()
    {
        // Re-enters the stored phase: rest draws a new timer, and walk picks a new point.
        ChangeState(state);
    }

    public override void Exit()
    {

    }

    public override bool OnUpdate()
    {
        UpdateState();
        return false;
    }

    void ChangeState(State state)
    {
        this.state = state;
        switch (state)
        {
            case State.rest:
                time = Random.Range(restMinTime, restMaxTime);
                break;
            case State.walk:
                // Circle receives a random whole angle from 0 to 359 and a random radius between
                // the distance bounds, and the result is added to the current position.
                Vector3 circle = Vector3_Helper.Circle(Random.Range(0,360), Random.Range(moveMinDistance, moveMaxDistance));
                targetPoint = _transform.position + circle;
                _mover.MoveTarget(targetPoint, speedRate * _mover.maxSpeed, rotationRate * _mover.maxRotationSpeed);
                break;
        }
    }

    void UpdateState()
    {
        // The timer also counts down while walking, but only the rest phase reads it.
        time -= time_manager_script.deltaTime;
        switch (state)
        {
            case State.rest:
                if (time <= 0) ChangeState(State.walk);
                break;
            case State.walk:
                // When the mover stops, the walk is over and a new rest begins.
                if (!_mover.IsRunning()) ChangeState(State.rest);
                break;
        }
    }
}
