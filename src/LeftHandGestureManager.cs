/*
 * Turns the left controller's roll into a two-way menu gesture. Every frame the local z rotation
 * is checked. Rolling into 150–270° opens the map object, and rolling into 30–90° opens the
 * options object. While a menu is open, its scale is eased toward a value that grows as the roll
 * goes further in. Rolling back below 30°, or past 270° while a menu is open, restores the default
 * object.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Events;

public class LeftHandGestureManager : MonoBehaviour
{
    public GameObject defaultPositionObject;
    public GameObject rightTurnPositionObject;
    public GameObject leftTurnPositionObject;

    GameObject currentExpansionObject = null;

    public float maxMapSize = 0.5f;

    /// <summary>
    /// All angles are Euler z in degrees, which Unity reports in the range 0 to 360.
    /// </summary>
    float mapMinActiveAngle = 150f;
    float mapMaxActiveAngle = 270f;
    float mapMinZoomAngle = 245;

    float optionsMinActiveAngle = 30f;
    float optionsMaxActiveAngle = 90f;
    float optionsMaxZoomAngle = 45f;

    float scale;
    Vector3 scaleVector;
    public float smoothTime = 0.3f;
    Vector3 velocity = Vector3.zero;

    bool active;
    float angle;

    void Awake()
    {
        rightTurnPositionObject.SetActive(false);
        leftTurnPositionObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        // Read once per frame and used in every branch below.
        angle = transform.localRotation.eulerAngles.z;

        if (!active)
        {
            // Only opens from the closed state. Once a menu is open, entering the other range does
            // not switch menus.
            if(angle > mapMinActiveAngle && angle < mapMaxActiveAngle)
            {
                active = true;
                defaultPositionObject.SetActive(false);
                rightTurnPositionObject.SetActive(true);
                // The object starts at zero scale, so SmoothDamp grows it from nothing.
                rightTurnPositionObject.transform.localScale = Vector3.zero;
                currentExpansionObject = rightTurnPositionObject;
                Actions.onMapExpand?.Invoke();
            }
            else if (angle > optionsMinActiveAngle && angle < optionsMaxActiveAngle)
            {
                active = true;
                defaultPositionObject.SetActive(false);
                leftTurnPositionObject.SetActive(true);
                leftTurnPositionObject.transform.localScale = Vector3.zero;
                currentExpansionObject = leftTurnPositionObject;
            }
        }

        // Between 90° and 150° an open menu stays open. Above 270° a closed state is left as it
        // is.
        if(angle < optionsMinActiveAngle || (angle > mapMaxActiveAngle && active))
        {
            active = false;
            defaultPositionObject.SetActive(true);
            rightTurnPositionObject.SetActive(false);
            leftTurnPositionObject.SetActive(false);
            currentExpansionObject = null;
        }

        if (active)
        {
            float t;
            if(currentExpansionObject == rightTurnPositionObject)
            {
                // InverseLerp clamps to 0–1, so this is one minus that value. For example, 250°
                // gives 5/25 = 0.2, so t = 0.8. At 245° or less the map is at full size, and at
                // 270° it shrinks to 0.
                t = Mathf.Abs(Mathf.InverseLerp(mapMinZoomAngle, mapMaxActiveAngle, angle) - 1);
            }
            else
            {
                // For example, 37.5° gives 0.5, and 45° or more gives full size.
                t = Mathf.InverseLerp(optionsMinActiveAngle, optionsMaxZoomAngle, angle);
            }

            scale = t;

            // Only x and y follow t. The z scale stays at 1.
            scaleVector = new Vector3(scale, scale, 1f);

            // One velocity is shared by both objects, so easing carries over from whatever was
            // last animated.
            currentExpansionObject.transform.localScale = Vector3.SmoothDamp(currentExpansionObject.transform.localScale, scaleVector, ref velocity, smoothTime);
        }
        

    }


}
