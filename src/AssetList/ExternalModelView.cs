/*
 * A StandardView whose Execute first loads an empty extra scene and whose XML names external
 * models by modelID in place of scenes; it loads the quickview and buttons as StandardView does,
 * and it hides the breadcrumb.
 */
using System;
using System.Collections;
using System.Xml;

namespace AssetList
{
    public class ExternalModelView : StandardView
    {
        public ExternalModelView(string i, string n, string cNum, int vNum, string trgt, string thumb) : base(i, n, cNum, vNum, trgt, thumb)
        {
        }

        public override bool breadcrumbIsEnabled
        {
            get
            {
                return false;
            }
        }

        public override IEnumerator Execute(Action onComplete)
        {
            // The scene load finishes before the base Execute sets up selection and parses the
            // XML.
            yield return SystemLoader.instance.StartLoadExtraScene(string.Empty, null);
            yield return SystemLoader.instance.StartCoroutine(base.Execute(onComplete));
        }

        protected override IEnumerator SubProcessNode(XmlTextReader reader)
        {
            switch (reader.Name)
            {
            case "model":
            {
                // The model element's modelID attribute is passed directly to the loader.
                yield return SystemLoader.instance.StartLoadExtraModel(reader.GetAttribute("modelID"), null);
                break;
            }
            case "qv":
            {
                yield return SystemLoader.instance.StartCoroutine(LoadQV(reader));
                break;
            }
            case "button":
            {
                AssetViewerManager.instance.AddLink(new Button(reader));
                break;
            }
            }
        }
    }
}
