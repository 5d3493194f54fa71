/*
 * State machine manager for enemies. It adds nothing to FsmManager beyond fixing the owner type to
 * FsmEnemyController.
 */
using UnityEngine;

public class FsmEnemyManager : FsmManager<FsmEnemyController>
{

}
