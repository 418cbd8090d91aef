using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

/// <summary>
/// Shows a per-element description in the shared text box tagged "ModeSelectionText" while the
/// pointer hovers this element; needs exactly one object with that tag in the scene at Awake.
/// </summary>
public class DescriptionText : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    TextMeshProUGUI modeSelectionText;
    [SerializeField] string text; // The text to be displayed when pointer hovers the text box.

    void Awake()
    {
        modeSelectionText = GameObject.FindGameObjectWithTag("ModeSelectionText").GetComponent<TextMeshProUGUI>();
    }

    /// <summary>
    /// OnPointerEnter Function of IPointerEnterHandler interface.
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerEnter(PointerEventData eventData)
    {
        // When pointer enters the text box, it changes the textbox's font size and sets its text to whatever is specified in the text variable.
        modeSelectionText.fontSize = 16;
        modeSelectionText.text = text;
    }

    /// <summary>
    /// OnPointerExit Function of IPointerExitHandler interface.
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerExit(PointerEventData eventData)
    {
        // When pointer exits the text box, it changes the textbox's font size and sets its text to "FOR TESTING ONLY!"
        modeSelectionText.fontSize = 36;
        // Exit always restores this fixed text and size, so hovering one element straight into
        // another relies on event order to show the right description.
        modeSelectionText.text = "FOR TESTING ONLY!";
    }
}
