/*
 * Hides mapObject while the annotation event reports on, and shows it again when the event reports
 * off.
 */
using UnityEngine;

public class MapHider : MonoBehaviour
{
    [SerializeField] private GameObject mapObject;

    void OnEnable()
    {
        Actions.onAnnotationChanged += SetMap;
    }

    void OnDisable()
    {
        Actions.onAnnotationChanged -= SetMap;
    }

    void SetMap(bool on, Annotation a)
    {
        mapObject.SetActive(!on);
    }
}
