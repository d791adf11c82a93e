namespace AssetList
{
    /// <summary>
    /// A unit or section title row in the course and quiz lists.
    /// </summary>
    public class Header : AssetListObject
    {
        public Header(string n)
        {
            name = n;
        }
    }
}
