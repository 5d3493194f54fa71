using UnityEngine;

/// <summary>
/// Network message carrying an integer command; hashes use Animator.StringToHash so they match the
/// state name hashes.
/// </summary>
public class FsmMsgBase
{
    public int command;

    public static int StringToHash(string value)
    {
        return Animator.StringToHash(value);
    }

    public static FsmMsgBase Create(int command_)
    {
        FsmMsgBase msg = new FsmMsgBase();
        msg.command = command_;
        return msg;
    }
}

public class FsmMsgHitPerticle : FsmMsgBase
{
    public Vector3 point;
    public int targetViewId;

    /// <summary>
    /// Sends the target as the PhotonView id of its parent; readers get the view's first child, so
    /// a target must be the first child of a PhotonView object.
    /// </summary>
    public GameObject target
    {
        get
        {
            // A view id of 0 or less means no target.
            if( targetViewId > 0 )
            {
                return PhotonView.Find(targetViewId).transform.GetChild(0).gameObject;
            }

            return null;
        }
        set
        {
            targetViewId = value.transform.parent.GetComponent<PhotonView>().viewID;
        }
    }
}
