/// <summary>
/// Death state. It spawns the named effect through the networked particle helper when deathEffect
/// is non-empty, calls owner.Death, and reports finished on every update.
/// </summary>
public class FsmEnemyStateDeath : FsmEnemyState
{
    public string deathEffect;

    public override void Enter()
    {
        if( deathEffect.Length > 0)
        {
            Project.Networking.PhotonParticle.Instantiate(deathEffect, owner.transform.position, UnityEngine.Quaternion.identity);
        }
        
        owner.Death();
    }

    public override void Exit()
    {

    }

    public override bool OnUpdate()
    {
        return true;
    }
}
