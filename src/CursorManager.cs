/*
 * Switches the system cursor between the default and two textures chosen in the Inspector, and
 * resets it to the default on every game mode change and when the object is destroyed.
 */
using UnityEngine;

public class CursorManager : MonoBehaviour
{
    public Texture2D clickableCursorTexture;
    public Texture2D infoCursorTexture;
    /// <summary>
    /// Static copies filled in Awake so the static SetCursor can reach the textures; Unity does not
    /// serialize static fields, so only the public fields above are set in the Inspector.
    /// </summary>
    [SerializeField] static Texture2D clickableCursor;
    [SerializeField] static Texture2D infoCursor;
    static CursorMode cursorMode = CursorMode.Auto;

    void Awake()
    {
        clickableCursor = clickableCursorTexture;
        infoCursor      = infoCursorTexture;
    }

    void OnEnable()
    {
        CentralHandler.onChangeMode += ResetCursor;
        ResetCursor(CentralHandler.Mode);
    }

    void OnDisable()
    {
        CentralHandler.onChangeMode -= ResetCursor;
    }

    void ResetCursor(GameMode mode)
    {
        SetCursor(CursorOption.Normal);
    }

    public static void SetCursor(CursorOption cursorOption)
    {
        switch(cursorOption)
        {
            // If cursor option is set to anything other than the three below, simply return.
            default:
                return;
            case CursorOption.Normal:
                // A null texture restores the platform's default cursor.
                Cursor.SetCursor(null, Vector2.zero, cursorMode);
                return;
            case CursorOption.Clickable:
                Cursor.SetCursor(clickableCursor, Vector2.zero, cursorMode);
                return;
            case CursorOption.Info:
                Cursor.SetCursor(infoCursor, Vector2.zero, cursorMode);
                return;
        }
    }

    void OnDestroy()
    {
        SetCursor(CursorOption.Normal);
    }
}
