/*
 * Sends clicks on this GameObject's Button to MapManager.Pan with the inspector-set direction.
 * Awake fetches the button before OnEnable subscribes.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapPanButton : MonoBehaviour
{
    public Vector2 direction;
    Button button;

    void Awake()
    {
        button = GetComponent<Button>();
    }

    void OnEnable()
    {
        button.onClick.AddListener(Pan);
    }

    void OnDisable()
    {
        button.onClick.RemoveAllListeners();
    }

    void Pan()
    {
        MapManager.Pan(direction);
    }
}
