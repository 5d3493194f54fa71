using UnityEngine;

public static class Vector3_Helper
{
	// Force that holds a body of this mass at dir * value against its drag.
	public static Vector3 Force(Vector3 dir, float value, float mass, float drag)
	{
		return dir * (value * mass * drag);
	}

	public static Vector3 Force(Vector3 dir, float value, Rigidbody body)
	{
		return Force(dir, value, body.mass, body.drag);
	}

	// Point on the horizontal circle, angle in degrees.
	public static Vector3 Circle(float angle, float radius)
	{
		float rad = angle * Mathf.Deg2Rad;
		return new Vector3(Mathf.Cos(rad) * radius, 0f, Mathf.Sin(rad) * radius);
	}
}
