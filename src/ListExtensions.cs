using System.Collections.Generic;

public static class ListExtensions
{
	// Pads with default values or truncates to size.
	public static void Resize<T>(this List<T> list, int size)
	{
		if (size < list.Count)
			list.RemoveRange(size, list.Count - size);
		else
			while (list.Count < size)
				list.Add(default(T));
	}
}
