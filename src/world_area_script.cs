/*
 * Holds an area's weather mask and, in Awake, looks up its child named "water_plane".
 */
using System;
using UnityEngine;

public class world_area_script : MonoBehaviour {
	public Texture weatherMask;
	[NonSerialized]public Transform waterPlanes;
	// Use this for initialization
	void Awake () {
		waterPlanes = transform.Find ("water_plane");
	}
}
