using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Groups of objects that are shown and hidden together, in Split/Clear layers like
/// ReplacementList. Entries name scene objects by their full name (found with GameObject.Find, as
/// the loader's duplicate entries are): a group is the named object with all its descendants, a
/// list is the named objects. Enumeration covers the groups of every layer.
/// </summary>
public class ExceptionCollection : IEnumerable<List<GameObject>>
{
    private List<List<List<GameObject>>> layers = new List<List<List<GameObject>>> { new List<List<GameObject>>() };

    public void AddGroup(string objName)
    {
        GameObject root = GameObject.Find(objName);
        if (root == null)
        {
            Debug.LogError("Exception group not found: " + objName);
            return;
        }
        List<GameObject> group = new List<GameObject>();
        foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
            group.Add(t.gameObject);
        layers[layers.Count - 1].Add(group);
    }

    public void AddList(List<string> objNames)
    {
        List<GameObject> group = new List<GameObject>();
        foreach (string objName in objNames)
        {
            GameObject obj = GameObject.Find(objName);
            if (obj != null)
                group.Add(obj);
            else
                Debug.LogError("Exception list entry not found: " + objName);
        }
        layers[layers.Count - 1].Add(group);
    }

    public void Split()
    {
        layers.Add(new List<List<GameObject>>());
    }

    /// <summary>
    /// Drops the top layer; the base layer is never dropped.
    /// </summary>
    public void Clear()
    {
        if (layers.Count > 1)
            layers.RemoveAt(layers.Count - 1);
    }

    public IEnumerator<List<GameObject>> GetEnumerator()
    {
        foreach (List<List<GameObject>> layer in layers)
            foreach (List<GameObject> group in layer)
                yield return group;
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
