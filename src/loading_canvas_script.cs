/*
 * Copies the loading singleton's progress into the bar's fill amount every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class loading_canvas_script : MonoBehaviour
{
    public Image loading_bar;

    void Start()
    {

    }

    void Update()
    {
        loading_bar.fillAmount = loading_scn_script.instance.loadFloat;
    }
}
