/*
 * Displays the current tour stop's text and drives play/pause and restart buttons for tour
 * narration. TourManager stop changes update the text. The play/pause sprite follows
 * TourAudioManager's toggle event and the result of a restart. Button and event hooks are added on
 * enable and removed on disable.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Events;
using UnityEngine.UI;

//simplified version of TourMenu for exhibition mode
public class ExhibitionMenu : MonoBehaviour
{
    /// <summary>
    /// Uses the first TextMeshProUGUI among the children, found in Awake.
    /// </summary>
    TextMeshProUGUI textArea;
    [SerializeField] Button toggleAudioButton;
    [SerializeField] Button restartAudioButton;
    Image toggleAudioButtonImage;
    [SerializeField] Sprite playGraphic;
    [SerializeField] Sprite pauseGraphic;


    private void OnEnable()
    {
        TourManager.onTourStopChanged += OnTourStopChanged;
        toggleAudioButton.onClick.AddListener(ToggleAudio);
        restartAudioButton.onClick.AddListener(RestartAudio);
        TourAudioManager.onAudioToggled += OnAudioToggled;
    }

    private void OnDisable()
    {
        TourManager.onTourStopChanged -= OnTourStopChanged;
        // RemoveAllListeners clears every runtime listener on these buttons, not only the ones
        // added here. Listeners set in the inspector stay.
        toggleAudioButton.onClick.RemoveAllListeners();
        restartAudioButton.onClick.RemoveAllListeners();
        TourAudioManager.onAudioToggled -= OnAudioToggled;
    }

    private void Awake()
    {
        textArea = GetComponentInChildren<TextMeshProUGUI>();
        toggleAudioButtonImage = toggleAudioButton.GetComponent<Image>();
        // Shows the play sprite until an audio event or a restart says otherwise.
        toggleAudioButtonImage.sprite = playGraphic;
    }
    void OnTourStopChanged(TourStop ts)
    {
        textArea.text = ts.ToString();
        // With autoplay off, each new stop resets the button to the play sprite. With autoplay on,
        // the sprite is left to OnAudioToggled.
        if(!TourAudioManager.autoPlayAudio)
        {
            toggleAudioButtonImage.sprite = playGraphic;
        }
    }

    public void ToggleAudio()
    {
        TourAudioManager.ToggleAudio();
    }
    public void RestartAudio()
    {
        // RestartAudio returns whether narration is playing, and that chooses the sprite.
        bool playing = TourAudioManager.RestartAudio();
        toggleAudioButtonImage.sprite = playing ? pauseGraphic : playGraphic;
    }

    void OnAudioToggled(bool playing)
    {
        toggleAudioButtonImage.sprite = playing ? pauseGraphic : playGraphic;
    }


}
