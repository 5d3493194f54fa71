/*
 * Melee attack state. On entry it starts the attack animation and subscribes to the owner's
 * animation damage events and collision triggers. A damage-on event switches on the matching
 * attack collision objects, and the first trigger inside the damage window applies damage,
 * knockback and a hit particle, then blocks further hits until the next entry. When this peer is
 * network master it also posts a hit message, so other peers replay the hit through OnNetworkMsg.
 * The state finishes once at least one second has passed and the animator is back in locomotion.
 */
using UnityEngine;

public class FsmEnemyStateBodyAttack : FsmEnemyState
{
    public int attackIdx;
    public float damageRate = 1.0f;
    public float impactForceRate = 1.0f;
    public GameObject hitPerticle;
    public bool isShieldAttack;
    [System.NonSerialized]
    public static string attackCollisionName = "atk{0}";
    public float shieldCost;

    float delay;
    bool isAttackEnabled;
    string collisionName;
    System.Collections.Generic.List<GameSystem.CollisionSender> activeCollisions = new System.Collections.Generic.List<GameSystem.CollisionSender>();

    /// <summary>
    /// Availability is delegated to the owner's damage system with shieldCost; while it returns
    /// false the selector skips conditions that lead here.
    /// </summary>
    public override bool IsAvailable()
    {
        return owner.damageSystem.IsShieldAvailable(shieldCost);
    }

    public override void Awake()
    {
        base.Awake();
        collisionName = string.Format(attackCollisionName, attackIdx);
    }
    public override void Enter()
    {
        base.Enter();

        // Allows one hit per entry; OnSenderTrigger clears the flag after the first qualifying
        // trigger.
        isAttackEnabled = true;

        // Gives at least one second before the locomotion check, so the state cannot finish before
        // the animator leaves locomotion.
        delay = 1.0f;

        // Cleared on entry, because OnSenderTrigger only applies hits while this flag is set.
        owner._animatorCommand.isDamageEnabled = false;
        owner._animatorCommand.actionDamageOn += OnDamageOn;
        owner._animatorCommand.actionDamageOff += OnDamageOff;

        // Both Enter and Stay go to OnSenderTrigger, so a target already inside a collider when
        // damage turns on can still be hit.
        owner._collisionMaker.actionTriggerEnter += OnSenderTrigger;
        owner._collisionMaker.actionTriggerStay += OnSenderTrigger;

        _animator.SetInteger(ANM_ID_ATTACK_IDX, attackIdx);
        _animator.SetBool(ANM_ID_ATTACK_A, true);

        // Entering the state spends shieldCost from the owner's own shield.
        if (shieldCost > 0)
        {
            owner.damageSystem.AddShieldDamage(shieldCost, null);
        }
    }

    public override void Exit()
    {
        base.Exit();
        // Enter adds these handlers on every entry, so without removing them here each event would
        // reach this state several times.
        owner._animatorCommand.actionDamageOn -= OnDamageOn;
        owner._animatorCommand.actionDamageOff -= OnDamageOff;

        owner._collisionMaker.actionTriggerEnter -= OnSenderTrigger;
        owner._collisionMaker.actionTriggerStay -= OnSenderTrigger;
    }

    public override bool OnUpdate()
    {
        base.OnUpdate();

        delay -= time_manager_script.deltaTime;

        if (delay <= 0)
        {
            // Compares fullPathHash with the Base Layer.Locomotion hash, so the attack ends once
            // layer 0 has returned to locomotion.
            if (_animator.GetCurrentAnimatorStateInfo(0).fullPathHash.Equals(ANM_STATE_LOCOMOTION))
            {
                return true;
            }
        }

        return false;
    }

