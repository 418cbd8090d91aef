/*
 * One row of the tour creation list, bound to a single TourStop: its controls edit that stop's
 * era, title, active flag and location, and pass delete, reorder, audio and teleport requests on
 * to TourCreationMenu.Instance. Era values are shown by their Description attribute, and two
 * static helpers convert between value and text; the dropdown is matched to stops by that text
 * rather than by index. Awake fills the dropdown and wires listeners, Setup then fills the row
 * from a stop without triggering a time change, and setting a location goes through a confirm step
 * that swaps the button menu for a confirm menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TourCreationMenuEntry : MonoBehaviour
{
    [Header("UI Element Assignments")]
    [SerializeField]
    TMP_Dropdown eraDropdown;
    [SerializeField]
    Button goToEraButton;
    [SerializeField]
    Button deleteButton;
    [SerializeField]
    Button upButton;
    [SerializeField]
    Button downButton;
    [SerializeField]
    Button teleportButton;
    [SerializeField]
    Button setLocationButton;
    [SerializeField]
    Button audioButton;
    [SerializeField]
    TMP_InputField titleInputField;
    [SerializeField]
    Toggle activeToggle;
    [SerializeField]
    GameObject buttonMenu;
    [SerializeField]
    GameObject confirmMenu;
    [SerializeField]
    Button confirmSetLocationButton;
    [SerializeField]
    Button cancelSetLocationButton;
    [Header("Background Colors")]
    [SerializeField]
    Color currentEntryColor;
    [SerializeField]
    Color notCurrentEntryColor;
    [HideInInspector]
    public TourStop tourStop;
    /// <summary>
    /// Fetched in Start; SetCurrent uses it, so calling SetCurrent before Start would find it null.
    /// </summary>
    Image img;

    /// <summary>
    /// Handling UI naming of Era enum values.
    /// </summary>
    /// <param name="eraValue"></param> Value from Era enum
    /// <returns></returns> Description attribute from Era enum value
    public static string GetEraDescription(Era eraValue)
    {
        // Finds the public static field whose value equals eraValue; Single requires exactly one
        // such field and throws when none or several enum names share the value.
        FieldInfo fieldInfo = eraValue.GetType().GetFields(BindingFlags.Static | BindingFlags.Public).Single(x => x.GetValue(null).Equals(eraValue));

        System.ComponentModel.DescriptionAttribute attribute = (System.ComponentModel.DescriptionAttribute)Attribute.GetCustomAttribute(fieldInfo, typeof(System.ComponentModel.DescriptionAttribute));
        // Without a Description attribute the enum name is shown instead.
        return attribute == null ? eraValue.ToString() : attribute.Description;
    }

    /// <summary>
    /// Handling UI naming of Era enum values.
    /// </summary>
    /// <param name="eraDescription"></param> Description attribute from Era enum value
    /// <returns></returns> Value from Era enum
    public static Era GetEraValue(string eraDescription)
    {
        // Tries each Era in declaration order and returns the first whose shown text matches; an
        // unmatched string yields default(Era), the value whose underlying number is zero.
        return Enum.GetValues(typeof(Era)).Cast<Era>().FirstOrDefault(eraValue => GetEraDescription(eraValue) == eraDescription);
    }

    /// <summary>
    /// Handling of UI color of entry reflecting whether the entry is the current entry.
    /// </summary>
    /// <param name="isCurrent"></param> Whether entry is current TourStop
    public void SetCurrent(bool isCurrent)
    {
        img.color = isCurrent ? currentEntryColor : notCurrentEntryColor;
    }

    void Awake()
    {
        List<TMP_Dropdown.OptionData> dropdownOptions = new List<TMP_Dropdown.OptionData>();
        // Options follow Enum.GetValues order, but option text, not position, is what maps a
        // choice back to an Era.
        foreach (Era eraValue in Enum.GetValues(typeof(Era)))
        {
            TMP_Dropdown.OptionData newOption = new TMP_Dropdown.OptionData(GetEraDescription(eraValue));
            dropdownOptions.Add(newOption);
        }
        eraDropdown.AddOptions(dropdownOptions);
        eraDropdown.onValueChanged.AddListener(ChangeTourStopEra);
        goToEraButton.onClick.AddListener(GoToTourStopEra);
        deleteButton.onClick.AddListener(DeleteTourStop);
        upButton.onClick.AddListener(MoveTourStopAhead);
        downButton.onClick.AddListener(MoveTourStopBehind);
        audioButton.onClick.AddListener(RecordTourStopAudio);
        teleportButton.onClick.AddListener(GoToTourStop);
        setLocationButton.onClick.AddListener(SetTourStopLocation);
        titleInputField.onEndEdit.AddListener(SetTourStopTitle);
        activeToggle.onValueChanged.AddListener(ChangeTourStopActive);
        cancelSetLocationButton.onClick.AddListener(CancelSetTourStopLocation);
        confirmSetLocationButton.onClick.AddListener(ConfirmSetTourStopLocation);
    }

    void Start()
    {
        img = GetComponent<Image>();
        // img is fetched just before this, so SetCurrent can run from here on.
        TourCreationMenu.Instance.ChangeCurrentEntry(this);
    }

    public void Setup(TourStop ts)
    {
        tourStop = ts;
        // Picks the option whose text equals the stop's era description; if none matches, the
        // dropdown keeps its previous value.
        for (int i = 0; i < eraDropdown.options.Count; i++)
        {
            if (GetEraDescription(ts.era) == eraDropdown.options[i].text)
            {
                // Shown without raising onValueChanged, so building the menu does not change the
                // time.
                eraDropdown.SetValueWithoutNotify(i);
                break;
            }
        }
        titleInputField.text = ts.title;
        // Setting isOn here can raise onValueChanged, which writes the same value back to the
        // stop.
        activeToggle.isOn = ts.active;
    }

    void ChangeTourStopEra(int i)
    {
        // Resolves the era from the option text and applies it both to the stop and to the scene's
        // time.
        Era era = GetEraValue(eraDropdown.options[i].text);
        tourStop.era = era;
        TimelineManager.ChangeTime(era);
    }

    void GoToTourStopEra()
    {
        TimelineManager.ChangeTime(tourStop.era);
    }

    void DeleteTourStop()
    {
        TourCreationMenu.Instance.DeleteTourStop(tourStop);
    }

    void MoveTourStopAhead()
    {
        TourCreationMenu.Instance.MoveTourStopAhead(tourStop);
    }

    void MoveTourStopBehind()
    {
        TourCreationMenu.Instance.MoveTourStopBehind(tourStop);
    }

    void RecordTourStopAudio()
    {
        TourCreationMenu.Instance.RecordTourStopAudio(tourStop);
    }

    void GoToTourStop()
    {
        TourCreationMenu.Instance.ChangeCurrentEntry(this);
        TourManager.GoToTourStop(tourStop);
    }

    void SetTourStopLocation()
    {
        // Only switches menus; the location is taken in ConfirmSetTourStopLocation, and cancel
        // restores the buttons with nothing changed.
        buttonMenu.SetActive(false);
        confirmMenu.SetActive(true);
    }

    void ConfirmSetTourStopLocation()
    {
        TourCreationMenu.Instance.ChangeCurrentEntry(this);
        TourCreationMenu.Instance.SetTourStopLocation(tourStop);
        // Along with the location, the stop stores the era and uncertainty view in force at
        // confirm time.
        tourStop.era = (Era)TimelineManager.CurrentEra;
        // The row's dropdown shows the era just taken, without raising a change of time.
        eraDropdown.SetValueWithoutNotify(eraDropdown.options.FindIndex(o => o.text == GetEraDescription(tourStop.era)));
        tourStop.uncertaintyType = UncertaintyViewManager.current;
        buttonMenu.SetActive(true);
        confirmMenu.SetActive(false);
    }

    void CancelSetTourStopLocation()
    {
        buttonMenu.SetActive(true);
        confirmMenu.SetActive(false);
    }

    public void SetTourStopTitle(string title)
    {
        // Runs on end of edit, not per keystroke, so the stop's title changes once editing
        // finishes.
        tourStop.title = title;
    }

    public void ChangeTourStopActive(bool isOn)
    {
        tourStop.active = isOn;
    }

    public void RemoveListeners()
    {
        // Clears the listeners added in Awake for every control except eraDropdown and
        // goToEraButton.
        deleteButton.onClick.RemoveAllListeners();
        upButton.onClick.RemoveAllListeners();
        downButton.onClick.RemoveAllListeners();
        audioButton.onClick.RemoveAllListeners();
        teleportButton.onClick.RemoveAllListeners();
        setLocationButton.onClick.RemoveAllListeners();
        titleInputField.onEndEdit.RemoveAllListeners();
        activeToggle.onValueChanged.RemoveAllListeners();
        cancelSetLocationButton.onClick.RemoveAllListeners();
        confirmSetLocationButton.onClick.RemoveAllListeners();
    }

    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        // Builds one "label: value" line per field, each ending in a space and newline; narration
        // is reported only as Yes or No.
        sb.Append(string.Format("{0}: {1} \n", "Position", tourStop.transform.position.ToString()));
        sb.Append(string.Format("{0}: {1} \n", "Era", tourStop.era));
        sb.Append(string.Format("{0}: {1} \n", "Uncertainty", tourStop.uncertaintyType));
        sb.Append(string.Format("{0}: {1} \n", "Narration?", tourStop.narration != null ? "Yes" : "No"));
        return sb.ToString();
    }
}
