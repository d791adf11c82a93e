using UnityEngine;
using System;
using System.IO;
using System.Xml;

[System.Serializable]
public static class UtilityFunctions
{
    /** Modifies a value in an euler rotation quaternion.
     * Index 0,1,2 = x,y,z.
     */
    public static void ModifySingleEuler(Transform src, int index, float newVal)
    {
        src.rotation = ModifySingleEuler(src.rotation, index, newVal);
    }
    /** Modifies a value in an euler rotation quaternion.
     * Index 0,1,2 = x,y,z.
     */
    public static Quaternion ModifySingleEuler(Quaternion src, int index, float newVal)
    {
        Vector3 eulerVector = src.eulerAngles;
        // Index 0, 1, 2 sets x, y, z in degrees; other values throw. Reading eulerAngles
        // normalizes the other axes to 0 to 360, so they may come back as equivalent but different
        // numbers.
        eulerVector[index] = newVal;
        return Quaternion.Euler(eulerVector);
    }

    public static void ModifySingleColor(Material src, int index, float newVal)
    {
        src.color = ModifySingleColor(src.color, index, newVal);
    }
    public static Color ModifySingleColor(Color src, int index, float newVal)
    {
        // Color is a struct, so src is a copy and must be returned; index 3 is alpha.
        src[index] = newVal;
        return src;
    }

    public static void LoadXml(string file, Action<XmlTextReader> action)
    {
        LoadXml(() => Resources.Load<TextAsset>(file), action);
    }

    public static void LoadXml(Func<TextAsset> getAsset, Action<XmlTextReader> action)
    {
        // UnloadAsset is called even when the asset is null.
        TextAsset xmlFile = getAsset();
        if(xmlFile != null)
        {
            ReadXml(xmlFile.text, action);
        }

        Resources.UnloadAsset(xmlFile);
        xmlFile = null;
    }

    private static void ReadXml(string text, Action<XmlTextReader> action)
    {
        using(var textReader = new StringReader(text))
        using(var reader = new XmlTextReader(textReader))
        {
            // No external resolver, so DTDs and external entities are not fetched while reading.
            reader.XmlResolver = null;
            action(reader);
        }
    }

    /**
     * Loads an XML file from the relative path given (in the style of the normal XML methods),
     * passes each XML element to the action function given, and calls the endAction
     * at the end of each element.
     */
    public static void LoadXmlElementOnly(string file, Action<XmlTextReader> action, Action<XmlTextReader> endAction = null)
    {
        // action gets the reader at each start tag, and endAction at each end tag. Self-closing
        // elements produce no EndElement, so endAction is not called for them.
        LoadXml(file, (XmlTextReader reader) => 
        {
            while (reader.Read())
            {
                switch(reader.NodeType)
                {
                    case XmlNodeType.Element:
                        action(reader);
                        break;
                    
                    case XmlNodeType.EndElement:
                        if( endAction != null )
                        {
                                endAction(reader);
                        }
                        break;
                    default:
                        break;
                }
            }
        });
    }

    public static void ReadXmlElementOnly(string text, Action<XmlTextReader> action)
    {
        ReadXml(text, (XmlTextReader reader) => 
        {
            while (reader.Read()) 
            {
                switch (reader.NodeType) 
                {
                    case XmlNodeType.Element:
                        action(reader);
                        break;
                    default:
                        break;
                }
            }
        });
    }
    
    public static string GetName(string id) 
    {
        string name = Singleton<StructureNames>.instance[id];
        // Drops everything from the first "#" and turns square brackets into round ones, e.g.
        // "Bone#2 [L]" becomes "Bone".
        if(name.IndexOf("#") != -1) 
        {
            name = name.Substring(0, name.IndexOf("#"));
        }
        name = name.Replace("[", "(");
        name = name.Replace("]", ")");
        return name;
    }
	
    public static string GetName(GameObject obj) 
    {
        return GetName(GetID(obj));
    }

    public static string GetID(this GameObject obj) 
    {
        if(obj == null)
        {
            return string.Empty;
        }
        return GetID(obj.name);
    }
    
    public static string GetID(string objName)
    {
        // The ID is the text after the last "~", or the whole name when there is none. If "@"
        // appears only before it, "@" is put back in front.
        string[] objParts = objName.Split(new char[]{'~'});
        if(objName.Contains("@") && !objParts[objParts.Length-1].Contains("@"))
        {
            // Resolve the fact that special characters are converted to ascii in the name
            return "@"+objParts[objParts.Length-1];
        }
        else
        {
            return objParts[objParts.Length-1];
        }
    }

