/*
 * Selector for enemy states with no added behaviour; FsmEnemyState adds one to each state in
 * Awake.
 */
using UnityEngine;

public class FsmEnemyStateSelector : FsmStateSelector<FsmEnemyController>
{

}
