using UnityEngine;

// Inspector: shows the field without letting it be edited.
public class ReadOnlyAttribute : PropertyAttribute
{
}
