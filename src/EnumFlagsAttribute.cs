using UnityEngine;

// Inspector: draws the enum field as a bit mask.
public class EnumFlagsAttribute : PropertyAttribute
{
}
