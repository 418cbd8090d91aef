/*
 * Keeps a one-to-one mapping between two types in two dictionaries, one per direction, so either
 * side can be looked up by the other. Add writes both tables and Clear empties both, while each
 * lookup reads only one table.
 */
using System.Collections.Generic;
using UnityEngine;

public class TwoWayDict<T1, T2>
{
    public TwoWayDict(IEqualityComparer<T1> compareForward = null, IEqualityComparer<T2> compareBackward = null)
    {
        // A null comparer falls back to the type's default equality.
        if (compareForward != null) _forward = new Dictionary<T1, T2>(compareForward); else _forward = new Dictionary<T1, T2>();
        if (compareBackward != null) _backward = new Dictionary<T2, T1>(compareBackward); else _backward = new Dictionary<T2, T1>();
    }

    public TwoWayDict(List<T1> value1s, List<T2> value2s, IEqualityComparer<T1> compareForward = null, IEqualityComparer<T2> compareBackward = null) : this(compareForward, compareBackward)
    {
        if (value1s.Count != value2s.Count) Debug.LogError("These lists aren't the same size");
        // Pairs entries by index, and a duplicate on either side throws from Add.
        for (int i = 0; i < value1s.Count; i++)
            Add(value1s[i], value2s[i]);
    }

    public void Add(T1 value1, T2 value2)
    {
        // A duplicate value2 throws before either table changes.
        if (_backward.ContainsKey(value2)) throw new System.ArgumentException("An item with the same key has already been added.", nameof(value2));
        // A duplicate value1 throws here, before _backward is touched, so both tables stay in
        // step.
        _forward.Add(value1, value2);
        _backward.Add(value2, value1);
    }

    public void Clear()
    {
        _forward.Clear();
        _backward.Clear();
    }

    public bool TryGetForward(T1 key, out T2 value)
    {
        return _forward.TryGetValue(key, out value);
    }

    public bool TryGetBackward(T2 key, out T1 value)
    {
        return _backward.TryGetValue(key, out value);
    }

    public T2 GetForward(T1 key)
    {
        // A missing key is logged before the indexer throws KeyNotFoundException.
        if (!_forward.ContainsKey(key))Debug.Log(key.ToString());
        
        return _forward[key];
    }

    public T1 GetBackward(T2 key)
    {
        return _backward[key];
    }

    public bool KeyExistsForward(T1 key)
    {
        return _forward.ContainsKey(key);
    }

    public bool KeyExistsBackward(T2 key)
    {
        return _backward.ContainsKey(key);
    }

    public Dictionary<T1, T2>.KeyCollection GetKeysForward()
    {
        // Returns the dictionary's live key view, which reflects later Add and Clear calls.
        return _forward.Keys;
    }

    public Dictionary<T2, T1>.KeyCollection GetKeysBackward()
    {
        return _backward.Keys;
    }

    Dictionary<T1, T2> _forward;
    Dictionary<T2, T1> _backward;
} //CLS
