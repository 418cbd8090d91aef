using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ExitButton : MonoBehaviour
{

  private Button exitButton;

  // Start is called before the first frame update
  void Start()
  {
    exitButton = GetComponent<Button>();
    exitButton.onClick.AddListener(Exit);
  }

  private void Exit()
  {
    // Has no effect in the editor.
    Application.Quit();
  }
}
