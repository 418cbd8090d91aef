/*
 * Copies the assigned TextAsset's contents into the TextMeshPro text on the same GameObject during
 * Awake, and logs a warning without changing the text if either is missing.
 */
using UnityEngine;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public class PopulateTextFieldFromFile : MonoBehaviour
{
    [SerializeField] private TextAsset textFile;
    private TextMeshProUGUI tmp;

    void Awake()
    {
        if (textFile == null)
        {
            Debug.LogWarning("No text file to assign, aborting.");
            return;
        }

        tmp = GetComponent<TextMeshProUGUI>();
        if (tmp != null) tmp.text = textFile.text; else Debug.LogWarning("No TextMeshProUGUI component found on " + gameObject.name + ", cannot assign text from file.");
    }
}
