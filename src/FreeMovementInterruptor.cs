using UnityEngine;
using UnityEngine.EventSystems;

// Stop free movement while mouse hovers over a UI component.
public class FreeMovementInterruptor : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Only in Exploration mode, so hovering over UI in other modes never changes movement.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (CentralHandler.Mode == GameMode.Exploration)
        {
            Actions.onToggleFreeMovement?.Invoke(false);
            Debug.Log("Free movement off.");
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (CentralHandler.Mode == GameMode.Exploration)
        {
            Actions.onToggleFreeMovement?.Invoke(true);
            Debug.Log("Free movement on.");
        }
    }

    // When the annotation panel is closed, the mouse may stil hover over the panel, so turn the movement back on.
    public void Close()
    {
        if (CentralHandler.Mode == GameMode.Exploration)
        {
            Actions.onToggleFreeMovement?.Invoke(true);
            Debug.Log("Free movement on because annotation panel was closed.");
        }
    }
}
