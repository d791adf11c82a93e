/*
 * Serializable record whose caption is set only through Unity serialization and exposed read-only,
 * alongside a link and vectors.
 */
using UnityEngine;

[System.Serializable]
public class HelpBubbleData
{
	[SerializeField]
	private string m_Caption;
	public RectTransform linkedObject;
	public Vector2 delta;
	public Vector2 lineVector;
	public bool leftEdge = true;

	public string caption
	{
		get
		{
			return m_Caption;
		}
	}
}
