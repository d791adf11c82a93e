/*
 * Holds a visibility status result: lists of enabled and transparent objects plus two flags,
 * starting with empty lists, allEnabled true and allTransparent false.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

//storing parts names and toggle in hierarchy stuff
[Serializable]
public class ObjectStatusResult
{
	public List<UnityEngine.GameObject> enabledObjects;
	public bool allEnabled;
	public List<UnityEngine.GameObject> transparentObjects;
	public bool allTransparent;

	public ObjectStatusResult()
	{
		enabledObjects = new List<UnityEngine.GameObject>();
		allEnabled = true;
		transparentObjects = new List<UnityEngine.GameObject>();
		allTransparent = false;
	}
}
