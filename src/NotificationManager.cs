using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows one notification at a time; NotifyReplace messages take precedence over queued ones and
/// clear them.
/// </summary>
public class NotificationManager : MonoBehaviour
{
    public static NotificationManager Instance;

    [Header("UI")]
    public NotificationView view;

    private Queue<NotificationRequest> queue = new Queue<NotificationRequest>();
    private Coroutine routine;
    private NotificationRequest current;

    private const float defaultDuration = 4f;

    private void Awake()
    {
        // The last instance to wake overwrites Instance; there is no duplicate check.
        Instance = this;
        view.Hide();
    }

    public void Notify(string message, float duration = defaultDuration)
    {
        // Suppress notifications when the user is in VR.
        if (VRToggler.InVR) return;
        Enqueue(new NotificationRequest(message, duration));
    }

    public void NotifyReplace(string message, float duration = defaultDuration)
    {
        // Suppress notifications when the user is in VR.
        if (VRToggler.InVR) return;
        Enqueue(new NotificationRequest(message, duration, replaceCurrent: true));
    }

    void Enqueue(NotificationRequest request)
    {
        // A replacement empties the queue and restarts the coroutine, so the one on screen is cut
        // short and the replacement is shown straight away.
        if (request.replaceCurrent)
        {
            queue.Clear();
            current = request;

            if (routine != null)
            {
                // All of them: the Display the routine waits in runs on its own, and its timer
                // would hide the replacement early.
                StopAllCoroutines();
                routine = null;
            }

            // routine is reset to null first so the finished check in ProcessQueue stays
            // consistent with the new coroutine.
            routine = StartCoroutine(ProcessQueue());
            return;
        }

        queue.Enqueue(request);

        if (routine == null)
            routine = StartCoroutine(ProcessQueue());
    }

    IEnumerator ProcessQueue()
    {
        while (true)
        {
            // 1. If an interrupt exists, show it first
            if (current != null)
            {
                yield return Display(current);
                current = null;
                continue;
            }

            // 2. Otherwise show next queued notification
            if (queue.Count > 0)
            {
                var request = queue.Dequeue();
                yield return Display(request);
                continue;
            }

            // 3. Nothing left
            break;
        }

        // Clearing routine lets the next Enqueue start a fresh coroutine.
        routine = null;
    }

    IEnumerator Display(NotificationRequest request)
    {
        view.Show(request.message);
        yield return new WaitForSeconds(request.duration);
        view.Hide();

        // small pause between notifications
        yield return new WaitForSeconds(0.15f);
    }
}
