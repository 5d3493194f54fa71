/*
 * A shop row. Start fills the icon, name, rank and cost, applies the sold and locked state, and
 * wires selection. IsSale decides whether the row can be bought. Update keeps the highlight in
 * step with _isSelected. OnSelecte passes the row's index and sale state to console_menu_script.
 */
using UnityEngine;
using UnityEngine.UI;

public class shopItem_list_info_script : MonoBehaviour {

    [HideInInspector]
    public Sprite iIcon;
    public string iName;

    public string iBundlerName;
    public int bundlerIndex;
    public Collection_Reference.BundleType bundleType;
    
    public int itemIndex;

    public int rankCost;
    public int itemCost;

    public Image iconUI;
    public Text nameUI;
    public Text rankUI;
    public Text costUI;

    public bool _isSelected;
    public bool _isLocked;
    public bool _isAvailable;

    public Button selectButton;
    public GameObject highlightMask;

    //-------- Stat UI Info

    public GameObject lockMask;

    public float _enParam;
    public float _shParam;
    public float _amParam;
    public float _wepParam;
    public float _thParam;

    public Sprite offense1Icon;
    public SpecialActionList offense1Type;
    
    public Sprite offense2Icon;
    public SpecialActionList offense2Type;

    public Sprite defense1Icon;
    public SpecialActionList defense1Type;

    public Sprite defense2Icon;
    public SpecialActionList defense2Type;

    public int shopID;

    /// <summary>
    /// An item can be bought only if it is not sold and the player's rank reaches rankCost. For
    /// example, rankCost 5 with rankLevel 3 returns false.
    /// </summary>
    public bool IsSale(){
        // An itemCost of -1 marks an item as sold.
        if(itemCost == -1){
            return false;
        }

        if(rankCost > SingletonBehaviour<uManager_script>.instance.playerObj.rankLevel){
            return false;
        }

        return true;
    }

	// Use this for initialization
	void Start () {
        iconUI.sprite = iIcon;
        nameUI.text = iName;
        rankUI.text = rankCost.ToString();
        // UpdateDisplay replaces this text with SOLD when itemCost is -1.
        costUI.text = itemCost.ToString()+" C";

        UpdateDisplay();

        // Clicking a row that is already selected does nothing; any other row reloads through
        // console_menu_script with itself.
        selectButton.onClick.AddListener(delegate{
            if(!_isSelected){
                console_menu_script.instance._ReloadBundler(this);
            }
        });
	}

    public void UpdateDisplay(){
        if(itemCost == -1){
            costUI.text = "SOLD";
            costUI.color = new Color(1f, 0.2117647f, 0.2117647f);
        }

        // The lock mask covers every row that cannot be bought, whether it is sold or rank-locked.
        lockMask.SetActive(!IsSale());
    }

	// Update is called once per frame
	void Update () {
        if(_isSelected && !highlightMask.activeSelf){
            highlightMask.SetActive(true);
        }
        else if(!_isSelected && highlightMask.activeSelf){
            highlightMask.SetActive(false);
        }
	}

    /// <summary>
    /// The sale state goes along with the index, so the menu can treat items that cannot be bought
    /// differently.
    /// </summary>
    public void OnSelecte(){
        console_menu_script.instance.TabHighlightSet(itemIndex, IsSale());
    }

    public void Destroy(){
        Destroy(this.gameObject);
    }
}
