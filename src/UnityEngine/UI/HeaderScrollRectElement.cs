namespace UnityEngine.UI
{
    /// <summary>A header row of a large list (unit and section names).</summary>
    public class HeaderScrollRectElement : LargeListScrollRectElement
    {
        public override bool isHeader { get { return true; } }
    }
}
