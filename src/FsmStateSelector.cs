/*
 * Picks the next state at random, weighted by actionRate, among the conditions that match the
 * flag, are active, lead to an available state and pass Execute.
 */
using UnityEngine;
using System.Collections.Generic;

public class FsmStateSelector<T> : MonoBehaviour
{
    public FsmCondition<T>[] condisionList;

    public bool Execute(FsmState<T> state, FsmConditionFlag flag)
    {
        List<FsmCondition<T>> availableCondisionList = new List<FsmCondition<T>>();
        float maxRondom = 0;
        foreach (var c in condisionList)
        {
            if( (c.flag & flag) != 0 && c.isActiveAndEnabled && state.manager.IsAvailableState(c.nextStateHash) && c.Execute(state) )
            {
                maxRondom += c.actionRate;
                availableCondisionList.Add(c);
            }
        }

        // For example, weights 100 and 50 give a roll between 0 and 150. A roll of 120 falls to 20
        // after the first weight and to -30 after the second, so the second condition is chosen.
        // With no candidates, nothing changes and the method returns false.
        float rondom = UnityEngine.Random.Range(0, maxRondom);
        foreach (FsmCondition<T> c in availableCondisionList)
        {
            rondom -= c.actionRate;
            if (rondom <= 0)
            {
                state.manager.ChangeState(c.nextState);
                // Disabling the condition makes later Execute calls skip it through
                // isActiveAndEnabled.
                if (c.isOnce) c.enabled = false;
                return true;
            }
        }

        return false;
    }

    void Awake()
    {
        condisionList = transform.GetComponents<FsmCondition<T>>();
    }
}
