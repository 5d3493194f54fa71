/*
 * Shows a message with an info line. Closing it hides the box, calls the stored callback with 0
 * and, when nextScene is set, loads that scene.
 */
using UnityEngine;
using UnityEngine.UI;

// use when need a message box with "OK" button at the end of a message
public class text_msg_box_script : MonoBehaviour {

    public System.Action<int> actionButtonDown;

    public Text messageBox;
    public Text messageInfoBox;
    public SceneList nextScene;

    public void DisplayMessage(string msg, string msgInfo, System.Action<int> callback = null)
    {
        // Replaces any earlier callback. Passing null leaves close with no callback.
        actionButtonDown = callback;
        messageBox.text = msg;
        messageInfoBox.text = msgInfo;
        gameObject.SetActive(true);
    }

    public void _OnClose()
    {
        // The box is hidden before the callback runs, so a callback that calls DisplayMessage can
        // show it again.
        gameObject.SetActive(false);
        if (actionButtonDown != null)
        {
            actionButtonDown.Invoke(0);
        }
        if(nextScene != SceneList.Null)
        {
            loading_scn_script.instance._Load(nextScene, null);
        }
    }

}
