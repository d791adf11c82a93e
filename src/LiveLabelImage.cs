using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The illustration: an Image with text labels placed over the picture. Each label's pivot sits
/// at its anchor, a point of the picture given in 0..1 of its size, so labels follow the picture
/// when it is zoomed or moved. Labels that their customise callback did not size fit their text.
/// </summary>
public class LiveLabelImage : Image
{
    private class Label
    {
        public Text text;
        public bool fitText;
        public bool toggleable;
    }

    [SerializeField] private Font defaultFont;

    private List<Label> labels = new List<Label>();

    /// <summary>
    /// customize returns false when it has set the label's size itself. Returns the label's index.
    /// </summary>
    public int Add(Vector2 pivot, Vector2 anchor, Color color, Font font, int size, TextAnchor alignment, Func<Text, bool> customize)
    {
        Text text = new GameObject("Label " + labels.Count, typeof(RectTransform)).AddComponent<Text>();
        RectTransform rt = text.rectTransform;
        rt.SetParent(transform, false);
        rt.anchorMin = anchor;
        rt.anchorMax = anchor;
        rt.pivot = pivot;
        rt.anchoredPosition = Vector2.zero;
        text.color = color;
        text.font = font != null ? font : defaultFont;
        text.fontSize = size;
        text.alignment = alignment;
        labels.Add(new Label { text = text, fitText = customize(text) });
        return labels.Count - 1;
    }

    public void ChangeText(int index, string txt, FontStyle style)
    {
        Text text = labels[index].text;
        text.text = txt;
        text.fontStyle = style;
        if(labels[index].fitText) {
            text.rectTransform.sizeDelta = new Vector2(text.preferredWidth, text.preferredHeight);
        }
    }

    public void Clear()
    {
        foreach(Label label in labels) {
            Destroy(label.text.gameObject);
        }
        labels.Clear();
    }

    /// <summary>
    /// Only labels marked toggleable are hidden.
    /// </summary>
    public void ShowHideLabels(bool show)
    {
        foreach(Label label in labels) {
            if(label.toggleable) {
                label.text.gameObject.SetActive(show);
            }
        }
    }

    /// <summary>
    /// Same settings as an illustration label, where 0 means "not given"; a bracket and a circle
    /// marker are drawn at the label's pivot when their sizes are given, with the named sprite.
    /// </summary>
    public void AddSlideshowLabel(AssetList.Slideshow.LabelData label)
    {
        AssetList.Slideshow.OptionalLabelData opt = label.optionalLabelData;
        int index = Add(label.pivot, label.anchor, label.fontData.color, label.fontData.font, label.fontData.size, label.fAlignment, (text) => {
            if(opt.lineSpacing != 0) {
                text.lineSpacing = opt.lineSpacing;
            }
            if(opt.angle != 0) {
                text.transform.rotation = Quaternion.Euler(0, 0, opt.angle);
            }
            AddMarker(text, new Vector2(opt.bracketWidth, opt.bracketHeight), opt.bracketOffset, opt.sprite);
            AddMarker(text, new Vector2(opt.circleWidth, opt.circleHeight), Vector2.zero, opt.sprite);
            if(opt.sizeDeltaX == 0) {
                return true;
            }

            text.rectTransform.sizeDelta = new Vector2(opt.sizeDeltaX, opt.sizeDeltaY);
            // Bit 1 lets the text overflow horizontally, bit 2 vertically.
            int overflow = (int)opt.overflowValue;
            if((overflow & 1) != 0) {
                text.horizontalOverflow = HorizontalWrapMode.Overflow;
            }
            if((overflow & 2) != 0) {
                text.verticalOverflow = VerticalWrapMode.Overflow;
            }
            if(opt.resizeTextMinSize != 0) {
                text.resizeTextForBestFit = true;
                text.resizeTextMinSize = (int)opt.resizeTextMinSize;
                text.resizeTextMaxSize = (int)opt.resizeTextMaxSize;
            }
            return false;
        });
        labels[index].toggleable = opt.toggleable;
        ChangeText(index, label.text, label.fontData.style);
    }

    private void AddMarker(Text text, Vector2 size, Vector2 offset, string spriteName)
    {
        if(size == Vector2.zero) {
            return;
        }
        Image marker = new GameObject("Marker", typeof(RectTransform)).AddComponent<Image>();
        marker.rectTransform.SetParent(text.rectTransform, false);
        marker.rectTransform.anchorMin = text.rectTransform.pivot;
        marker.rectTransform.anchorMax = text.rectTransform.pivot;
        marker.rectTransform.sizeDelta = size;
        marker.rectTransform.anchoredPosition = offset;
        marker.color = text.color;
        if(spriteName != string.Empty) {
            marker.sprite = Resources.Load<Sprite>("images/" + spriteName);
        }
    }
}
