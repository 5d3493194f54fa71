using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the UI table's text for its key on the Text beside it, again whenever the key is set.
/// </summary>
[RequireComponent(typeof(Text))]
public class UILocalization : MonoBehaviour
{
	[SerializeField] string key;

	public string Key
	{
		get { return key; }
		set
		{
			key = value;
			Refresh();
		}
	}

	void OnEnable()
	{
		Refresh();
	}

	void Refresh()
	{
		var text = GetComponent<Text>();
		if (text != null && !string.IsNullOrEmpty(key))
			text.text = LocalizationHelper.GetTextByKey(LocCSV.UI, key);
	}
}
