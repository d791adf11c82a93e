/*
 * Loads the XML and thumbnails for a chapter or quiz from Unity Resources. GetXMLText reads the
 * TextAsset at targetPath. LoadAndParse walks that text with an XmlTextReader, running ProcessNode
 * as a coroutine for each element and waiting for it before reading on. Thumbnails are looked up
 * under quickviews/large/ plus the subclass's thumbnailPath and the thumb file name.
 */
using System.Xml;
using System;
using UnityEngine;
using System.IO;
using System.Collections;

namespace AssetList
{
    public abstract class ChapterOrQuiz : AssetListObjectLoadable
    {
        string m_ThumbFileName;

        protected override string thumbFileName
        {
            get
            {
                return m_ThumbFileName;
            }
            set
            {
                m_ThumbFileName = value;
            }
        }

        public string id
        {
            get;
            private set;
        }

        protected abstract string thumbnailPath
        {
            get;
        }

        protected virtual string targetPath
        {
            get
            {
                // For example, a target of "abc" gives the resource path dataXMLs/abc.
                return "dataXMLs/" + target;
            }
        }

        protected ChapterOrQuiz(string i, string n, string cNum, string vNum, string t, string thumb) : base(n, cNum, vNum, t, thumb)
        {
            id = i;
        }

        public override IEnumerator LoadThumbnailTex(Action<Texture2D> loadComplete)
        {
            ResourceRequest r = Resources.LoadAsync(ThumbPath());
            yield return r;

            if (loadComplete != null)
                loadComplete(r.asset as Texture2D);
        }

        public override IEnumerator LoadThumbnailSprite(Action<Sprite> loadComplete)
        {
            ResourceRequest r = Resources.LoadAsync(ThumbPath(), typeof(Sprite));
            yield return r;

            if (loadComplete != null)
                loadComplete(r.asset as Sprite);
        }

        public override Texture2D LoadThumbnailTex()
        {
            return Resources.Load<Texture2D>(ThumbPath());
        }

        public override Sprite LoadThumbnailSprite()
        {
            // Takes the first sprite found at the path; if none is found, the indexing throws.
            return Resources.LoadAll<Sprite>(ThumbPath())[0];
        }

        protected abstract IEnumerator ProcessNode(XmlTextReader reader, params System.Object[] attrs);

        /// <summary>
        /// The text is copied before the TextAsset is unloaded, so the returned string does not
        /// depend on the asset; a missing asset gives false and an empty string.
        /// </summary>
        protected virtual bool GetXMLText(out string txt)
        {
            TextAsset xmlInfo = Resources.Load<TextAsset>(targetPath);

            if (xmlInfo == null)
            {
                txt = string.Empty;
                return false;
            }

            txt = string.Copy(xmlInfo.text);
            Resources.UnloadAsset(xmlInfo);

            return true;
        }

        /// <summary>
        /// The reader is shared with ProcessNode, which may advance it, for example to read an
        /// element's text, and the loop resumes from wherever ProcessNode left it. PreprocessNode,
        /// when given, sees the reader before its first Read.
        /// </summary>
        protected virtual IEnumerator LoadAndParse(Action<XmlTextReader> PreprocessNode = null, params System.Object[] attrs)
        {
            string xmlText;

            if (GetXMLText(out xmlText))
            {
                using (StringReader sr = new StringReader(xmlText))
                {
                    using (XmlTextReader reader = new XmlTextReader(sr))
                    {
                        if (PreprocessNode != null)
                            PreprocessNode(reader);

                        while (reader.Read())
                        {
                            switch (reader.NodeType)
                            {
                                case XmlNodeType.Element:
                                    // Each element's handler finishes before the next node is
                                    // read.
                                    yield return SystemLoader.instance.StartCoroutine(ProcessNode(reader, attrs));
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// With thumbnailPath "image/" and a thumb file "x", this gives quickviews/large/image/x.
        /// </summary>
        private string ThumbPath()
        {
            return "quickviews/large/" + thumbnailPath + thumbFileName;
        }
    }
}
