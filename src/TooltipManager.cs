using System;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class TooltipManager : MonoBehaviour
{
    //Public variables
    public TextMeshProUGUI tipText;                             //Text field used by ShowTip/HideTip methods
    public RectTransform tipWindow;                             //RectTransform used by ShowTip/HideTip methods

    [Tooltip("Specifies the maximum allowed width of the tooltip pop-up, in pixels")]
    public int maxWidth = 250;

    //Static variables
    public static Action<string, Vector2> OnHoverStart;         //Delegate called by TooltipSubject during a desktop hover event
    public static Action OnHoverEnd;                            //Delegate called by TooltipSubject during a desktop hover-bend event

    private void Start()
    {
        HideTip();                      //If the script is called, make sure the tooltip is initially hidden
    }

    private void OnEnable()
    {
        OnHoverStart += ShowTip;        //Begin listening for a tooltip to start
        OnHoverEnd += HideTip;          //Begin listening for a tooltip to end
    }
    private void OnDisable()
    {
        OnHoverStart -= ShowTip;        //Stop listening for a tooltip to start
        OnHoverEnd -= HideTip;          //Stop listening for a tooltip to end
    }

    //Show the tooltip pop-up
    //NOTE: This function's scale/position logic assumes the application will be run at the specifed reference resolution
    private void ShowTip(string tip, Vector2 pos)
    {
        tipText.text = tip;

        //Width and height of the tooltip window
        float width = tipText.preferredWidth > maxWidth ? maxWidth : tipText.preferredWidth;
        float height = tipText.preferredHeight;
        tipWindow.sizeDelta = new Vector2(width, height);

        //X-coordinate, incremented by the width of the cursor. Prevents the tooltip window from going off-screen
        float x = pos.x + 20 + width < Screen.width ? pos.x + 20 : pos.x - width;

        //Y-coordinate, incremented by the height of the cursor. Prevents the tooltip window from going off-screen
        float y = pos.y - 10 - height > 0 ? pos.y - 10 : pos.y + height - 20;

        tipWindow.transform.position = new Vector2(x, y);
        tipWindow.gameObject.SetActive(true);       //Enable the tooltip window
    }

    //Hide the tooltip pop-up
    private void HideTip()
    {
        tipText.text = null;                        //Clear tooltip text
        tipWindow.gameObject.SetActive(false);      //Disable the tooltip window
    }
}
