using System;
using System.Collections;
using System.Xml.Serialization;
using UnityEngine;

namespace AssetList
{
    /// <summary>
    /// A list row that opens content: it has a number ("unit.item"), its row in its list, the
    /// target its content is loaded from, a thumbnail and a corner icon. Public read/write members
    /// stay plain so notecards can be written with XmlSerializer.
    /// </summary>
    public abstract class AssetListObjectLoadable : AssetListObject
    {
        protected string m_NumberID;

        protected AssetListObjectLoadable(string n, string cNum, string vNum, string target, string thumb) : this(n, target)
        {
            numberID = cNum + "." + vNum;
            thumbFileName = thumb;
        }

        protected AssetListObjectLoadable(string n, string target)
        {
            name = n;
            this.target = target;
        }

        [XmlIgnore]
        public virtual string numberID
        {
            get
            {
                return m_NumberID;
            }
            protected set
            {
                m_NumberID = value;
            }
        }

        /// <summary>
        /// Row in the list the item belongs to (the course list for chapters, the quiz list for
        /// quizzes).
        /// </summary>
        public int index { get; set; }

        public string target { get; set; }

        protected abstract string thumbFileName { get; set; }

        /// <summary>
        /// Corner icon: -1 none, 0 view, 1 image, 2 movie, 3 notecard, 4 slideshow.
        /// </summary>
        public abstract int contentIconID { get; }

        public abstract string animTarget { get; }

        public abstract IEnumerator Execute(Action onComplete);

        public abstract void BackButtonFunctionality();

        public abstract IEnumerator LoadThumbnailTex(Action<Texture2D> loadComplete);

        public abstract IEnumerator LoadThumbnailSprite(Action<Sprite> loadComplete);

        public abstract Texture2D LoadThumbnailTex();

        public abstract Sprite LoadThumbnailSprite();
    }
}
