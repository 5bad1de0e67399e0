/*
 * List<T> extended with container-style aliases that forward to List's own members, a shallow
 * Clone, an AddUnique that skips items already present, and an indexer that writes through a span.
 */
using System.Collections.Generic;

public class ListHelper<T> : List<T> {
    // as Unity's Mono runtime: setting an element does not end an enumeration of the list
    public new T this[int index] {
        get { return base[index]; }
        set { System.Runtime.InteropServices.CollectionsMarshal.AsSpan(this)[index] = value; }
    }

    public ListHelper<T> Clone() {
        // Shallow: the new list holds the same elements, not copies of referenced objects.
        var listHelper = new ListHelper<T>();
        listHelper.AddRange(this);
        return listHelper;
    }

    public bool empty() {
        return base.Count == 0;
    }

    public new void clear() {
        base.Clear();
    }

    public int size() {
        return base.Count;
    }

    public int count() {
        return base.Count;
    }

    public new T at(int index) {
        return base[index];
    }

    public T objectAtIndex(int index) {
        return base[index];
    }

    public new void push_front(T obj) {
        base.Insert(0, obj);
    }

    public new void pop_front() {
        base.RemoveAt(0);
    }

    public new void pop_back() {
        // On an empty list the index is -1, so RemoveAt throws ArgumentOutOfRangeException.
        base.RemoveAt(base.Count - 1);
    }

    public T front() {
        return base[0];
    }

    public new void remove(T o) {
        base.Remove(o);
    }

    public void AddUnique(T o) {
        // Contains is a linear scan, so each AddUnique costs time proportional to the list's
        // length.
        if (!Contains(o)) {
            Add(o);
        }
    }
}