	public static string GetIDWithChecking(string objName) 
	{
		// Unlike GetID, splits at the first "~" and returns an empty string when there is none;
		// callers use that empty result to fall back to GameObject.Find.
		int pos = objName.IndexOf("~");
		if(pos != -1) {
			string tempName = objName.Substring(pos+1, objName.Length - (pos+1));
			if(objName.Contains("@") && !tempName.Contains("@")) {
				// Resolve the fact that special characters are converted to ascii in the name
				return "@"+tempName;
			} else {
				return tempName;
			}
		}
		return string.Empty;
	}
    
	/**
	 * Test if potentialAncestor is obj or an ancestor of obj
	 */
	public static bool IsAncestor(this Transform obj, Transform potentialAncestor)
	{              
        // Walks up parents and stops at fullBody's direct children. Reaching a root without
        // passing fullBody makes obj.parent null on the next call, which then throws.
        if (obj == potentialAncestor) 
        {
            return true;
        }
        else if (obj.parent == potentialAncestor) 
        {
            return true;
        }
        else if (obj.parent == Main_VB.instance.fullBody.transform) 
        {
            // Dont bother checking because we've reached the top
            return false;
        } 
        else 
        {
            return IsAncestor(obj.parent, potentialAncestor);
        }
	}	
	
	public static GameObject FindRendererInGroup(GameObject obj) 
	{
		// Depth-first search that returns the first object with a Renderer, the object itself
		// first, or null when none exists.
		if (obj.GetComponent<Renderer>() != null) 
		{
			return obj;
			
		} 
		foreach(Transform t in obj.transform) 
		{
			if(t.GetComponent<Renderer>() != null) 
			{
				return t.gameObject;
			} 
			else 
			{
				GameObject found = FindRendererInGroup(t.gameObject);
				if(found != null)
				{
					return found;
				}
			}
		}
		
		return null;
	}
	
	private static GameObject componentObject;
	public static GameObject FindSystem(GameObject obj) 
	{
        // The "component" object is looked up once and cached; the objects this returns are the
        // direct children of it. An object with no parent returns fullBody.
        if(componentObject == null) 
        {
            componentObject = GameObject.Find("component");
        }

		if (obj.transform.parent != null) 
		{              
            if (obj.transform.parent == componentObject.transform) 
            {
                return obj;
            } 
            else 
            {
                return FindSystem(obj.transform.parent.gameObject);
            }
		}
		return Main_VB.instance.fullBody;
	}
	
	public static void DisableControls()
	{
        MonoBehaviourSingleton<Main_VB>.instance.navigation = false;
        MonoBehaviourSingleton<Main_VB>.instance.displayButtons = false;
	}
	
	public static void EnableControls() 
	{
        MonoBehaviourSingleton<Main_VB>.instance.navigation = true;
        MonoBehaviourSingleton<Main_VB>.instance.displayButtons = true;
	}

    /// <summary>
    /// Converts ratio input to rounded percentage.
    /// Use ToString() to make format alterations.
    /// </summary>
    /// <param name="ratio">A 0.0 - 1.0 float</param>
    /// <returns>Rounded int percent</returns>
    public static int PercentToInt(float ratio)
    {
        // e.g. 0.456 gives 46; Mathf.RoundToInt rounds halves to even, so 0.125 gives 12.
        return Mathf.RoundToInt(ratio * 100);
    }

    /// <summary>
    /// Converts ratio input to rounded percentage.
    /// </summary>
    /// <param name="numerator">Part</param>
    /// <param name="denominator">Whole</param>
    /// <returns>Rounded int percent</returns>
    public static int PercentToInt(float numerator, float denominator)
    {
        // A zero denominator gives infinity or NaN, whose rounded int result is not a meaningful
        // percent.
        return PercentToInt(numerator/denominator);
    }

    /// <summary>
    /// Converts ratio input to rounded percentage.
    /// </summary>
    /// <param name="numerator">Part</param>
    /// <param name="denominator">Whole</param>
    /// <returns>Rounded int percent</returns>
    public static int PercentToInt(int numerator, int denominator)
    {
        return PercentToInt((float)numerator, (float)denominator);
    }

    public static void SetAutoRotate(bool state)
    {
    }

    private static bool currAutoRotateState = true;
    public static void PauseAutoRotateState(bool state)
    {
    }
}
