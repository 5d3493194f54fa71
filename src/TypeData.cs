public static class TypeData
{
	// int to enum value.
	public static T ToType<T>(int value)
	{
		return (T)System.Enum.ToObject(typeof(T), value);
	}
}
