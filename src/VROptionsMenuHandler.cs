/*
 * VR version of the toolbar's options. It cycles the uncertainty view, switches the color effect,
 * and returns to the intro, and it adds text labels for the current settings. Uncertainty changes
 * go out through Actions.onSetUncertainty. This menu listens to that event too, so it keeps its
 * counter, sprite and label in step with the desktop toolbar. Hooks are added on enable and
 * removed on disable.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Events;

public class VROptionsMenuHandler : MonoBehaviour
{
    public Button cycleUncertaintyButton;
    public Sprite uncertaintyNoneSprite;
    public Sprite uncertaintyMaterialSprite;
    public Sprite uncertaintyPositionSprite;
    public TextMeshProUGUI cycleUncertaintyText;

    public Toggle colorToggle;
    public Sprite colorToggleOnSprite;
    public Sprite colorToggleOffSprite;
    public TextMeshProUGUI colorText;

    public Button introButton;

    PostProcessingHandler pph;

    /// <summary>
    /// Uncertainty type from 0 to 2, the same as in the toolbar. It is overwritten from every
    /// onSetUncertainty event.
    /// </summary>
    int uncertaintyType = 0;

    private void OnEnable()
    {
        cycleUncertaintyButton.onClick.AddListener(CycleUncertaintyView);
        colorToggle.onValueChanged.AddListener(ToggleColor);
        introButton.onClick.AddListener(GoToIntroScene);

        Actions.onSetUncertainty += SetUncertaintyButton;
        // Changes made while this menu was off were not heard, so it takes the current view.
        SetUncertaintyButton(UncertaintyViewManager.current);
    }

    private void OnDisable()
    {
        cycleUncertaintyButton.onClick.RemoveListener(CycleUncertaintyView);
        colorToggle.onValueChanged.RemoveListener(ToggleColor);
        introButton.onClick.RemoveListener(GoToIntroScene);

        Actions.onSetUncertainty -= SetUncertaintyButton;
    }

    private void Awake()
    {
        // Awake runs before the first OnEnable. OnEnable's SetUncertaintyButton call then replaces
        // the default sprite with the current view.
        pph = FindObjectOfType<PostProcessingHandler>();

        //button defaults to the null uncertainty settings
        cycleUncertaintyButton.image.sprite = uncertaintyNoneSprite;
    }

    /// <summary>
    /// Works like the toolbar's cycle, but shows no notification.
    /// </summary>
    void CycleUncertaintyView()
    {
        uncertaintyType++;
        //go back to no uncertainty if we are at the end
        if (uncertaintyType == 3)
        {
            uncertaintyType = 0;
        }

        Actions.onSetUncertainty?.Invoke((UncertaintyType)uncertaintyType);

    }

    void SetUncertaintyButton(UncertaintyType ut)
    {
        uncertaintyType = (int)ut;

        // The label uses the enum name. A value with no name shows as its number, and the sprite
        // then stays unchanged.
        string typeName = ut.ToString();
        cycleUncertaintyText.text = "Uncertainty Mode:\n" + typeName;

        switch (uncertaintyType)
        {
            case 0:
                //null uncertainty
                cycleUncertaintyButton.image.sprite = uncertaintyNoneSprite;
                break;
            case 1:
                //material uncertainty
                cycleUncertaintyButton.image.sprite = uncertaintyMaterialSprite;
                break;
            case 2:
                //position uncertainty
                cycleUncertaintyButton.image.sprite = uncertaintyPositionSprite;
                break;
        }
    }

    void ToggleColor(bool on)
    {
        pph.SetColor(on);
        colorToggle.image.sprite = on ? colorToggleOnSprite : colorToggleOffSprite;
        // The label text, the toggle sprite and the color effect all come from the same on value.
        colorText.text = "Color: " + (on ? "On" : "Off");
    }

    public void GoToIntroScene()
    {
        VRToggler.Instance.ExitToIntro();
    }
}
