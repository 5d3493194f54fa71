/*
 * Records damage windows raised from animation and relays them, with their target names, to
 * subscribers.
 */
using UnityEngine;
using System;

public class EnemyAnimatorCommand : MonoBehaviour
{
    public bool isDamageEnabled;
    public string[] targets;

    public event Action<string[]> actionDamageOn;
    public event Action<string[]> actionDamageOff;

    void damageOn(string param)
    {
        if (!string.IsNullOrEmpty(param))
        {
            // "a,b" becomes two entries; spaces are kept, and an empty or null param leaves
            // targets null.
            targets = param.Split(new char[] { ',' });
        }
        else
        {
            targets = null;
        }
        isDamageEnabled = true;
        if (actionDamageOn != null)
        {
            actionDamageOn(targets);
        }
    }

    void damageOff()
    {
        isDamageEnabled = false;
        if (actionDamageOff != null)
        {
            actionDamageOff(targets);
        }
        targets = null;
    }
}
