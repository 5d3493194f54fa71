/*
 * Base class for enemy states. It holds the shared animator parameter hashes, the animator state
 * hashes and the speed constants, and it caches the owner's animator, rigidbody, transform and
 * mover for its subclasses.
 */
using UnityEngine;

public class FsmEnemyState : FsmState<FsmEnemyController>
{
    public static int ANM_ID_FORWARD = Animator.StringToHash("forward_float");
    public static int ANM_ID_ATTACK_A = Animator.StringToHash("atck_A");
    public static int ANM_ID_ATTACK_IDX = Animator.StringToHash("atck_Int");

    public static int ANM_STATE_LOCOMOTION = Animator.StringToHash("Base Layer.Locomotion");
    public static int ANM_STATE_ATTACK = Animator.StringToHash("Base Layer.atck_State");

    public const float ANM_SPD_STOP = 0.0f;
    public const float ANM_SPD_WALK = 0.5f;
    public const float ANM_SPD_RUN = 1.0f;

    protected Animator _animator;
    protected Rigidbody _rigidBody;
    protected Transform _transform;
    protected CharacterMover _mover;

    public override void Awake()
    {
        base.Awake();
        
        // Each enemy state gets its own selector, and the selector collects the FsmCondition
        // components on this same GameObject.
        selector = gameObject.AddComponent<FsmEnemyStateSelector>();
    }

    public override void Init()
    {
        // The references are read in Init rather than Awake because FsmManager assigns owner just
        // before it calls Init.
        _animator = owner._animator;
        _rigidBody = owner._rigidBody;
        _transform = owner.transform;
        _mover = owner._mover;
    }
}
