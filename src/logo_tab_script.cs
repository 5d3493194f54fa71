/*
 * Data for one emblem tab, filled in by header_player_script and read back on click and save.
 */
using UnityEngine;
using UnityEngine.UI;

public class logo_tab_script : MonoBehaviour {

    public int indexOfList;
    public string sigmaName;
    public string title;
    public RawImage logoSlot;
    public Button button;
    public GameObject _set;
}
