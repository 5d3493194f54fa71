/*
 * Counts enabled inhibiter components in one shared static counter; input is inhibited while any
 * are enabled.
 */
using UnityEngine;

public class InputInhibiter : MonoBehaviour 
{
	private static int _inhibitCount;
	
	public static bool isInhibit
	{
		get
		{
			return _inhibitCount > 0;
		}
	}
	
	
	void OnEnable()
	{
		_inhibitCount ++;
	}
	
	void OnDisable()
	{
		_inhibitCount --;
	}
	
	
}
