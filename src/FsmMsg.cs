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
            // A view id of 0 or less, or one whose view is gone, means no target.
            PhotonView view = targetViewId > 0 ? PhotonView.Find(targetViewId) : null;
            if( view )
            {
                return view.transform.GetChild(0).gameObject;
            }

            return null;
        }
        set
        {
            // A target whose parent holds no PhotonView is sent as view id 0, no target.
            PhotonView view = value.transform.parent ? value.transform.parent.GetComponent<PhotonView>() : null;
            targetViewId = view ? view.viewID : 0;
        }
    }
}
