/*
 * Reads the first touch's phase and screen position, and maps that position into world space
 * through a given camera.
 */
using UnityEngine;


public static class InputUtl 
{
	public static TouchPhase GetTouch()
	{
		if(Input.touchCount > 0)
			return Input.GetTouch(0).phase;
		else
		{
			// Canceled doubles as the no-touch value, so IsTouch is false both when there are no
			// touches and when touch 0 is itself in the Canceled phase.
			return TouchPhase.Canceled;
		}
	}
	
	public static bool IsTouch()
	{
		return GetTouch() != TouchPhase.Canceled;
	}
	
	public static Vector3 GetTouchPosition()
	{
		if(Input.touchCount > 0)
		{		
			Touch myTouch = Input.GetTouch(0);
			
			//old 2d concept
			Vector3 screenTouchPos = Vector3.zero;
			screenTouchPos.x = myTouch.position.x;
			screenTouchPos.y = myTouch.position.y;
			return screenTouchPos;
		}
		return Vector3.zero;
		
	}
	
	public static Vector3 GetTouchWorldPosition(Camera camera)
	{
		return camera.ScreenToWorldPoint(GetTouchPosition());
	}
}
