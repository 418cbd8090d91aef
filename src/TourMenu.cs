/*
 * Tour control panel: its buttons pass previous, next and audio commands to TourManager and
 * TourAudioManager, and tour events update the stop title and the play or pause sprite. The audio
 * toggle's sprite is set from the onAudioToggled event, while restart sets it from the value
 * RestartAudio returns.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

public class TourMenu : MonoBehaviour
{
    public TextMeshProUGUI tourStopTitleText;


    [SerializeField] private Button toggleAudioButton;

    private Image toggleAudioButtonImage;
    [SerializeField] private Sprite playGraphic;
    [SerializeField] private Sprite pauseGraphic;

    //----------------
    // ENABLE/DISABLE
    //----------------
    private void OnEnable()
    {
        TourManager.onTourStopChanged += OnTourStopChanged;
        TourManager.onLastTourStopFinished += OnLastTourStopFinished;
        TourAudioManager.onAudioToggled += OnAudioToggled;
    }

    private void OnDisable()
    {
        TourManager.onTourStopChanged -= OnTourStopChanged;
        TourManager.onLastTourStopFinished -= OnLastTourStopFinished;
        TourAudioManager.onAudioToggled -= OnAudioToggled;
    }

    //--------
    // AWAKE
    //--------
    private void Awake()
    {
        // The toggle button must carry an Image. The panel shows the play sprite until an audio
        // event or a restart changes it.
        toggleAudioButtonImage = toggleAudioButton.GetComponent<Image>();
        toggleAudioButtonImage.sprite = playGraphic;
    }

    //--------------
    // BUTTON CLICK
    //--------------
    public void Previous()
    {
        TourManager.ChangeTourStop(false);
    }

    public void Next()
    {
        TourManager.ChangeTourStop(true);
    }

    public void ToggleAudio()
    {
        TourAudioManager.ToggleAudio();
    }

    public void RestartAudio()
    {
        toggleAudioButtonImage.sprite = TourAudioManager.RestartAudio() ? pauseGraphic : playGraphic;
    }

    //--------------------
    // ON TOUR STOP EVENT
    //--------------------
    private void OnTourStopChanged(TourStop ts)
    {
        // TourStop.ToString gives the tour title in capitals, the stop title and its era on
        // separate lines.
        tourStopTitleText.text = ts.ToString();
    }

    //--------------------
    // ON AUDIO TOGGLED
    //--------------------
    private void OnAudioToggled(bool playing)
    {
        toggleAudioButtonImage.sprite = (playing) ? pauseGraphic : playGraphic;
    }

    //--------------------------
    // ON LAST TOUR STOP FINISHED
    //--------------------------
    private void OnLastTourStopFinished()
    {
        // The message is chosen by the VR state at the moment the last stop's narration ends.
        tourStopTitleText.text = VRToggler.InVR
            ? "Your tour is finished. Rotate your left controller to the right to find the main menu button."
            : "Your tour is finished. Return to the main menu to choose a new tour or a different game mode.";
    }
}
