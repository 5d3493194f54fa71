/*
 * Each frame, tracks the static player and objective objects, copying them into instance fields
 * shown in the Inspector and publishing the player's position, the vector to the objective and a
 * signed angle to it in static fields. Awake registers the single instance; OnDestroy clears it
 * only if it still points here.
 */
using UnityEngine;

public class world_event_script : MonoBehaviour
{
	public static world_event_script instance = null;
	public static GameObject _eventPlayer;
	public GameObject _eventP;
	public static GameObject _eventObjective;
	public GameObject _eventObj;
	public static Vector3 _eventPlayerPosition;
	public Vector3 _pPos;
	public static Vector3 _eventObjectiveDirection;
	public Vector3 _objDir;
	public static float _eventObjectiveAngle;
	public float _objAngle;
	public static float _radarObjIconRange;
	public float _radarIconRange;

	public quest_manager_script currentQuest;

    void Awake( )
	{
		instance = this;
	}

	// Use this for initialization
	void Start()
	{

	}

	void OnDestroy()
	{
		if(instance == this)
		{
			instance = null;
		}
	}

	void LateUpdate()
	{
		if(_eventP != _eventPlayer)
		{
			_eventP = _eventPlayer;
		}
		if(_eventObj != _eventObjective)
		{
			_eventObj = _eventObjective;
		}
		if(_eventPlayer != null)
		{
			_eventPlayerPosition = _eventPlayer.transform.position;
			_pPos = _eventPlayerPosition;
			if(_eventObjective != null)
			{
				_eventObjectiveDirection = _eventObjective.transform.position - _eventPlayer.transform.position;
				_objDir = _eventObjectiveDirection;
				_eventObjectiveAngle = Vector3.Angle(_eventObjectiveDirection, _eventPlayer.transform.forward);

				// Vector3.Angle is unsigned (0 to 180); a positive cross y means the objective
				// lies to the player's right, so an objective at 90° right becomes -90.
				if (Vector3.Cross(_eventPlayer.transform.forward, _eventObjectiveDirection).y > 0)
					_eventObjectiveAngle *= -1;

				_objAngle = _eventObjectiveAngle;
			}
			// The radar range is published only while a player exists.
			_radarObjIconRange = _radarIconRange;
		}
	}

	public void DebugNextMission()
	{

	}

}
