using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

/// <summary>
/// One shop item row: product ID, labels and buy button.
/// </summary>
public class ItemTabUI_script : MonoBehaviour {

	public string productID;
	public Text title;
	public Text price;
	public Button purchaseButton;
	public Image shopPanel;

	/// <summary>
	/// Not serialized; assigned at runtime from the purchasing catalogue.
	/// </summary>
	[System.NonSerialized]
	public Product product;

	// Use this for initialization
	void Start () {	
	}
	
	// Update is called once per frame
	void Update () {
	}
}
