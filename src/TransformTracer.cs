using UnityEngine;

// Keeps this object (a trail or tracer effect) on the target's position and rotation.
public class TransformTracer : MonoBehaviour
{
	public Transform target;

	void LateUpdate()
	{
		if (target)
		{
			transform.position = target.position;
			transform.rotation = target.rotation;
		}
	}
}
