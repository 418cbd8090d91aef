/*
 * Presents one tour as a row of the selection menu, bound to its tour by Setup, which fills the
 * title field and wires the buttons. Hardcoded tours lose their delete and share buttons and their
 * editable title, and the hardcode button exists only in the editor. Start hands the tour to
 * IntroSceneManager, and a finished title edit is saved at once through TourDataManager. Delete
 * passes the tour to the menu's confirmation question instead of deleting it directly.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SelectATourMenuEntry : MonoBehaviour
{
    [Header("UI Element Assignments")]
    [SerializeField] private Button deleteButton;
    [SerializeField] private Button hardcodeButton;
    [SerializeField] private Button shareButton;
    [SerializeField] private Button startButton;
    [SerializeField] private Sprite playButtonGraphic;
    [SerializeField] private Sprite editButtonGraphic;
    [SerializeField] private TMP_InputField titleField;

    public Tour t;


    public void Setup(Tour t)
    {
        this.t = t;

        titleField.text = t.title;
        titleField.onEndEdit.AddListener(EditTourTitle);

        startButton.onClick.AddListener(StartTour);

        // A hardcoded tour gets no share or delete listeners, and its title can't be edited.
        if (t.hardcoded)
        {
            deleteButton.gameObject.SetActive(false);
            shareButton.gameObject.SetActive(false);
            titleField.interactable = false;
        }
        else
        {
            shareButton.onClick.AddListener(ShareTour);
            deleteButton.onClick.AddListener(DeleteTour);
        }

        // In a built player the hardcode button is hidden, so HardcodeTour can only be reached in
        // the editor.
        if (Application.isEditor)
        {
            hardcodeButton.onClick.AddListener(HardcodeTour);
        }
        else
        {
            hardcodeButton.gameObject.SetActive(false);
        }

        // The start button shows the play graphic in Tour mode and the edit graphic in every other
        // mode.
        if (IntroSceneManager.Instance.modeNum == (int)GameMode.Tour)
        {
            startButton.image.sprite = playButtonGraphic;
        }
        else
        {
            startButton.image.sprite = editButtonGraphic;

        }


    }

    void DeleteTour()
    {
        // The confirmation panel is shown with this tour as deleteMe before the menu hides. Hiding
        // the menu runs its OnDisable, which destroys every entry, this one included.
        SelectATourMenu.Instance.dtq.gameObject.SetActive(true);
        SelectATourMenu.Instance.dtq.deleteMe = t;
        SelectATourMenu.Instance.gameObject.SetActive(false);

    }

    void HardcodeTour(){
        TourDataManager.Instance.HardcodeTour(t);
    }

    void ShareTour()
    {
        TourDataManager.Instance.ExportTour(t);
    }

    void StartTour()
    {
        IntroSceneManager.Instance.SetTour(t);
    }

    void EditTourTitle(string title)
    {
        // The title is saved when editing ends, not on each keystroke.
        t.title = title;
        TourDataManager.Instance.Save(t, null, false);
    }

    void OnDestroy()
    {
        // Listeners are removed when the entry is destroyed, which also happens each time the menu
        // closes.
        shareButton.onClick.RemoveAllListeners();
        deleteButton.onClick.RemoveAllListeners();
        startButton.onClick.RemoveAllListeners();
        titleField.onEndEdit.RemoveAllListeners();
    }
}
