namespace AssetList
{
    /// <summary>
    /// An empty placeholder row; list elements showing it are cleared.
    /// </summary>
    public class NullAsset : AssetListObject
    {
    }
}
