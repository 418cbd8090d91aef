// Import Texture Mesh Pro
using TMPro;
using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit;

/// <summary>
/// Builds the panel's rich text from an Annotation's non-blank sections and shows or hides the
/// image area; Close clears the image viewer and broadcasts that the current annotation was closed.
/// </summary>
public class AnnotationPanel : MonoBehaviour
{
    [SerializeField] GameObject contentObject; 
    TextMeshProUGUI textArea; // This text component holds all of the text content
    GameObject imageContainer;
    [Header("Set in Inspector")]
    public AnnotationImageViewer imageSlider;
    /// <summary>
    /// TextMeshPro rich-text tags that render the title and section headings in uppercase.
    /// </summary>
    string headingFormatOpenTag = "<uppercase>";
    string headingFormatCloseTag = "</uppercase>";

    void Awake()
    {
        textArea = contentObject.GetComponent<TextMeshProUGUI>();
        imageContainer = transform.Find("Background/ImageContainer").gameObject;

        // If the textComponent is not found, log a message to the Debug window
        if(textArea == null)
        {
            Debug.Log("No TextMeshProUGUI component was found on the Annotation Panel content object.");
        }
        if (imageContainer == null)
        {
            Debug.Log("Image Container child not found under Annotation Panel object");
        }
    }

    public void Create(Annotation a)
    {
        string content = "";
        // Resets the content's local position so each newly shown annotation starts at the same
        // place rather than where the previous one was left.
        contentObject.GetComponent<RectTransform>().localPosition = Vector2.zero;

        if (a == null) 
        {
            CreateEmpty();
            return;
        }

        // The viewer is loaded only when there is at least one image, since Load otherwise warns
        // and clears itself.
        if (a.images != null && a.images.Count > 0)
        {
            imageContainer.SetActive(true);
            imageSlider.Load(a);
        }
        else
            imageContainer.SetActive(false);

        // Sections are appended in a fixed order, separated by blank lines, and whitespace-only
        // ones are skipped; with a blank title the text begins with two newlines.
        if (!string.IsNullOrWhiteSpace(a.title))
            content += headingFormatOpenTag + a.title + headingFormatCloseTag;

        if (!string.IsNullOrWhiteSpace(a.basicText))
            content += "\n\n" + a.basicText;

        if (!string.IsNullOrWhiteSpace(a.readMoreText))
            content += "\n\n" + a.readMoreText;

        if (!string.IsNullOrWhiteSpace(a.bibliographyText))
            content += "\n\n" + headingFormatOpenTag + "Bibliography" + headingFormatCloseTag + "\n" + a.bibliographyText;

        if (!string.IsNullOrWhiteSpace(a.certaintyText))
            content += "\n\n" + headingFormatOpenTag + "Certainty" + headingFormatCloseTag + "\n" + a.certaintyText;

        if (!string.IsNullOrWhiteSpace(a.chronologyText))
            content += "\n\n" + headingFormatOpenTag + "Chronology" + headingFormatCloseTag + "\n" + a.chronologyText;
            
        // Display the assembled text.
        textArea.text = content;
    }

    void CreateEmpty()
    {
        imageContainer.SetActive(false);
        textArea.text = "No annotation has been assigned to this object.";
    }

    public void Close()
    {
        // Reset the slider position for the next time it opens.
        imageSlider.Clear();
        // The position is reset on close as well as on Create.
        contentObject.GetComponent<RectTransform>().localPosition = Vector2.zero;

        // Unhighlight the chosen annotation by sending out an action as such.
        Actions.onAnnotationChanged?.Invoke(false, AnnotationManager.Instance.currentAnnotation);
    }
}
