/*
 * Holds one news entry's index, label, image and text fields for a canvas display.
 */
using UnityEngine;
using UnityEngine.UI;

public class news_canvas_info_script : MonoBehaviour {
    public int index;
    public Text iconLabel;
    public int newsIndex;

    public Image newsImage;
    public Text newsHeader;
    public Text newsSummary;
    public Text newsDescription;
}
