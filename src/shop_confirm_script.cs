/*
 * Holds the confirmation dialog's item fields and bundle identifiers, and switches all of its
 * listed buttons together.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class shop_confirm_script : MonoBehaviour {
    public Text itemName;
    public Text itemCost;
    public Image itemIcon;
    
    public string iBundlerName;
    public Collection_Reference.BundleType bundleType;
    public int shopIds;

    public List<Button> buttons;

	// Use this for initialization
	void Start () {
	
	}

	// Update is called once per frame
	void Update () {
	
	}

    public void EnableButtons(bool enable){
        // This sets interactable on every button in the list; an empty list changes nothing.
        buttons.ForEach(b => b.interactable = enable);
    }
}
