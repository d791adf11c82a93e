/*
 * Serializable data holding a linked RectTransform, two Vector2 values and a GameObject.
 */
using UnityEngine;

[System.Serializable]
public class ExtraBubbleData
{
	public RectTransform linkedObject;
	public Vector2 delta;
	public Vector2 phoneDelta;
	public GameObject obj;
}
