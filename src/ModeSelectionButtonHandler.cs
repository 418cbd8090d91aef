/*
 * A UI button's integer becomes a GameMode and goes through CentralHandler, which raises the
 * mode-change event.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Events;

public class ModeSelectionButtonHandler : MonoBehaviour
{
    public TextMeshProUGUI textBox;

    public void SetMode(int i)
    {
        CentralHandler.Instance.SetAndChangeMode((GameMode)i);
    }
}
