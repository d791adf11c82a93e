using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// List in layers: Split starts a new top layer that AddRange fills, Clear drops it again.
/// Enumeration covers the active (top) layer only; ForAll covers every layer.
/// </summary>
public class ReplacementList<T> : IEnumerable<T>
{
    private List<List<T>> layers = new List<List<T>> { new List<T>() };

    public void AddRange(T[] items)
    {
        layers[layers.Count - 1].AddRange(items);
    }

    public void Split()
    {
        layers.Add(new List<T>());
    }

    /// <summary>
    /// Drops the top layer; the base layer is never dropped.
    /// </summary>
    public void Clear()
    {
        if (layers.Count > 1)
            layers.RemoveAt(layers.Count - 1);
    }

    public void ForAll(Action<T> action)
    {
        foreach (List<T> layer in layers)
            layer.ForEach(action);
    }

    public IEnumerator<T> GetEnumerator()
    {
        return layers[layers.Count - 1].GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
