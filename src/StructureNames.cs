using UnityEngine;

/// <summary>
/// Display names of the registered structures by ID, taken from their object names
/// ("Name#flags~ID"): the part before "~", without the leading "^" slot marks.
/// </summary>
public class StructureNames : Singleton<StructureNames>
{
    public string this[string id]
    {
        get
        {
            string name = ((GameObject)SystemLoader.instance.activeStructures[id]).name;
            int cut = name.IndexOf("~");
            return (cut == -1 ? name : name.Substring(0, cut)).TrimStart('^');
        }
    }
}
