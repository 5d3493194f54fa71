using UnityEngine;

public static class Quaternion_Helper
{
	// Keeps rotation within maxAngle degrees of reference.
	public static Quaternion Limit(Quaternion rotation, Quaternion reference, float maxAngle)
	{
		return Quaternion.RotateTowards(reference, rotation, maxAngle);
	}
}
