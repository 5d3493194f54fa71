/*
 * Drives the title menu: it shows and hides the title, option, hangar and account dialogs, and
 * starts server requests from button handlers. Start fills the version and user-id labels, sets
 * which panels begin visible and masks the password fields. The register, load-account and
 * change-password dialogs share one checkInput flag that Update polls to enable each OK button.
 * Each confirm handler runs a DB_Manager coroutine whose callback updates the uManager_script
 * singleton and shows a localized message box. Scene changes go through
 * loading_scn_script.instance.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;


public class titleMenu_script : MonoBehaviour
{

    // ********************************
    // Variables Declarations
    // ********************************

    public Text versionLabel;
    public Text userIdLabel;
    //GUI Object
    public GameObject Title_Group;
    /// <summary>
    /// Receives the "open_Garage" trigger in OnHangarOpen; the hangar is shown after a fixed delay
    /// there, not on an animation event.
    /// </summary>
    public Animator titleGroupAnim_Control;
    public GameObject HangarCanvas;
    public GameObject titleScreen;
    public GameObject optionScreen;
    [Header("Register Account")]
    public GameObject registerScreen;
    public InputField emailField;
    public InputField passField;
    public Button registerOkButton;
    public Button registerCancelButton;
    [Header("Transfer Data")]
    public GameObject loadAccScreen;
    public InputField deviceAccField;
    public InputField emailAccField;
    public InputField passAccField;
    public Button loadAccOkButton;
    public Button loadAccCancelButton;
    [Header("Device Key")]
    public GameObject deviceScreen;
    public Text deviceKeyField;
    [Header("Register Account")]
    public GameObject changePassScreen;
    public InputField oldPassField;
    public InputField newPassField;
    public Button changePassOkButton;
    public Button changePassCancelButton;

    /// <summary>
    /// One flag shared by the register, load-account and change-password dialogs. Each menu opener
    /// sets it, each cancel clears it, and each server callback clears it and sets it again only on
    /// failure.
    /// </summary>
    private bool checkInput = false;


    [Header("Message Box")]
    public GameObject messageScreen;


    // ********************************
    // Unity Default
    // ********************************

    void Start()
    {
        // The label reads "ver. " followed by the application version string.
        versionLabel.text = "ver. " + Application.version.ToString();
        // Shows the encrypted user id, whereas OnDeviceMenu shows the raw userID.
        userIdLabel.text = "user Id: " + uManager_script.instance.deviceObj.encryptUserID;

        // Only the title screen starts visible. The load-account, device, change-password and
        // message panels are not set here, so their scene state decides.
        titleScreen.SetActive(true);
        optionScreen.SetActive(false);
        HangarCanvas.SetActive(false);
        registerScreen.SetActive(false);

        // Masks every password field, including the old and new password fields of the change
        // dialog.
        passField.contentType = InputField.ContentType.Password;
        passAccField.contentType = InputField.ContentType.Password;
        oldPassField.contentType = InputField.ContentType.Password;
        newPassField.contentType = InputField.ContentType.Password;
    }

    void Update()
    {
        // The three checks are independent, so any active dialog with checkInput set is polled
        // every frame.
        if (registerScreen.activeSelf == true && checkInput == true)
        {
            OnRegisterCheckInput();
        }

        if (loadAccScreen.activeSelf == true && checkInput == true)
        {
            OnLoadAccMenuCheckInput();
        }
        if (changePassScreen.activeSelf == true && checkInput == true)
        {
            OnChangePassCheckInput();
        }
    }


    // ********************************
    // Function Declarations
    // ********************************

    //*******************
    //Initial Player Log in
    //*******************

    void InitialLog()
    {
        loading_scn_script.instance._Load(SceneList.LoginScreen);
    }

    //*******************
    //Button Fuctions
    //*******************

    public void OnPlay()
    {
        StartCoroutine(OnHangarOpen());
    }

    IEnumerator OnHangarOpen()
    {
        // WaitForSeconds uses scaled time, so the hangar swap waits 0.6 seconds of game time after
        // this trigger fires.
        titleGroupAnim_Control.SetTrigger("open_Garage");

        yield return new WaitForSeconds(0.6f);

        // The flag is set before the hangar canvas is shown.
        uManager_script.instance.playerObj.isGameInnit = true;
        HangarCanvas.SetActive(true);

        // Title_Group is hidden last, after the hangar is already active.
        Title_Group.SetActive(false);
    }

    public void OnMultiPlay()
    {
        loading_scn_script.instance._Load(SceneList.NetworkLobby);
    }

    public void OnOption()
    {
        optionScreen.SetActive(true);
    }

    public void OnOptionBack()
    {
        // Confirmed notice ids must reach the server before the option screen closes; with none,
        // it closes at once.
        if (optionScreen.GetComponent<option_script>().noticeConfirmID.Count > 0)
        {
            StartCoroutine(onOptionCloseNoticeUpdate());
        }
        else
        {
            titleScreen.SetActive(true);
            optionScreen.SetActive(false);
        }

        // Save runs right after the coroutine starts and does not wait for the server reply.
        DataFormat.Save();
    }

    IEnumerator onOptionCloseNoticeUpdate()
    {
        yield return StartCoroutine(DB_Manager.instance._noticeIdList(optionScreen.GetComponent<option_script>().noticeConfirmID, (response) =>
        {
            // If the reply is not Success, the option screen stays open and no message is shown.
            if (response == DBServerResponse.Success)
            {
                titleScreen.SetActive(true);
                optionScreen.SetActive(false);
            }
        }));
    }

    public void OnQuit()
    {
    }

    public void OnSaveLoad()
    {
        HangarCanvas.SetActive(true);
    }

    public void OnDebug()
    {
        // Builds the link from debugURL with the raw userID appended, then reloads the top screen.
        Application.OpenURL(DB_Manager.instance.debugURL + uManager_script.instance.deviceObj.userID.ToString());
        loading_scn_script.instance._Load(SceneList.Start_TopScreen_000);
    }

    public void OnRegisterAccMenu()
    {
        // A user who already has an email (not null and not empty) is sent to the change-password
        // dialog instead of registering again.
        if (uManager_script.instance.userObj.uEmail != null && uManager_script.instance.userObj.uEmail != string.Empty)
        {
            OnChangePassMenu();
            return;
        }

        registerScreen.SetActive(true);

        // Both fields start empty, so OK stays disabled until the poll in Update sees text in
        // both.
        emailField.text = string.Empty;
        passField.text = string.Empty;
        registerOkButton.interactable = false;
        registerCancelButton.interactable = true;
        checkInput = true;
    }

    void OnRegisterCheckInput()
    {
        // The else-if is the exact complement of the first test. The interactable flag is written
        // only when its state must change, not every frame.
        if (emailField.text != string.Empty && passField.text != string.Empty)
        {
            if (registerOkButton.interactable == false)
                registerOkButton.interactable = true;
        }
        else if (emailField.text == string.Empty || passField.text == string.Empty)
        {
            if (registerOkButton.interactable == true)
                registerOkButton.interactable = false;
        }


    }

    public void OnRegisterAccConfirm()
    {
        // The field values are read when OK is pressed and passed to the request.
        StartCoroutine(DB_Manager.instance._registerAccount(emailField.text, passField.text, (response) =>
        {
            // Both buttons are disabled and polling stops before the result is checked, so a reply
            // always leaves the dialog in a known state.
            checkInput = false;
            registerOkButton.interactable = false;
            registerCancelButton.interactable = false;
            if (response == DBServerResponse.Success)
            {
                // On success the email and password are copied from the fields into userObj. Then
                // the option info is refreshed and the dialog closes.
                uManager_script.instance.userObj.uEmail = emailField.text;
                uManager_script.instance.userObj.uPassword = passField.text;
                optionScreen.GetComponent<option_script>().ResetOptionInfo();
                registerScreen.SetActive(false);
                messageScreen.GetComponent<text_msg_box_script>().DisplayMessage(LocalizationHelper.GetTextByKey(LocCSV.UI, "regist_success"), string.Empty);
                // nextScene Null here, against Start_TopScreen_000 after a data transfer.
                messageScreen.GetComponent<text_msg_box_script>().nextScene = SceneList.Null;
                Debug.Log("Account Registered : ");
            }
            else
            {
                // On failure OK stays off, but polling resumes. The next Update turns OK back on
                // if both fields still hold text.
                registerOkButton.interactable = false;
                registerCancelButton.interactable = true;
                checkInput = true;
                Debug.LogError("Account Registered Fail! : ");

            }
        }));
    }

    public void OnRegisterAccCancel()
    {
        registerScreen.SetActive(false);
        checkInput = false;
    }

    public void OnLoadAccMenu()
    {
        loadAccScreen.SetActive(true);
        loadAccOkButton.interactable = false;
        loadAccCancelButton.interactable = true;
        checkInput = true;
    }

    void OnLoadAccMenuCheckInput()
    {
        if (emailAccField.text != string.Empty && passAccField.text != string.Empty)
        {
            if (loadAccOkButton.interactable == false)
                loadAccOkButton.interactable = true;
        }
        else if (emailAccField.text == string.Empty || passAccField.text == string.Empty)
        {
            if (loadAccOkButton.interactable == true)
                loadAccOkButton.interactable = false;
        }
    }

    public void OnLoadAccConfirm()
    {
        StartCoroutine(DB_Manager.instance._transferGameData(emailAccField.text, passAccField.text, (response) =>
        {
            checkInput = false;
            loadAccOkButton.interactable = false;
            loadAccCancelButton.interactable = false;
            if (response == DBServerResponse.Success)
            {
                Debug.Log("Account Loaded : ");
                optionScreen.GetComponent<option_script>().ResetOptionInfo();
                loadAccScreen.SetActive(false);                
                // The message is the localized "regist_userID" text, the encrypted user id, a
                // newline, then the "regist_succession_success" text.
                messageScreen.GetComponent<text_msg_box_script>().DisplayMessage(LocalizationHelper.GetTextByKey(LocCSV.UI, "regist_userID") + uManager_script.instance.deviceObj.encryptUserID.ToString() + "\n" + LocalizationHelper.GetTextByKey(LocCSV.UI, "regist_succession_success"), string.Empty);
                // After a transfer the message box is given the top screen as its next scene.
                messageScreen.GetComponent<text_msg_box_script>().nextScene = SceneList.Start_TopScreen_000;
            }
            else
            {
                // Unlike the register and change-password failures, this path enables OK directly
                // instead of leaving it to the poll.
                loadAccOkButton.interactable = true;
                loadAccCancelButton.interactable = true;
                checkInput = true;
                Debug.Log("Account Loaded Fail! : ");
            }
        }));
    }

    public void OnLoadAccCancel()
    {
        loadAccScreen.SetActive(false);
        checkInput = false;
    }

    public void OnDeviceMenu()
    {
        deviceScreen.SetActive(true);
        // Displays the raw userID, not the encrypted form used by the labels.
        deviceKeyField.text = uManager_script.instance.deviceObj.userID.ToString();
    }

    public void OnDeviceOk()
    {
        deviceScreen.SetActive(false);
    }

    public void OnChangePassMenu()
    {
        changePassScreen.SetActive(true);

        // Both fields start empty, so OK starts disabled until the poll enables it.
        oldPassField.text = string.Empty;
        newPassField.text = string.Empty;
        changePassOkButton.interactable = false;
        changePassCancelButton.interactable = true;
        checkInput = true;
    }

    void OnChangePassCheckInput()
    {
        // The same complement test as in the register check, applied to the old and new password
        // fields.
        if (oldPassField.text != string.Empty && newPassField.text != string.Empty)
        {
            if (changePassOkButton.interactable == false)
                changePassOkButton.interactable = true;
        }
        else if (oldPassField.text == string.Empty || newPassField.text == string.Empty)
        {
            if (changePassOkButton.interactable == true)
                changePassOkButton.interactable = false;
        }
    }

    public void OnChangePassConfirm()
    {
        StartCoroutine(DB_Manager.instance._changePass(oldPassField.text, newPassField.text, (response) =>
        {
            checkInput = false;
            changePassOkButton.interactable = false;
            changePassCancelButton.interactable = false;
            if (response == DBServerResponse.Success)
            {
                Debug.Log("New Pass Registered : ");
                // Only the stored password is replaced; the email is unchanged.
                uManager_script.instance.userObj.uPassword = newPassField.text;
                optionScreen.GetComponent<option_script>().ResetOptionInfo();
                changePassScreen.SetActive(false);
                messageScreen.GetComponent<text_msg_box_script>().DisplayMessage(LocalizationHelper.GetTextByKey(LocCSV.UI, "regist_pass_success"), string.Empty);
                messageScreen.GetComponent<text_msg_box_script>().nextScene = SceneList.Null;
            }
            else
            {
                // On failure OK stays off and polling resumes, so OK comes back once both fields
                // hold text.
                changePassOkButton.interactable = false;
                changePassCancelButton.interactable = true;
                checkInput = true;
                Debug.Log("New Pass Registered Fail! : ");

            }
        }));
    }

    public void OnChangePassCancel()
    {
        changePassScreen.SetActive(false);
        checkInput = false;
    }

    public void ResetPlayerPrefs()
    {
        // Resets the saved data, then reloads the top screen.
        DataFormat.Reset();
        loading_scn_script.instance._Load(SceneList.Start_TopScreen_000);
    }


}
