/*
 * Desktop toolbar. It cycles the uncertainty view, switches the color effect, returns to the
 * intro, and quits. Uncertainty changes go out through Actions.onSetUncertainty. This handler also
 * listens to that event, so its button sprite and counter update from the same event that every
 * other listener receives. Button and event hooks are set in OnEnable and removed in OnDisable.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Events;

public class ToolbarHandler : MonoBehaviour
{
    /// <summary>
    /// The first instance to wake claims this. A later duplicate destroys its own component.
    /// </summary>
    public static ToolbarHandler Instance;
    public Button cycleUncertaintyButton;
    public Sprite uncertaintyNoneSprite;
    public Sprite uncertaintyMaterialSprite;
    public Sprite uncertaintyPositionSprite;

    public Toggle colorToggle;
    public Sprite colorToggleOnSprite;
    public Sprite colorToggleOffSprite;

    public Button introButton;
    public Button exitButton;

    PostProcessingHandler pph;
    /// <summary>
    /// Holds the last uncertainty type as an int from 0 to 2. CycleUncertaintyView steps from it,
    /// and SetUncertaintyButton overwrites it.
    /// </summary>
    int uncertaintyType = 0;

    private void OnEnable()
    {
        cycleUncertaintyButton.onClick.AddListener(CycleUncertaintyView);
        colorToggle.onValueChanged.AddListener(ToggleColor); 
        introButton.onClick.AddListener(GoToIntroScene);
        exitButton.onClick.AddListener(Exit);

        Actions.onSetUncertainty += SetUncertaintyButton;
        // Changes made while this menu was off were not heard, so it takes the current view.
        SetUncertaintyButton(UncertaintyViewManager.current);
    }

    private void OnDisable()
    {
        cycleUncertaintyButton.onClick.RemoveListener(CycleUncertaintyView);
        colorToggle.onValueChanged.RemoveListener(ToggleColor);
        introButton.onClick.RemoveListener(GoToIntroScene);
        exitButton.onClick.RemoveListener(Exit);

        Actions.onSetUncertainty -= SetUncertaintyButton;
    }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(this);
        }
        pph = FindObjectOfType<PostProcessingHandler>();
    }

    /// <summary>
    /// Steps 0 → 1 → 2 → 0. The event also calls SetUncertaintyButton here and in any VR options
    /// menu that is enabled, so they keep the same value.
    /// </summary>
    void CycleUncertaintyView()
    {
        uncertaintyType++;
        //go back to no uncertainty if we are at the end
        if(uncertaintyType == 3)
        {
            uncertaintyType = 0;
        }

        Actions.onSetUncertainty?.Invoke((UncertaintyType)uncertaintyType);

        // The enum value's name goes into the message, which replaces any notification already
        // showing, for 4 seconds.
        NotificationManager.Instance.NotifyReplace("Now viewing uncertainty type: " + (UncertaintyType)uncertaintyType + ".", 4f);

    }

    void SetUncertaintyButton(UncertaintyType ut)
    {
        uncertaintyType = (int)ut;

        // A value outside 0–2 leaves the sprite as it was.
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
        // The color setting goes to the PostProcessingHandler found in Awake, and the toggle
        // sprite follows the same value.
        pph.SetColor(on);
        colorToggle.image.sprite = on ? colorToggleOnSprite : colorToggleOffSprite;
    }

    public void GoToIntroScene()
    {
        VRToggler.Instance.ExitToIntro();
    }

    public void Exit()
    {
        NotificationManager.Instance.NotifyReplace("Quitting the Virtual Basilica...", 4f);
        // Application.Quit does nothing in the editor, so there only the notification appears.
        Application.Quit();
    }


}
