/*
 * Scroll list entries that show an asset list object's name in a Text, and clear that text when
 * deactivated. The generic subclass sends null-asset placeholders to Deactivate and passes every
 * other object, cast to T, to a typed overload that subclasses implement.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI
{
    [ExecuteInEditMode]
    public class LargeListScrollRectElement : ScrollRectElement
    {
        public virtual void Deactivate()
        {
            text = string.Empty;
        }

        public virtual void Activate()
        {
        }

        public virtual void ResetWithContent(AssetList.AssetListObject obj, bool justText, bool useAsync)
        {
            text = obj.name;
        }
    }

    public abstract class AssetListScrollRectElement<T> : LargeListScrollRectElement
        where T : AssetList.AssetListObject
    {
        public override void ResetWithContent(AssetList.AssetListObject obj, bool justText, bool useAsync)
        {
            // The NullAsset check comes before the cast, so placeholders blank the entry instead
            // of reaching the typed overload.
            if (obj is AssetList.NullAsset)
            {
                Deactivate();
                return;
            }
            
            // The "as" cast gives null when obj is not a T, so the typed overload can receive
            // null.
            ResetWithContent(obj as T, justText, useAsync);
        }

        public abstract void ResetWithContent(T obj, bool justText, bool useAsync);
    }
}
