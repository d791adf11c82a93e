using System.Xml.Serialization;

namespace AssetList
{
    /// <summary>
    /// A row of the home lists: a header, a placeholder or a loadable item. The name setter is open
    /// to the assembly so the course loader can rename rows when the language changes; it is kept
    /// out of XmlSerializer output.
    /// </summary>
    public abstract class AssetListObject
    {
        protected string m_Name;

        [XmlIgnore]
        public virtual string name
        {
            get
            {
                return m_Name;
            }
            protected internal set
            {
                m_Name = value;
            }
        }
    }
}
