/*
 * Shows an agreement panel once its text has loaded and enables the OK button only while the
 * checkbox is ticked, by toggling a mask over it. On confirmation it records the agreement in
 * deviceObj, saves, and hides itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class agreement_script:MonoBehaviour
{
    public Toggle checkBox;
    public Button okButton;
    public GameObject okMask;
    private void Start()
    {
        // Child 0 stays hidden until OnTextLoaded runs, so the panel is not shown before its text
        // is ready. Plain assignment replaces any other handler on actionTextLoaded.
        GetComponent<UIResizableBundleText>().actionTextLoaded = OnTextLoaded;
        transform.GetChild(0).gameObject.SetActive(false);
    }
    private void Update()
    {
        // The mask is changed only when its state disagrees with the checkbox, so SetActive is not
        // called every frame.
        if (checkBox.isOn == true && okMask.activeSelf == true)
        {
            okMask.SetActive(false);
        }
        else if (checkBox.isOn == false && okMask.activeSelf == false)
        {
            okMask.SetActive(true);
        }
    }
    private void OnTextLoaded()
    {
        transform.GetChild(0).gameObject.SetActive(true);
    }
    public void AgreementCheck()
    {
        Debug.Log("User Agreement Check!");
        uManager_script.instance.deviceObj.agreement = true;
        // Save writes device, key and plyInfo, so the agreement flag is stored along with them.
        DataFormat.Save();
        gameObject.SetActive(false);
    }
}
