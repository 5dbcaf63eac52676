// Stand-in for the NGUI UI library (the project's modified copy): BetterList, the growable
// buffer that widgets fill with vertices, UVs and colours in OnFill.
using System;

public class BetterList<T>
{
	T[] buffer;
	int size = 0;

	public void Add(T item)
	{
		if (buffer == null || size == buffer.Length) Array.Resize(ref buffer, buffer == null ? 32 : buffer.Length << 1);
		buffer[size++] = item;
	}

	/// <summary>Project addition: adds the same item count times.</summary>
	public void Add(T item, int count)
	{
		for (int i = 0; i < count; ++i) Add(item);
	}
}
