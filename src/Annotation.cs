/*
 * Holds one annotation's text sections and parallel lists of images and captions as an
 * editor-created asset; the image viewer pairs captions with images by index, so captions may be
 * shorter.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New Annotation", menuName = "Annotations/Annotation")]
public class Annotation : ScriptableObject
{
    public int id;
    public string title;
    [TextArea(4, 8)] public string basicText;
    [TextArea(4, 8)] public string readMoreText;
    [TextArea(4, 8)] public string bibliographyText;
    [TextArea(4, 8)] public string certaintyText;
    [TextArea(4, 8)] public string chronologyText;
    public List<string>  imageAssetNames = new();
    public List<Texture2D> images        = new();
    public List<string>   captions       = new();
}
