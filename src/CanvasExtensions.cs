/*
 * Sizes a RawImage to the largest box that keeps its texture's aspect ratio and fits inside its
 * parent RectTransform, shrunk by a padding fraction, then writes the result to sizeDelta.
 */
using UnityEngine;
using UnityEngine.UI;

internal static class CanvasExtensions
{
    public static Vector2 SizeToParent(this RawImage image, float padding = 0)
    {
        var parent = image.transform.parent.GetComponent<RectTransform>();
        var imageTransform = image.GetComponent<RectTransform>();
        if (!parent) return imageTransform.sizeDelta; {
            // A padding of 0.1 becomes a scale factor of 0.9.
            padding = 1 - padding;
            float w = 0, h = 0;
            var ratio = (float)image.texture.width / image.texture.height;
            var bounds = new Rect(0, 0, parent.rect.width, parent.rect.height);
            if (Mathf.RoundToInt(imageTransform.eulerAngles.z) % 180 == 90)
                //Invert the bounds if the image is rotated
                bounds.size = new Vector2(bounds.height, bounds.width);
            //Size by height first
            h = bounds.height * padding;
            // With no padding, a parent of 800x600 and a texture of 1920x1080 (ratio 1.78) give h
            // 600 and w 1067, which is too wide, so width wins: w 800, h 450.
            w = h * ratio;
            if (w > bounds.width * padding)
            { //If it doesn't fit, fallback to width;
                w = bounds.width * padding;
                h = w / ratio;
            }
            imageTransform.sizeDelta = new Vector2(w, h);
            return imageTransform.sizeDelta;
        }
    } 
}
