/*
 * Shows a one-button message dialog: it activates the panel, sets both texts and gives the button
 * one listener that calls onButton.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Networking
{
    /// <summary>
    /// ボタン１つのダイアログ.
    /// </summary>
    public class LobbyInfoPanel : MonoBehaviour
    {
        public Text messageText;
        public Text buttonText;
        public Button button;

        public void Display(string message, string buttonLabel, Action onButton)
        {
            gameObject.SetActive(true);

            messageText.text = message;
            buttonText.text = buttonLabel;

            // Clearing first means a reused panel runs only the latest onButton, not those of
            // earlier Display calls.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                if (onButton != null) onButton();
            });
        }
    }
}
