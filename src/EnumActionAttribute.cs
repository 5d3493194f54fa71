using System;
using UnityEngine;

// Inspector: lets a UnityEvent pick the int argument of this method as a value of enumType.
[AttributeUsage(AttributeTargets.Method)]
public class EnumActionAttribute : PropertyAttribute
{
	public EnumActionAttribute(Type enumType)
	{
	}
}
