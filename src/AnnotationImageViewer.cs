/*
 * Shows one annotation's images one at a time in a RawImage, with a numbered caption line and a
 * zoom reset on each change. Load starts at the first image, ChangeImage steps the index with
 * wrap-around, and Clear empties the view; both Load and ChangeImage display through RefreshView,
 * which HasImages guards so a null or image-less annotation never reaches list indexing. Awake
 * must run first to find the RawImage, its AspectRatioFitter and the Zoomer among children.
 */
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AnnotationImageViewer : MonoBehaviour
{
    [Header("Assign in Inspector")]
    public TextMeshProUGUI imageTitleTextObject;

    /* Variables */
    private RawImage image;
    private AspectRatioFitter aspectRatioFitter;
    private Zoomer zoomer;
    private Annotation currentAnnotation;
    private int index;

    public void Awake()
    {
        image = GetComponentInChildren<RawImage>();
        aspectRatioFitter = image != null ? image.GetComponent<AspectRatioFitter>() : null;
        zoomer = GetComponentInChildren<Zoomer>();

        if (image == null)
            Debug.LogWarning("AnnotationImageViewer: No RawImage found.");
    }

    public void Load(Annotation annotation)
    {
        if (annotation == null || annotation.images == null || annotation.images.Count == 0)
        {
            Debug.LogWarning("AnnotationImageViewer: Annotation has no images.");
            Clear();
            return;
        }

        currentAnnotation = annotation;
        index = 0;
        RefreshView();
    }

    public void Clear()
    {
        currentAnnotation = null;
        index = 0;

        if (image != null) image.texture = null;
        if (imageTitleTextObject != null) imageTitleTextObject.text = "";
        if (zoomer != null) zoomer.Reset();
    }

    public void ChangeImage(bool forwards)
    {
        if (!HasImages()) return;

        int total = currentAnnotation.images.Count;
        // Wraps both ways: with 3 images, forward from index 2 gives (2+1)%3 = 0 and backward from
        // 0 gives (0-1+3)%3 = 2; adding total keeps the left operand non-negative, since C# %
        // keeps the dividend's sign.
        index = forwards ? (index + 1) % total : (index - 1 + total) % total;
        RefreshView();
    }

    // ---------------- INTERNALS ----------------

    void RefreshView()
    {
        if (!HasImages()) return;

        DisplayImage();
        DisplayTitle();
        if (zoomer != null) zoomer.Reset();
    }

    void DisplayImage()
    {
        Texture2D tex = GetCurrentImage();
        if (tex == null || image == null) return;

        image.texture = tex;

        // The fitter gets width over height, e.g. 1920x1080 gives about 1.78; a zero-height
        // texture is skipped to avoid dividing by zero.
        if (aspectRatioFitter != null && tex.height != 0)
            aspectRatioFitter.aspectRatio = (float)tex.width / tex.height;
    }

    void DisplayTitle()
    {
        if (imageTitleTextObject == null || currentAnnotation == null) return;

        string caption = GetCurrentCaption();
        int total = currentAnnotation.images.Count;
        
        // Strips a leading figure label such as "Figure 3: " or "fig. 12)" so it is not doubled by
        // the numbered prefix built below.
        caption = Regex.Replace(caption, @"^\s*(Fig(?:ure)?\.?\s*\d+[:\-\.\)]?\s*)", "", RegexOptions.IgnoreCase);
        caption = caption.Trim();

        string prefix = $"Fig. {index + 1} of {total}";

        if (string.IsNullOrEmpty(caption))
        {
            imageTitleTextObject.text = prefix;
            return;
        }

        imageTitleTextObject.text = prefix + ": " + caption;
    }

    Texture2D GetCurrentImage()
    {
        return HasImages() ? currentAnnotation.images[index] : null;
    }

    string GetCurrentCaption()
    {
        if (currentAnnotation == null)
            return "";

        var captions = currentAnnotation.captions;

        if (captions != null &&
            index < captions.Count &&
            !string.IsNullOrEmpty(captions[index]))
        {
            return captions[index];
        }

        // Used when captions are null, shorter than images, or empty at this index.
        return "Untitled";
    }

    bool HasImages()
    {
        return currentAnnotation != null &&
               currentAnnotation.images != null &&
               currentAnnotation.images.Count > 0;
    }
}
