/*
 * Finds a Transform by name anywhere below a root, or a component on it; AttachJoint wraps one
 * joint Transform for serialized fields.
 */
using UnityEngine;

public static class Transform_Helper
{
	[System.Serializable]
	public class AttachJoint
	{
		public Transform joint;
	}

	// Depth-first search of all descendants by name; null when none matches.
	public static Transform FindChild(Transform root, string name)
	{
		// Enumerating a Transform yields only direct children; the recursion reaches deeper levels
		// before later siblings.
		foreach (Transform child in root)
		{
			if (child.name == name)
				return child;
			Transform found = FindChild(child, name);
			if (found != null)
				return found;
		}
		return null;
	}

	public static T FindChild<T>(Transform root, string name) where T : Component
	{
		Transform child = FindChild(root, name);
		return child != null ? child.GetComponent<T>() : null;
	}
}
