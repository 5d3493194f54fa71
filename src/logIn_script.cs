/*
 * Login screen that activates its initial screen on start and holds coroutines for a logo
 * animation and for fading a black pane. LogoSequence plays the logo, waits six seconds, then runs
 * FadeIn to completion before it finishes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class logIn_script:MonoBehaviour
{
    public GameObject initialLogScreen;
    public Image blackPane;
    public Animator logoAnimControl;

    public InputField uName;
    public InputField uEmail;
    public InputField uPassword;

    IEnumerator LogoSequence()
    {
        logoAnimControl.gameObject.SetActive(true);

        logoAnimControl.SetTrigger("playLogo");
        yield return new WaitForSeconds(6);
        yield return StartCoroutine(FadeIn());
    }
    IEnumerator FadeOut()
    {
        Color alphaV = blackPane.color;

        yield return new WaitForSeconds(1);

        // Each pass yields a non-null value, which Unity treats as waiting one frame, so fading
        // from alpha 1 to 0 takes about 100 frames after the one-second delay.
        while (alphaV.a > 0)
        {
            alphaV.a -= 0.01f;
            blackPane.color = alphaV;
            yield return alphaV;
        }
    }

    IEnumerator FadeIn()
    {
        Color alphaV = blackPane.color;

        yield return new WaitForSeconds(1);

        // Same one-frame steps as FadeOut; the loop stops once alpha reaches 1 or more.
        while (alphaV.a < 1)
        {
            alphaV.a += 0.01f;
            blackPane.color = alphaV;
            yield return alphaV;
        }
    }

    void Start()
    {
        initialLogScreen.SetActive(true);
    }
}
