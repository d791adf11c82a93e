using UnityEngine;

/// <summary>
/// Higher level singleton to contain objects related as parameters for an asset tab, and content box handling.
/// Editable in the inspector.
/// </summary>
[ExecuteInEditMode]
[System.Serializable]
public class AssetScrollParameters : SingletonParam<AssetScrollParameters>
{
    /// <summary>
    /// Icons for the content boxes.
    /// Index 0 is the top left icon.
    /// Index 1 is the top right.
    /// Index 2 is the bottom left.
    /// Index 3 is the bottom right.
    /// </summary>
    public Sprite[] cornerIcons;

    /// <summary>
    /// Color for an aseet tab's icon.
    /// </summary>
    public Color iconColorStandard;
	
	/// <summary>
	/// Color for a quiz asset tab.
	/// </summary>
	public Color quizObjTabColor;
	
	/// <summary>
	/// Color for an item tab's icon.
	/// </summary>
	public Color iconColorQuiz;
	
    /// <summary>
    /// Height for a content box.
    /// </summary>
    [SerializeField]
    private float m_Height = 135f;
    public float height { get { return m_Height; } set { m_Height = value; } }
}
