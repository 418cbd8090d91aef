using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

/// <summary>
/// Waits waitTime seconds after the pointer enters, then shows the tip through the desktop, head or
/// controller tooltip manager.
/// </summary>
public class TooltipSubject : MonoBehaviour,
    IPointerEnterHandler, IPointerExitHandler
{
    //Text to display in tooltip
    [Tooltip("Text to display in tooltip")]
    [SerializeField]
    private string tip;

    //Alternative tip to display. When assigned, use the ToString method of this component instead of the text above
    [Tooltip("Optionally use the ToString method of a selected component as tip")]
    [SerializeField]
    private MonoBehaviour componentToStringTip;

    //Time between beginning hover and tooltip displaying
    [Tooltip("Time between beginning hover and tooltip display")]
    [SerializeField]
    private float waitTime = 0.5f;

    [Tooltip("For VR tooltips, choose whether the tooltip should appear in front of the head or above the controller")]
    [SerializeField]
    private bool isVRControllerTooltip;

    //Function called by tooltip logic to determine whether the tooltip message should be retrieved from the ToString method of a component or from the 'tip' field
    private string GetMessage()
    {
        // A component that is set takes precedence over the text field.
        if (componentToStringTip != null)
            return componentToStringTip.ToString();

        return tip;
    }

    //Function called by pointer events while in desktop mode
    public void OnPointerEnter(PointerEventData eventData)
    {
        //Stop listening for another hover event while one is active
        StopAllCoroutines();

        //Begin waiting for pointer to hover over game object
        StartCoroutine(VRToggler.InVR ? StartVRTimer() : StartDesktopTimer());
    }

    //Function called by pointer events when the pointer leaves the object
    public void OnPointerExit(PointerEventData eventData)
    {
        //Stop listening for another hover event while one is active
        StopAllCoroutines();

        //In VR mode, hide the controller or head tooltip; otherwise use desktop tooltip logic
        if(VRToggler.InVR)
        {
            if (isVRControllerTooltip) VRControllerTooltipManager.Instance.HideTooltip();

            else VRTooltipManager.Instance.HideTooltip();
        }
        else TooltipManager.OnHoverEnd();
            
    }

    //Coroutine to wait before a tooltip should display in desktop mode
    IEnumerator StartDesktopTimer()
    {
        yield return new WaitForSeconds(waitTime);
        // The mouse position is read when the tip appears, not when the pointer entered.
        TooltipManager.OnHoverStart(GetMessage(), Mouse.current.position.ReadValue());
    }

    //Coroutine to wait before a tooltip should display in VR mode
    IEnumerator StartVRTimer()
    {
        yield return new WaitForSeconds(waitTime);

        if (isVRControllerTooltip) VRControllerTooltipManager.Instance.ShowTooltip(GetMessage());
        
        else VRTooltipManager.Instance.ShowTooltip(GetMessage());
    }
}
