/// <summary>
/// Plain data for one notification: its text, how many seconds it shows, and whether it clears the
/// queue and shows at once.
/// </summary>
public class NotificationRequest
{
    public string message;
    public float duration;
    public bool replaceCurrent;

    public NotificationRequest(string message, float duration = 2.5f, bool replaceCurrent = false)
    {
        this.message = message;
        this.duration = duration;
        this.replaceCurrent = replaceCurrent;
    }
}
