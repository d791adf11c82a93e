using System.Collections.Generic;

/// <summary>
/// Dictionary in layers: Split starts a new top layer, Add writes to the top layer (overriding the
/// same key below), lookups search from the top down, and Clear drops the top layer again.
/// </summary>
public class ReplacementDict<K, V>
{
    private List<Dictionary<K, V>> layers = new List<Dictionary<K, V>> { new Dictionary<K, V>() };

    public V this[K key]
    {
        get
        {
            V value;
            if (!TryGetValue(key, out value))
                throw new KeyNotFoundException("No entry for key " + key);
            return value;
        }
    }

    public void Add(K key, V value)
    {
        layers[layers.Count - 1][key] = value;
    }

    public bool TryGetValue(K key, out V value)
    {
        for (int i = layers.Count - 1; i >= 0; i--)
        {
            if (layers[i].TryGetValue(key, out value))
                return true;
        }
        value = default(V);
        return false;
    }

    public bool ContainsKey(K key)
    {
        V value;
        return TryGetValue(key, out value);
    }

    public void Split()
    {
        layers.Add(new Dictionary<K, V>());
    }

    /// <summary>
    /// Drops the top layer; the base layer is never dropped.
    /// </summary>
    public void Clear()
    {
        if (layers.Count > 1)
            layers.RemoveAt(layers.Count - 1);
    }
}
