using UnityEngine;
using UnityEngine.UI;

public class MapButtonHandler : MonoBehaviour
{
    public Button recenterButton;

    void Awake()
    {

    }
    // Start is called before the first frame update
    void Start()
    {
        // Subscribed once in Start and never removed.
        recenterButton.onClick.AddListener(Recenter);
    }

    void Recenter()
    {
        // Recentring hands the map back to following the player.
        MapManager.SetManualOverride(false);
        MapManager.Recenter();
    }
}
