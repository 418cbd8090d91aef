/*
 * Keeps a single instance and forwards each input message to VR toggling or to the matching
 * Actions callback, so the rest of the program reacts to events rather than to raw input.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class BasilicaInputHandler : MonoBehaviour
{

  public static BasilicaInputHandler Instance;

  void Awake()
  {
    if (Instance == null)
    {
      Instance = this;
    }
    else
    {
      // A second handler removes only this component; its GameObject and any other components on
      // it stay alive.
      Destroy(this);
    }
  }

  void OnToggleVR()
  {
    VRToggler.Instance.ToggleVR();
  }

  void OnToggleDesktopModeSelectionMenu()
  {
    Actions.onToggleDesktopModeSelectionMenu();
  }

  void OnLaserToggle()
  {
    Actions.onLaserToggle();
  }

  void OnStartScreenshotPreview()
  {
    Actions.onStartScreenshotPreview();
  }

  void OnStopScreenshotPreview()
  {
    Actions.onStopScreenshotPreview();
  }

  void OnTakeScreenshot()
  {
    Actions.onTakeScreenshot();
  }
}
