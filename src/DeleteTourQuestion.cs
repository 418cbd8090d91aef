using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Confirmation panel for deleting a tour; both buttons lead back to the tour menu.
/// </summary>
public class DeleteTourQuestion : MonoBehaviour
{
    public static DeleteTourQuestion Instance { get; private set; }  // Singleton instance
    
    // The tour currently waiting for confirmation
    public Tour deleteMe;
    
    // The two buttons from the prefab
    [SerializeField] private Button keepButton;
    [SerializeField] private Button deleteButton;

    private void Awake()
    {
        // Singleton pattern implementation
        if (Instance != null && Instance != this)
        {
            // Listeners below are still added on this duplicate before it is removed.
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
        }

        // Setup button listeners
        keepButton.onClick.AddListener(KeepTour);
        deleteButton.onClick.AddListener(DeleteTour);
    }

    // Called when the user confirms they want to delete
    private void DeleteTour()
    {
        // Check needed to prevent crashing
        if (deleteMe != null)
        {
            // Delete the tour through the data manager
            TourDataManager.Instance.Delete(deleteMe);
        }

        // Return to tour selection
        KeepTour();
    }

    // Called when the user cancels deletion
    private void KeepTour()
    {
        // Cleared so a later confirm cannot delete a tour chosen earlier.
        deleteMe = null;
        // The menu must be shown before this panel hides itself.
        SelectATourMenu.Instance.gameObject.SetActive(true);
        this.gameObject.SetActive(false);
    }
    
    // Clean up to prevent memory leaks
    private void OnDestroy()
    {
        keepButton.onClick.RemoveAllListeners();
        deleteButton.onClick.RemoveAllListeners();
    }
}
