/*
 * Shows a detail box for an item, with stat texts and four special action slots. Each time it is
 * enabled, every slot icon is set to activeColor or deactiveColor depending on whether that slot's
 * type is No_Action. The types are public fields that other code fills in before showing the box.
 * _ShowInfoBox and _CloseInfoBox change activation only when needed, so only the first show after
 * a close recolours the icons.
 */
using UnityEngine;
using UnityEngine.UI;

public class info_box_script : MonoBehaviour {

    public Image iconImg;
    public Text nameText;

    public Text enParam;
    public Text shParam;
    public Text amParam;
    public Text weapParam;
    public Text thParam;

    public Color activeColor;
    public Color deactiveColor;

    public Image offense1Icon;
    public SpecialActionList offense1Type;
    public Text offense1Info;

    public Image offense2Icon;
    public SpecialActionList offense2Type;
    public Text offense2Info;

    public Image defense1Icon;
    public SpecialActionList defense1Type;
    public Text defense1Info;

    public Image defense2Icon;
    public SpecialActionList defense2Type;
    public Text defense2Info;

    // Use this for initialization
    void OnEnable() {
        // The two branches cover every value between them, so each icon gets exactly one of the
        // two colours.
        if (offense1Type != SpecialActionList.No_Action) {
            offense1Icon.color = activeColor;
        } else if (offense1Type == SpecialActionList.No_Action) {
            offense1Icon.color = deactiveColor;
        }

        if (offense2Type != SpecialActionList.No_Action) {
            offense2Icon.color = activeColor;
        } else if (offense2Type == SpecialActionList.No_Action) {
            offense2Icon.color = deactiveColor;
        }

        if (defense1Type != SpecialActionList.No_Action) {
            defense1Icon.color = activeColor;
        } else if (defense1Type == SpecialActionList.No_Action) {
            defense1Icon.color = deactiveColor;
        }

        if (defense2Type != SpecialActionList.No_Action) {
            defense2Icon.color = activeColor;
        } else if (defense2Type == SpecialActionList.No_Action) {
            defense2Icon.color = deactiveColor;
        }
    }

    // Update is called once per frame
    void Update() {

    }

    /// <summary>
    /// Calling this while the box is already active does not run OnEnable again, so type changes
    /// made while it is open do not recolour the icons.
    /// </summary>
    public void _ShowInfoBox() {
        if(!gameObject.activeSelf)
            gameObject.SetActive(true);
    }

    public void _CloseInfoBox() {
        if(gameObject.activeSelf)
            gameObject.SetActive(false);
    }
}
