using UnityEngine;

/// <summary>
/// Currently has no behaviour.
/// </summary>
public class MapMarkerVisual : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
