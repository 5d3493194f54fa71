/*
 * Shows a message with a row of localized buttons and tells a caller-supplied callback which
 * button was pressed, by index. Awake records each button's starting label key and wires clicks to
 * OnButton. Display sets the text and labels and re-enables the buttons. OnButton disables them,
 * optionally hides the panel, then calls the callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PurchaseConfirmationPanel : MonoBehaviour
{
    [Serializable]
    public class ButtonInfo
    {
        public Button buttonUI;
        public UILocalization textUI;
    }

    public Text infoText;
    public List<ButtonInfo> buttons;
    public bool autoClose = true;
    
    private string[] defaultButtonKeys;
    private Action<int> buttonAction;

	protected void Awake()
    {
        // Captured once so that a later call passing fewer keys restores a button's original label
        // instead of keeping the last call's label.
        defaultButtonKeys = new string[buttons.Count];
	    for (var i = 0; i < buttons.Count; i++)
	    {
	        defaultButtonKeys[i] = buttons[i].textUI.Key;
	        if (buttons[i].buttonUI)
	        {
	            // A copy of i, so each listener reports its own index and not the final loop
	            // value.
	            var idx = i;
	            buttons[i].buttonUI.onClick.AddListener(() => OnButton(idx));
	        }
	    }
	}

	public void DisplayWithKey(string key, Action<int> action, params string[] buttonKeys)
    {
        Display(LocalizationHelper.GetTextByKey(LocCSV.UI, key), action, buttonKeys);
    }

    public void Display(string text, Action<int> action, params string[] buttonKeys)
    {
        gameObject.SetActive(true);

        buttonAction = action;
        infoText.text = text;
        for (var i = 0; i < buttons.Count; i++)
        {
            if (buttons[i].textUI)
            {
                // With three buttons and keys ("Yes"), button 0 shows "Yes" and buttons 1 and 2 go
                // back to their defaults.
                if (i < buttonKeys.Length)
                {
                    buttons[i].textUI.Key = buttonKeys[i];
                }
                else
                {
                    buttons[i].textUI.Key = defaultButtonKeys[i];
                }
            }
        }

        EnableButtons(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void EnableButtons(bool enable)
    {
        buttons.ForEach(info =>
        {
            if (info.buttonUI)
            {
                info.buttonUI.interactable = enable;
            }
        });
        
    }

    public void OnButton(int result)
    {
        // Disabling first blocks repeated clicks until the next Display. The callback runs after
        // hiding, so it can call Display again.
        EnableButtons(false);

        if (autoClose)
        {
            gameObject.SetActive(false);
        }
        
        if (buttonAction != null)
        {
            buttonAction(result);
        }
    }
}
