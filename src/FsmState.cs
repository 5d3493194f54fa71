using UnityEngine;

/// <summary>
/// Base state: deactivated in Awake and active only while current, common or receiving a message.
/// </summary>
public class FsmState<T> : MonoBehaviour
{
    public FsmStateSelector<T> selector;

    [System.NonSerialized]
    public FsmManager<T> manager;
    [System.NonSerialized]
    public T owner;
    [System.NonSerialized]
    public int nameHash;

    public bool isNetworkMaster { get { return manager.isNetworkMaster; } }

    public virtual void Awake()
    {
        // The hash comes from the GameObject name, which the manager uses for lookup.
        nameHash = FsmMsgBase.StringToHash(name);
        gameObject.SetActive(false);
    }

    public virtual void Init()
    {
    }

    public virtual void Enter()
    {
    }

    public virtual void Exit()
    {
    }

    public virtual bool OnUpdate()
    {
        return false;
    }

    public virtual bool IsAvailable()
    {
        return true;
    }

    /// <summary>
    /// Update conditions are checked every frame; finish conditions only when OnUpdate returns
    /// true and no update condition changed the state, and they run after the update conditions.
    /// </summary>
    public void Update()
    {
        bool isFinish = OnUpdate();
        if (selector)
        {
            bool isChanged = selector.Execute(this, FsmConditionFlag.update);
            if (isFinish && !isChanged)
            {
                selector.Execute(this, FsmConditionFlag.finish);
            }
        }
    }
}
