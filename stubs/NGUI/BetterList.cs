// Stand-in for the NGUI UI toolkit: state only, renders nothing.
using System.Collections.Generic;

public class BetterList<T>
{
	public T[] buffer;
	public int size = 0;

	public T this[int i]
	{
		get { return buffer[i]; }
		set { buffer[i] = value; }
	}

	public IEnumerator<T> GetEnumerator()
	{
		for (int i = 0; i < size; ++i)
			yield return buffer[i];
	}

	/// <summary>
	/// This stub also drops the buffer; NGUI's own Clear only sets size to zero and keeps it.
	/// </summary>
	public void Clear()
	{
		size = 0;
		buffer = null;
	}

	public void Add(T item)
	{
		if (buffer == null || size == buffer.Length)
		{
			T[] newList = new T[(buffer == null) ? 32 : buffer.Length * 2];
			if (buffer != null && size > 0) System.Array.Copy(buffer, newList, size);
			buffer = newList;
		}
		buffer[size++] = item;
	}

	public bool Contains(T item)
	{
		if (buffer == null) return false;
		for (int i = 0; i < size; ++i)
			if (EqualityComparer<T>.Default.Equals(buffer[i], item)) return true;
		return false;
	}

	public bool Remove(T item)
	{
		if (buffer == null) return false;
		for (int i = 0; i < size; ++i)
		{
			if (EqualityComparer<T>.Default.Equals(buffer[i], item))
			{
				--size;
				buffer[i] = default(T);
				for (int b = i; b < size; ++b) buffer[b] = buffer[b + 1];
				buffer[size] = default(T);
				return true;
			}
		}
		return false;
	}
}