    void ActionCollisionListing(string[] targets)
    {
        // The list is rebuilt on every damage-on event. A null target list uses the single base
        // collision; otherwise there is one collision per target name, and names with no matching
        // collision are skipped.
        activeCollisions.Clear();

        if (targets == null)
        {
            GameSystem.CollisionSender c = owner._collisionMaker.FindCollision(collisionName);
            if (c != null)
            {
                activeCollisions.Add(c);
            }
        }
        else
        {
            System.Array.ForEach(targets, (string t) =>
            {
                string name = collisionName + "_" + t;
                GameSystem.CollisionSender c = owner._collisionMaker.FindCollision(name);
                if (c != null)
                {
                    activeCollisions.Add(c);
                }
            });
        }
    }

    void OnDamageOn(string[] targets)
    {
        ActionCollisionListing(targets);
        activeCollisions.ForEach((GameSystem.CollisionSender c) => c.gameObject.SetActive(true));
    }

    void OnDamageOff(string[] targets)
    {
        // Deactivates the collisions listed by the last damage-on event; the targets argument is
        // not used here.
        activeCollisions.ForEach((GameSystem.CollisionSender c) => { c.gameObject.SetActive(false); });
    }

    /// <summary>
    /// Returns the active collision nearest to pos by squared distance, or null when the list is
    /// empty.
    /// </summary>
    GameSystem.CollisionSender NearCollison(Vector3 pos)
    {
        GameSystem.CollisionSender near = null;
        float minLength = float.MaxValue;
        activeCollisions.ForEach((GameSystem.CollisionSender c) =>
        {
            float length = Vector3.SqrMagnitude(pos - c.transform.position);
            if (minLength > length)
            {
                near = c;
                minLength = length;
            }
        });

        return near;
    }

    void OnSenderTrigger(string name, Collider collider)
    {
        // A hit counts only inside the animation damage window and only once per entry.
        if (owner._animatorCommand.isDamageEnabled && isAttackEnabled)
        {
            GameSystem.CollisionSender c = NearCollison(collider.transform.position);
            if (c)
            {
                // The hit point is the point on the other collider's bounds that lies closest to
                // the attack collider's position.
                Vector3 hitPos = collider.ClosestPointOnBounds(c.collider.transform.position);
                if (isNetworkMaster)
                {
                    FsmMsgHitPerticle msg = new FsmMsgHitPerticle();
                    msg.target = collider.gameObject;
                    msg.point = hitPos;
                    manager.PostNetworkMessage(this, msg);
                }
                OnAttackDamage(collider.gameObject, hitPos);
            }

            // Cleared even when no active collision is found, so such a trigger still uses up the
            // single hit.
            isAttackEnabled = false;
        }
    }

    void OnAttackDamage(GameObject target, Vector3 hitPos)
    {
        damage_system_script damage = target.GetComponent<damage_system_script>();
        if (damage)
        {
            if (isShieldAttack)
            {
                // Damage is damageRate times the owner's attackDamage, and shield attacks send it
                // to the target's shield instead.
                damage.AddShieldDamage(damageRate * owner.attackDamage, owner.gameObject);
            }
            else
            {
                damage.AddDamage(damageRate * owner.attackDamage, owner.gameObject);
            }
        }

        Rigidbody rigidbody = target.GetComponent<Rigidbody>();
        if (rigidbody)
        {
            GameSystem.CollisionSender c = NearCollison(hitPos);
            if (c)
            {
                // The explosion radius is the squared length of the attack collider's half
                // extents; for example, extents of (1,1,1) give a radius of 3.
                rigidbody.AddExplosionForce(impactForceRate * owner.impactForce, hitPos, c.collider.bounds.extents.sqrMagnitude);
            }
        }

        if (hitPerticle)
        {
            Instantiate(hitPerticle, hitPos, _transform.rotation);
        }
    }

    void OnNetworkMsg(FsmMsgBase msg)
    {
        // Replays the master's hit on this peer. The target is resolved from the message's
        // PhotonView id and is null when that view is missing, in which case nothing happens.
        FsmMsgHitPerticle m = msg as FsmMsgHitPerticle;
        if (m.target)
        {
            OnAttackDamage(m.target, m.point);
        }
    }
}
