/*
 * A collapsible panel header. Its button toggles a list of content objects on and off and shows an
 * arrow for the state. The active flag tracks whether the content is shown. Start applies that
 * flag once, and ShowContent changes it and the arrow.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.Events;
using UnityEngine.UI;

public class Tab : MonoBehaviour
{
    public List<GameObject> contentObjects;
    private Button button;
    private Text arrowText;
    /// <summary>
    /// Starts true, so content is shown unless ShowContent is called before Start.
    /// </summary>
    private bool active = true;

    private void Awake()
    {
        button = GetComponent<Button>();
        // Uses the first Text among the children as the arrow label.
        arrowText = GetComponentInChildren<Text>();
    }

    /// <summary>
    /// Start runs after ShowContent calls made by TabManager during enable, and it applies the flag
    /// those calls left.
    /// </summary>
    private void Start()
    {
        foreach (GameObject content in contentObjects)
        {
            content.SetActive(active);
        }
    }

    private void OnEnable()
    {
        button.onClick.AddListener(ToggleShowContent);

    }

    private void OnDisable()
    {
        button.onClick.RemoveListener(ToggleShowContent);

    }

    public void ToggleShowContent()
    {
        if (active)
        {
            ShowContent(false);
        }
        else
        {
            ShowContent(true);
        }
    }

    public void ShowContent(bool show)
    {
        if(show)
        {
            foreach (GameObject content in contentObjects)
            {
                // Only inactive objects are switched on. Hiding switches all of them off without
                // checking.
                if (!content.activeSelf)
                {
                    content.SetActive(true);
                }
            }
            active = true;
            // "<" means expanded and ">" means collapsed.
            arrowText.text = "<";
        }
        else
        {
            foreach (GameObject content in contentObjects)
            {
                content.SetActive(false);
            }
            active = false;
            arrowText.text = ">";
        }

    }

}
