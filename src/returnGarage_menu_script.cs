/*
 * Handlers for a confirm menu: one returns to the garage, the other just hides the menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class returnGarage_menu_script : MonoBehaviour {

	public returnGarage_menu_script()
	{
		
	}

	void Start()
	{
	}

	void Update()
	{

	}


	public void _On_Return2Garage()
	{
		// The coroutine runs on this component, so it stops if this GameObject is deactivated or
		// destroyed.
		StartCoroutine(canvas_script.instance.returnGarage(false, 0));
	}

	public void _On_CancelReturn()
	{
		gameObject.SetActive(false);
	}
}
