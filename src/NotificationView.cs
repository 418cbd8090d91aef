/*
 * Shows a message by activating root and setting its text; hiding deactivates root.
 */
using TMPro;
using UnityEngine;

public class NotificationView : MonoBehaviour
{
    public GameObject root;
    public TextMeshProUGUI text;

    public void Show(string message)
    {
        root.SetActive(true);
        text.text = message;
    }

    public void Hide()
    {
        root.SetActive(false);
    }
}
