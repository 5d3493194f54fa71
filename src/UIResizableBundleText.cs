/*
 * Fills a Text with a localized text bundle, then grows the text and its surrounding frame to fit.
 * Start caches both sizes before anything loads. The coroutine loads the bundle, notifies
 * listeners and assigns the text. It waits one frame, then ResizeView adds the extra height to
 * both rects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIResizableBundleText : MonoBehaviour
{
    public System.Action actionTextLoaded;
    public Text textUI;
    public RectTransform frameContectsRect;
    public string bundleTextName;

    /// <summary>
    /// Sizes captured in Start before any text is set. ResizeView always measures from these, not
    /// from the current size.
    /// </summary>
    private Vector2 defaultSize;
    private Vector2 defaultContectsSize;

    // Use this for initialization
    void Start()
    {
        defaultSize = textUI.rectTransform.sizeDelta;
        defaultContectsSize = frameContectsRect.sizeDelta;
        StartCoroutine(LoadBunele());
    }

    IEnumerator LoadBunele()
    {
        string textContents = null;
        yield return StartCoroutine(LocalizationService.instance.LoadLangageTextBundle(bundleTextName, t => textContents = t));
        if (string.IsNullOrEmpty(textContents))
        {
            // An empty or missing bundle opens the error dialog with a route back to the title
            // scene.
            yield return DB_Manager.instance.ErrorMessageBox(DB_Manager.ErrorDialogMsg(DBServerResponse.NetworkUnavailableToTitle), DBServerNextSceneType.Title);
        }
        if (actionTextLoaded != null)
        {
            actionTextLoaded.Invoke();
        }
        // If a HyphenationJpn component is present, it receives the text instead of the Text
        // itself.
        HyphenationJpn hyphenation = textUI.GetComponent<HyphenationJpn>();
        if (hyphenation)
        {
            hyphenation.text = textContents;
        }
        else
        {
            textUI.text = textContents;
        }
        // Waits one frame so the layout can settle before preferredHeight is read.
        yield return null;
        ResizeView();
    }

    private void ResizeView()
    {
        // Example: with a default height of 100 and a preferred height of 340, the addition is
        // 240. The text rect becomes 340 high. With a text scale of 0.5, the frame grows by 120.
        float addition = textUI.preferredHeight - defaultSize.y;
        Vector2 newContectsSize = new Vector2(defaultContectsSize.x, defaultContectsSize.y + (addition * textUI.rectTransform.localScale.y));
        Vector2 newSize = new Vector2(defaultSize.x, defaultSize.y + addition);
        frameContectsRect.sizeDelta = newContectsSize;
        textUI.rectTransform.sizeDelta = newSize;
    }

}
