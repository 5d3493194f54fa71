/*
 * Pauses and resumes a group of PauseControllers in the scene. On pause it finds the active
 * controllers, filters them with an optional predicate and remembers the result. Resume reuses
 * that same list and then drops it, so only the controllers that were paused are resumed.
 */
using UnityEngine;

public class PauseManager : MonoBehaviour
{
	public bool isPause;
	public PauseController[] controllerList;

	public void Pause(bool pause, System.Predicate<PauseController> predicate)
	{
		if (isPause != pause)
		{
			isPause = pause;

			if (pause)
			{
				// The list is rebuilt only when pausing. A controller created during the pause is
				// therefore not affected by the resume.
				controllerList = GameObject.FindObjectsOfType<PauseController>();
				if(predicate != null)
				{
					controllerList = System.Array.FindAll(controllerList, predicate);
				}
			}

			if (controllerList != null)
			{
				System.Array.ForEach(controllerList, c =>
				{
					// Skips controllers destroyed since the pause.
					if (c)
					{
						c.Pause(pause);
					}
				});

				if (!pause)
				{
					controllerList = null;
				}
			}
		}
	}

	public void Pause(bool pause)
	{
		Pause(pause, null);
	}	
}
