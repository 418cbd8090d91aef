using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This component is attached to the Audio Creation Menu to control
/// recording and playing back narration
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class AudioCreationMenu : MonoBehaviour
{
    // singleton instance of this class
    public static AudioCreationMenu Instance { get; private set; }

    // the parent Tour Creation Menu
    [SerializeField] private TourCreationMenu tcm;

    /// <summary>
    /// maxClipLength caps each recording. It sizes the clip Microphone.Start allocates and is the
    /// slider maximum while recording, e.g. 300 shows as "5:00".
    /// </summary>
    [Header("Settings")]
    // the maximum length of a recorded AudioClip
    [Tooltip("The maximum length of a recorded AudioClip in seconds")]
    [SerializeField] private int maxClipLength = 300;
    // default playback text for the text version of the playback slider
    [SerializeField] private string defaultPlaybackTimeText = "#:##";
    // default text for title of the menu when nothing is going on.
    [SerializeField] private string defaultTitleText = "Record Narration";
    // the name of the microphone device used
    private string mic = "";
    
    // The TourStop that is currently being considered
    [HideInInspector] public TourStop ts;
    
    [Header("UI Element Assignments")]
    // reference to button to start/stop recording
    [SerializeField] private Button startStopRecordingButton;
    // reference to button to pause/play playback
    [SerializeField] private Button playPausePlaybackButton;
    // reference to button to save the current recording and quit
    [SerializeField] private Button saveAndQuitButton;
    // reference to button to quit and discard the current recording
    [SerializeField] private Button quitWithoutSavingButton;
    // reference to button to delete the existing clip and quite
    [SerializeField] private Button deleteAndQuitButton;
    // reference to slider that helps to visualize playback time
    [SerializeField] private Slider playbackSlider;
    // reference to text that prints the current playback time
    [SerializeField] private TMP_Text currentPlaybackTimeText;
    // reference to text that prints the total playback time
    [SerializeField] private TMP_Text totalPlaybackTimeText;
    // reference to text used to display the title
    [SerializeField] private TMP_Text title;
    
    [Header("Button Swappable Images")]
    // a playback icon
    [SerializeField] private Sprite playPlaybackGraphic;
    // a pause icon
    [SerializeField] private Sprite pausePlaybackGraphic;
    // a start record icon
    [SerializeField] private Sprite startRecordingGraphic;
    // a stop record icon
    [SerializeField] private Sprite stopRecordingGraphic;
    
    // the image of the button used for playback
    private Image playPausePlaybackImage;
    // the image of the button used for recording
    private Image startStopRecordingImage;

    // the current clip that is being recorded or played
    private AudioClip currentTake;
    // the audio source of this GameObject
    private AudioSource audioSource;
    // when the clip being recording starts
    private float clipStartTime;

    /// <summary>
    /// Perform singleton setup and obtain components.
    /// </summary>
    private void Awake()
    {
        // If an instance already exists, destroy this instance
        if (Instance != null && Instance != this)
        {
            // There is no return here, so the component lookups below also run on a duplicate that
            // is being destroyed.
            Destroy(gameObject);
        }
        else
        {
            // Otherwise, set this instance as the singleton
            Instance = this;
        }
        
        // get components
        playPausePlaybackImage = playPausePlaybackButton.gameObject.GetComponent<Image>();
        startStopRecordingImage = startStopRecordingButton.gameObject.GetComponent<Image>();
        audioSource = gameObject.GetComponent<AudioSource>();
    }
    
    /// <summary>
    /// Updates the UI every tick.
    /// </summary>
    private void Update()
    {
        // The whole UI is polled every frame rather than driven by events, so a change in
        // recording or playback state shows on the next frame.
        ResetUI();
    }

    /// <summary>
    /// Adds listeners and displays warning if there are no devices.
    /// </summary>
    private void OnEnable()
    {
        // check for microphone
        if (Microphone.devices.Length == 0)
        {
            Debug.LogError("AudioCreationMenu: no available microphones");
        }
        else
        {
            Debug.Log(string.Format("AudioCreationMenu: detected audio devices '{0}'", string.Join(", ", Microphone.devices)));
        }
        
        // the current recording is set to the one of the TourStop, if set.
        if (ts != null)
        {
            // ts must be assigned before the menu is activated, since this is where its narration
            // is loaded. With no TourStop set, currentTake keeps its previous value, which Quit
            // leaves null.
            currentTake = ts.narration;
        }

        title.text = defaultTitleText;

        // Paired with RemoveListeners in OnDisable, so repeated activations do not stack button
        // listeners.
        AddListeners();
    }

    /// <summary>
    /// When disabled, remove all listeners.
    /// </summary>
    private void OnDisable()
    {
        RemoveListeners();
    }

    /// <summary>
    /// Add listeners to buttons.
    /// </summary>
    private void AddListeners()
    {
        startStopRecordingButton.onClick.AddListener(StartStopRecording);
        playPausePlaybackButton.onClick.AddListener(PlayPausePlayback);
        saveAndQuitButton.onClick.AddListener(SaveAndQuit);
        quitWithoutSavingButton.onClick.AddListener(Quit);
        deleteAndQuitButton.onClick.AddListener(Delete);
    }

    /// <summary>
    /// Deletes the narration on the current TourStop and quits.
    /// </summary>
    private void Delete()
    {
        if (ts != null)
        {
            // Clears the narration at once. Unlike SaveAndQuit, this happens even when nothing was
            // recorded.
            ts.narration = null;
        }
        Quit();
    }
    
    /// <summary>
    /// Quits the Audio Creation Menu.
    /// </summary>
    private void Quit()
    {
        // clear target TourStop
        this.ts = null;
        // clear audio handling variables
        this.currentTake = null;
        // Playback stops and the microphone is released before leaving, so nothing keeps recording
        // behind the parent menu.
        this.audioSource.Stop();
        this.audioSource.clip = null;
        if (Microphone.IsRecording(mic))
        {
            Microphone.End(mic);
        }
        // return to parent window
        tcm.gameObject.SetActive(true);
        // Deactivating runs OnDisable, which strips the button listeners until the next
        // activation.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Saves the current recording to the target TourStop and quits.
    /// </summary>
    private void SaveAndQuit()
    {
        // A missing take leaves the stop's existing narration unchanged; only Delete clears it.
        if (currentTake != null && ts != null)
        {
            ts.narration = currentTake;
        }
        
        Quit();
    }

    /// <summary>
    /// Start a new recording if not currently recording
    /// Stop the current recording if currently recording
    /// </summary>
    private void StartStopRecording()
    {
        title.text = defaultTitleText;
        // With loop false the device stops by itself after maxClipLength seconds. IsRecording is
        // then false, and the next press starts a new take instead of trimming this one.
        if (Microphone.IsRecording(mic))
        {
            // get meta-data to create a new clip
            int clipEndPos = Microphone.GetPosition(mic);
            // The microphone clip is always maxClipLength seconds long; only the first clipEndPos
            // sample frames hold the recording.
            float[] audioData = new float[currentTake.samples * currentTake.channels];
            currentTake.GetData(audioData, 0);
            // Sample arrays count every channel, hence the multiply. Example: 10 s mono at 44100
            // Hz gives clipEndPos 441000, so 441000 of the 13,230,000 values in a 300 s buffer are
            // kept.
            float[] samples = new float[clipEndPos * currentTake.channels];
            // The position was read above while the device was still running.
            Microphone.End(mic);
            for (int i = 0; i < samples.Length; i++) { samples[i] = audioData[i]; }
            // Name, channel count and frequency match the source, so the trimmed clip plays at the
            // recorded speed. Stream false keeps the data in memory for SetData.
            AudioClip clip = AudioClip.Create(currentTake.name, clipEndPos, currentTake.channels, currentTake.frequency, false);
            clip.SetData(samples, 0);
            currentTake = clip;
        }
        else
        {
            // keep track of the start time, so that can be used in the playback bar
            clipStartTime = Time.time;
            // set the frequency to be the highest possible value
            Microphone.GetDeviceCaps(mic, out _, out int maxFrequency);
            // A maximum of zero means the device takes any frequency.
            if (maxFrequency == 0)
            {
                maxFrequency = 44100;
            }
            // An empty device name selects the default microphone. Loop false ends the take at
            // maxClipLength seconds rather than wrapping over earlier audio.
            currentTake = Microphone.Start(mic, false, maxClipLength, maxFrequency);
            // warn user if mic seems wrong
            if (currentTake == null)
            {
                string errorText =
                    "Your microphone is incompatible. " + 
                    "Please set another default microphone in your system settings and try again.";
                Debug.Log(errorText);
                // currentTake stays null, so ResetUI keeps playback disabled.
                title.text = errorText;
            }
        }
    }

    /// <summary>
    /// Play the current saved clip if not currently playing
    /// Stop the current saved clip if currently playing
    /// </summary>
    private void PlayPausePlayback()
    {
        if (audioSource != null && currentTake != null)
        {
            // set audiosource clip if does not already exist
            if (audioSource.clip != currentTake)
            {
                // Reassigned only when the take has changed, e.g. after a new recording.
                audioSource.clip = currentTake;
            }
            // pause if playing
            if (audioSource.isPlaying)
            {
                audioSource.Pause();
            }
            // if never started, start
            else if (audioSource.time == 0)
            {
                // A time of 0 is treated as a fresh start, so the slider is moved back to the
                // beginning with it.
                playbackSlider.value = 0;
                audioSource.Play();
            }
            // resume from previous time
            else
            {
                // Any other position resumes where Pause left off or where the slider was dragged;
                // UnPause does nothing on a stopped source, which is played from its time instead.
                audioSource.UnPause();
                if (!audioSource.isPlaying)
                {
                    audioSource.Play();
                }
            }
        }
    }

    /// <summary>
    /// Sets the playback time to the given time.
    /// Used whenever the slider is dragged to a new playback time
    /// </summary>
    /// <param name="time">The time to playback at</param>
    private void SetPlaybackTime(float time)
    {
        // A new take is on the source only once it is first played.
        if (audioSource.clip != currentTake)
        {
            audioSource.clip = currentTake;
        }
        // bug fix: if this is set equal to the clip length, then only the background music plays
        if (time >= audioSource.clip.length)
        {
            // A slider dragged to its maximum equals the clip length, so seeking there rewinds
            // instead. Example: a 12.5 s clip and a value of 12.5 play from 0:00.
            audioSource.time = 0;
        }
        else
        {
            audioSource.time = time;
        }
    }
    
    
    /// <summary>
    /// Remove ALL listeners from ALL Sliders and Buttons.
    /// </summary>
    public void RemoveListeners()
    {
        startStopRecordingButton.onClick.RemoveAllListeners();
        playPausePlaybackButton.onClick.RemoveAllListeners();
        saveAndQuitButton.onClick.RemoveAllListeners();
        quitWithoutSavingButton.onClick.RemoveAllListeners();
        deleteAndQuitButton.onClick.RemoveAllListeners();
        // The slider listener is removed here as well as by ResetUI while playing; the seek-mode
        // flag goes with it, so ResetUI attaches the listener again on the next activation.
        playbackSlider.onValueChanged.RemoveAllListeners();
        playbackSlider.interactable = false;
    }

    /// <summary>
    /// Resets all of the relevant UI elements on the menu.
    /// This handles what buttons are interactable, what they look like, and how sliders behave.
    /// </summary>
    private void ResetUI()
    {
        // if recording
        if (Microphone.IsRecording(mic))
        {
            // change image
            startStopRecordingImage.sprite = stopRecordingGraphic;
            // the playback slider is just a... recording slider, if you will... 
            // when it is just recording, it cannot be interacted with
            float durationSoFar = Time.time - clipStartTime;
            // The seek listener goes with the seek mode, so moving the slider below does not seek.
            playbackSlider.onValueChanged.RemoveAllListeners();
            playbackSlider.maxValue = maxClipLength;
            // Elapsed time comes from Time.time, not the microphone position, so it follows scaled
            // game time. Example: 75 s after the start the text reads "1:15".
            playbackSlider.value = durationSoFar;
            // Seeking is impossible mid-recording, so the slider only displays progress.
            playbackSlider.interactable = false;
            // anything playback related cannot be shown
            currentPlaybackTimeText.text = FormatTime(durationSoFar);
            totalPlaybackTimeText.text = FormatTime(maxClipLength);
        }
        else
        {
            // stop record -> start record
            startStopRecordingImage.sprite = startRecordingGraphic;
            // if a clip hasn't been recorded, should not be able to start playback
            if (currentTake == null)
            {
                // playback slider will not look anything like a real playback slider
                playbackSlider.value = 0;
                // With no take there is nothing to play or seek.
                playbackSlider.interactable = false;
                // playback text will not show any times
                currentPlaybackTimeText.text = defaultPlaybackTimeText;
                totalPlaybackTimeText.text = defaultPlaybackTimeText;
                // cannot use the playback button
                playPausePlaybackButton.interactable = false;
                // show will show a playback image
                playPausePlaybackImage.sprite = playPlaybackGraphic;
            }
            else
            {
                // the slider can show actual values
                if (playbackSlider.maxValue != currentTake.length)
                {
                    // Assigned only when it differs, so the maximum is not rewritten every frame.
                    playbackSlider.maxValue = currentTake.length;
                }
                // show actual playback times
                currentPlaybackTimeText.text = FormatTime(audioSource.time);
                // Below, interactable doubles as the seek-mode flag. While playing, the
                // SetPlaybackTime listener is removed before the slider is moved each frame,
                // because every value change would otherwise seek the audio. When stopped, the
                // value is set before the listener is attached for the same reason.
                totalPlaybackTimeText.text = FormatTime(currentTake.length);
                // the playback button can be used
                playPausePlaybackButton.interactable = true;
                // the slider may need to reflect the current playback time
                if (audioSource.isPlaying)
                {
                    // if I was interacting with the slider, but now should not be able to
                    if (playbackSlider.interactable)
                    {
                        // disable interactions
                        playbackSlider.interactable = false;
                        // show stop playback icon
                        playPausePlaybackImage.sprite = pausePlaybackGraphic;
                        // unsubscribe to slider changes
                        playbackSlider.onValueChanged.RemoveAllListeners();
                    }
                    // move playback as needed
                    playbackSlider.value = audioSource.time;
                }
                // not playing
                else
                {
                    // show play playback icon
                    playPausePlaybackImage.sprite = playPlaybackGraphic;
                    // if I was not already interacting with the slider, should now be able to
                    if (!playbackSlider.interactable)
                    {
                        // move the slider to the current playback time, if not the beginning
                        playbackSlider.value = audioSource.time;
                        // enable interactions
                        playbackSlider.interactable = true;
                        // subscribe to changes
                        playbackSlider.onValueChanged.AddListener(SetPlaybackTime);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Used to print time using the format #M:##S
    /// </summary>
    /// <param name="time">The time to format</param>
    /// <returns>The same time, in the format of #M:##S</returns>
    private string FormatTime(float time)
    {
        int m = Mathf.FloorToInt(time / 60);
        int s = Mathf.FloorToInt(time % 60);
        // Minutes are not padded and there is no hour field: 125.7 s gives "2:05", and 3700 s
        // gives "61:40".
        return string.Format("{0:0}:{1:00}", m, s);
    }
}
