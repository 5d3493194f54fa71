/*
 * Base condition that FsmStateSelector checks before it changes state. flag says whether the
 * condition is tested on every update or only when the state finishes, and actionRate weights it
 * in the random pick. Execute reports whether the condition holds, and the enemy subclass casts
 * the state to FsmEnemyState for its override.
 */
using UnityEngine;
using System;

public class FsmCondition<T> : MonoBehaviour
{
    [Header("Condition Setting")]
    public float actionRate = 100;
    [EnumFlags]
    public FsmConditionFlag flag = FsmConditionFlag.finish;

    [NonSerialized]
    public int nextStateHash;
    public string nextState;
    public bool isOnce;
    
    public virtual void Awake()
    {
        // The hash is computed once in Awake so the selector can match it against state nameHash
        // values.
        nextStateHash = FsmMsgBase.StringToHash(nextState);
    }

    public virtual bool Execute(FsmState<T> state)
    {
        return false;
    }
}

public class FsmEnemyCondition : FsmCondition<FsmEnemyController>
{ 
    public override bool Execute(FsmState<FsmEnemyController> state)
    {
        return OnExecute(state as FsmEnemyState);
    }

    public virtual bool OnExecute(FsmEnemyState state)
    {
        return false;
    }
}
