/*
 * Generic state machine driver. InitFsm stores the owner and collects FsmState components from the
 * direct children of topFsmNode, or of this transform, giving each the manager and owner and then
 * calling Init. StartFsm enters currentStateName and also enters a common state that runs
 * alongside it. States deactivate themselves in Awake and the manager activates the current and
 * common states, so only their Update runs. Network messages leave through actionNetworkMsg and
 * arrive through SendNetworkMessage, keyed by state name hash.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FsmManager<T> : MonoBehaviour
{
    public string currentStateName;
    public string commonStateName = "common";
    public Transform topFsmNode;
    public T owner;

    FsmState<T> _currentState;
    FsmState<T> _commonState;
    public FsmState<T>[] fsmStateList;

    [NonSerialized]
    public bool isNetworkClient = false;
    [NonSerialized]
    public bool isNetworkMaster = false;
    public Action<int> actionStateChanged;
    public Action<int, FsmMsgBase> actionNetworkMsg;
    [NonSerialized]
    public int currentStateNameHash;

    /// <summary>
    /// Sets exactly one of master or client; states read isNetworkMaster to decide whether to post
    /// messages.
    /// </summary>
    public void EnableNetwork(bool isMaster)
    {
        isNetworkMaster = isMaster;
        isNetworkClient = !isMaster;
    }

    public FsmState<T> currentState
    {
        get { return _currentState; }
        // Setting the property exits and deactivates the old state, then activates and enters the
        // new one; assigning null only leaves the old state.
        set
        {
            if (_currentState)
            {
                _currentState.Exit();
                _currentState.gameObject.SetActive(false);
            }

            _currentState = value;

            if (value)
            {
                value.gameObject.SetActive(true);
                value.Enter();
            }
        }
    }

    void SearchStateListing()
    {
        Transform nodeTop = topFsmNode;
        if( nodeTop == null )
        {
            nodeTop = transform;
        }

        int childCount = nodeTop.childCount;
        List<FsmState<T>> list = new List<FsmState<T>>();
        for ( int i = 0; i < childCount; ++i)
        {
            // Only direct children are checked, and only the first FsmState component found on
            // each child.
            FsmState<T> f = nodeTop.GetChild(i).GetComponent<FsmState<T>>();
            if (f)
            {
                list.Add(f);
            }
        }

        fsmStateList = list.ToArray();
        foreach (FsmState<T> s in fsmStateList)
        {
            s.manager = this;
            s.owner = owner;
            s.Init();
        }
    }

    public FsmState<T> FindState(string stateName)
    {
        return FindState(FsmMsgBase.StringToHash(stateName));
    }

    /// <summary>
    /// Linear search by hash that returns null for an unknown hash; if two states share a name, the
    /// first in child order wins.
    /// </summary>
    public FsmState<T> FindState(int stateNameHash)
    {
        foreach (FsmState<T> s in fsmStateList)
        {
            if (s.nameHash == stateNameHash)
            {
                return s;
            }
        }

        return null;
    }

    public string stateNameHashToStateName(int stateNameHash)
    {
        FsmState<T> state = FindState(stateNameHash);
        if( state != null )
        {
            return state.name;
        }

        return null;
    }

    /// <summary>
    /// Listeners receive the new hash only after the old state has exited and the new one has
    /// entered.
    /// </summary>
    public void ChangeState(string stateName)
    {
        currentState = FindState(stateName);
        // An unknown name sets the state to null, which has hash 0.
        currentStateNameHash = currentState ? currentState.nameHash : 0;
        if( actionStateChanged != null )
        {
            actionStateChanged(currentStateNameHash);
        }
    }

    public void InitFsm(T owner)
    {
        this.owner = owner;

        SearchStateListing();
    }

    public void StartFsm()
    {
        // Returns early when there is no owner or a state is already current.
        if( owner == null || currentState != null )
        {
            return;
        }

        if( currentStateName != null )
        {
            ChangeState(currentStateName);
        }
        if( commonStateName != null )
        {
            _commonState = FindState(commonStateName);
            if (_commonState)
            {
                // The common state is entered directly rather than through currentState, so
                // ChangeState never exits it.
                _commonState.gameObject.SetActive(true);
                _commonState.Enter();
            }
        }
    }

    public void SendNetworkMessage(int stateNameHash, FsmMsgBase msg)
    {
        FsmState<T> state = FindState(stateNameHash);
        if (state)
        {
            // Inactive states are turned on briefly because SendMessage does not reach inactive
            // objects; afterwards the state is turned off again unless it was running.
            bool isActive = state.gameObject.activeSelf;
            state.gameObject.SetActive(true);
            state.SendMessage("OnNetworkMsg", msg, SendMessageOptions.DontRequireReceiver);
            state.gameObject.SetActive(isActive);
        }
    }

    public void PostNetworkMessage(FsmState<T> sender, FsmMsgBase msg)
    {
        if (actionNetworkMsg != null)
        {
            // Only the sender's name hash travels with the message, and the receiving manager
            // finds the matching state by that hash.
            actionNetworkMsg(sender.nameHash, msg);
        }
    }

    /// <summary>
    /// An unknown hash counts as unavailable, so the selector skips conditions that point to
    /// missing states.
    /// </summary>
    public bool IsAvailableState(int stateNameHash)
    {
        FsmState<T> state = FindState(stateNameHash);
        if (state)
        {
            return state.IsAvailable();
        }

        return false;
    }
}
