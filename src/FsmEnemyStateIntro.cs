/*
 * Intro state. It fires the intro animator trigger, takes its duration from the owner's
 * Ranker_Intro_Collect component and finishes when that time runs out. The network master posts
 * command 0 on entry and command 1 on exit, so other peers run the matching camera hooks through
 * OnNetworkMsg.
 */
using UnityEngine;

public class FsmEnemyStateIntro : FsmEnemyState
{
    public float introLentgh;
    public string animName;
    public int animIdx;

    public override void Awake()
    {
        base.Awake();
    }

    public override void Enter()
    {
        _animator.SetTrigger("Ranker_Intro_Trigger");

        if( owner.GetComponent<Ranker_Intro_Collect>() )
        {
            // introLentgh is overwritten on each entry. Without the component the previous value
            // is kept, and a value at or below zero finishes on the first update.
            introLentgh = owner.GetComponent<Ranker_Intro_Collect>().introLentgh;
        }
        else
        {
            Debug.LogError("No Ranker_Intro_Collect Script Attached!");
        }
        
        if (isNetworkMaster)
        {
            manager.PostNetworkMessage(this, FsmMsgBase.Create(0));
        }

        OnEnterCameraAction();
    }

    public override void Exit()
    {
        if(isNetworkMaster)
        {
            manager.PostNetworkMessage(this, FsmMsgBase.Create(1));
        }

        OnExitCameraAction();
    }

    public override bool OnUpdate()
    {
        introLentgh -= time_manager_script.deltaTime;
        if (introLentgh <= 0.0f)
        {
            return true;
        }

        return false;
    }

    void OnEnterCameraAction()
    {
    }

    void OnExitCameraAction()
    {
    }

    void OnNetworkMsg(FsmMsgBase msg)
    {
        if (msg.command == 0)
        {
            OnEnterCameraAction();
        }
        else if(msg.command == 1)
        {
            OnExitCameraAction();
        }
    }
}
