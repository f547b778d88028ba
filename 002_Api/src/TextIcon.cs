/*
 * A Text whose setter reads inline tags for an icon image. When "<icon=" is present, it strips the
 * optional iOffset and iWidth tags and stores their values. It then creates the child Image once
 * if needed, loads the icon sprite from Resources, and places the icon right after the text that
 * comes before the tag. The displayed text is the value with those tags removed. Without an icon
 * tag, the icon is hidden.
 */
using System;
using EvneLin;
using UnityEngine;
using UnityEngine.UI;

public class TextIcon : Text
{
    public Image img;
    public Vector2 iconOffset = Vector2.zero;
    public float iconWidth = 70;
    public override string text
    {
        get
        {
            return base.text;
        }
        set
        {
            if (value.Contains("<icon="))
            {
                // Keeps only the text before the icon tag. It is used below to measure where the
                // icon goes.
                var text = value.Substring(0, value.IndexOf("<icon="));
                if (value.Contains("<iOffset="))
                {
                    var textReplace = value.ReplaceRichTextVar("iOffset");
                    // Element [0] of the result is removed from the value, and [1] holds the
                    // payload, which is split on a comma into x and y. For example, "5,-2" gives
                    // an offset of (5, -2).
                    var offset = textReplace[1].Split(',');
                    iconOffset = new Vector2(float.Parse(offset[0]), float.Parse(offset[1]));
                    value = value.Replace(textReplace[0], string.Empty);
                }
                if (value.Contains("<iWidth="))
                {
                    var textReplace = value.ReplaceRichTextVar("iWidth");
                    iconWidth = float.Parse(textReplace[1]);
                    value = value.Replace(textReplace[0], string.Empty);
                }
                ContentSizeFitter contentSizeFitter = gameObject.GetComponent<ContentSizeFitter>();
                if (contentSizeFitter == null)
                    contentSizeFitter = gameObject.AddComponent<ContentSizeFitter>();
                // A horizontal preferred-size fit lets the text's width follow its content.
                contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
                if (img == null)
                {
                    img = new GameObject().AddComponent<Image>();
                    img.transform.SetParent(transform);
                    img.transform.localScale = Vector3.one;
                    // The icon is anchored and pivoted at the left middle, so anchoredPosition.x
                    // is measured from the text's left edge.
                    img.rectTransform.anchorMin = new Vector2(0f, 0.5f);
                    img.rectTransform.anchorMax = new Vector2(0f, 0.5f);
                    img.rectTransform.pivot = new Vector2(0f, 0.5f);
                    img.name = "Icon";
                    img.preserveAspect = true;
                    img.raycastTarget = false;
                }
                img.gameObject.SetActive(true);
                string[] textRRV = value.ReplaceRichTextVar("icon");
                img.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, iconWidth);
                img.sprite = Resources.Load<Sprite>(textRRV[1]);
                // Sets the text before the tag for a moment, so that GetPreferredWidth on the next
                // line returns that part's width. The icon then sits just past it, moved by
                // iconOffset.
                base.text = text;
                img.rectTransform.anchoredPosition = new Vector2(LayoutUtility.GetPreferredWidth(rectTransform) + iconOffset.x, iconOffset.y);
                value = value.Replace(textRRV[0], string.Empty);
            }
            else
            {
                if (img != null)
                    img.gameObject.SetActive(false);
            }
            // In both branches, the final text is the value with the parsed tags removed.
            base.text = value;
        }
    }
}
