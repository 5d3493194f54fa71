/*
 * Drives a special-action button in game. With enable false, it shows a greyed localized "No
 * Action" label and hides the icon. StartSkill starts a coroutine that refills the bar from the
 * skill's remaining time every 0.1 seconds and tints the bar cyan. StopSkill ends that coroutine
 * and restores the bar colour captured in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class inGameSpActionBtn : MonoBehaviour
{
    public Text nameText;
    public Image icon;
    public bool enable = false;

    [Header("UI")]
    public UiBarAnimator animator;
    public Button button;
    [System.NonSerialized]
    public Color defaultColor;

    public Coroutine updateTimeCoroutine = null;

    // Use this for initialization
    void Start ()
    {
        button.interactable = false;

        // Captured before any StartSkill recolouring, because StopSkill restores this value.
        defaultColor = animator.barImage.color;

        if (!enable)
            NoAction();

    }

    void NoAction()
    {
        nameText.text = LocalizationHelper.GetTextByKey(LocCSV.Skill, SpecialActionList.No_Action.ToString());
        nameText.color = new Color(200f / 255f, 200f / 255f, 200f / 255f, 50f / 255f);
        icon.gameObject.SetActive(false);
        GetComponent<Image>().color = new Color(200f / 255f, 200f / 255f, 200f / 255f);
    }

    public void StartSkill(SkillController skill)
    {
        // The handle is kept so StopSkill can stop this otherwise endless loop.
        updateTimeCoroutine = StartCoroutine(UpdateSkill(skill));
     
        button.interactable = false;
        animator.barImage.color = new Color(0, 255f / 255f, 255f / 255f);
    }

    public void StopSkill()
    {
        if (updateTimeCoroutine != null)
        {
            StopCoroutine(updateTimeCoroutine);
            updateTimeCoroutine = null;
        }

        animator.barImage.color = defaultColor;

    }
    IEnumerator UpdateSkill(SkillController skill)
    {
        while (true)
        {
            // For example, timeLeft 3 with timeMax 10 sets the bar to 0.3.
            float rate = skill.timeLeft / skill.timeMax;

            animator.SetValue(rate, true);

            yield return new WaitForSeconds(0.1f);
        }
    }
}
