/*
 * Keeps its first child hidden until the attached UIResizableBundleText reports that its text has
 * loaded, then shows it. Closing destroys the whole object rather than hiding it.
 */
using UnityEngine;

public class agreement_shop_script:MonoBehaviour
{
    private void Start()
    {
        GetComponent<UIResizableBundleText>().actionTextLoaded = OnTextLoaded;
        transform.GetChild(0).gameObject.SetActive(false);
    }

    private void OnTextLoaded()
    {
        transform.GetChild(0).gameObject.SetActive(true);
    }

    public void OnShopAgreement_Close()
    {
        Destroy(gameObject);
    }
}
