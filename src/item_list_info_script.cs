/*
 * One entry in an item list. The creator sets icon, name, type, index and the equipped and
 * selected flags before Start runs. Start shows the icon and name, hides the equip marks and the
 * info button's parent, and hooks the select and info buttons to custom_menu_script with this
 * entry's type and index. An entry created as selected shows itself at once. Update then keeps the
 * equip marks, the highlight and the info button in line with the flags, changing objects only
 * when they differ.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class item_list_info_script : MonoBehaviour {

    [HideInInspector]
    public Sprite iIcon;
    [HideInInspector]
    public string iName;
    public string itemType;
    [HideInInspector]
    public int itemIndex;
    [HideInInspector]
    public bool itemEquiped;
    [HideInInspector]
    public bool itemSelect;

    public Image iconUI;
    public Text nameUI;
    public GameObject equipIcon;
    public GameObject equipMask;
    public GameObject highlightMask;

    [Space(10f)]
    public Button selectButton;

    [Space(10f)]
    public Button infoButton;

    public List<Text> paramCollection;
    
    // Use this for initialization
    void Start () {
        iconUI.sprite = iIcon;
        nameUI.text = iName;
        equipIcon.SetActive(false);
        equipMask.SetActive(false);
        // The info button's parent is the group shown while the entry is selected; Update shows it
        // again when itemSelect becomes true.
        infoButton.gameObject.transform.parent.gameObject.SetActive(false);

        selectButton.onClick.AddListener(
			delegate { custom_menu_script.instance.UpdateViz(itemType, itemIndex, itemEquiped); }
		);

        infoButton.onClick.AddListener(
            delegate { custom_menu_script.instance._OnInfoBox(itemType, itemIndex); }
        );

        if (itemSelect) {
            custom_menu_script.instance.UpdateViz(itemType, itemIndex, itemEquiped);
        }
    }
    
    // Update is called once per frame
    void Update () {
        if(itemEquiped && !equipIcon.activeSelf) {
            equipIcon.SetActive(true);
            equipMask.SetActive(true);
        }

        // Both branches check the highlight's current state, so objects change only when
        // itemSelect flips.
        if(itemSelect && !highlightMask.activeSelf) {
            infoButton.gameObject.transform.parent.gameObject.SetActive(true);
            highlightMask.SetActive(true);
        } else if(!itemSelect && highlightMask.activeSelf) {
            infoButton.gameObject.transform.parent.gameObject.SetActive(false);
            highlightMask.SetActive(false);
        }
    }
}
