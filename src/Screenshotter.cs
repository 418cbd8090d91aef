using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit;
using System.IO;
using System.Linq;
using Unity.XR.CoreUtils;
using UnityEngine.Profiling;

/// <summary>
/// One encoded JPEG together with the full path it is to be written to.
/// </summary>
internal class ScreenshotData
{
    public byte[] image;
    public string fileName;

    public ScreenshotData(byte[] image, string fileName)
    {
        this.image = image;
        this.fileName = fileName;
    }
}

public class Screenshotter : MonoBehaviour
{
    public int width = 2967; // ex quality with 2967x1669, 1623x913, normal quality with 1483x834

    // List of all saved screenshots.
    List<ScreenshotData> screenshots;

    // True if thread for saving images is currently running.
    bool coroutine_running;

    public GameObject AnnotationPanel;
    public GameObject ScreenshotPanel;
    public AnnotationManager annotationManager;

    public Camera screenshotCam;

    // File path to save screenshots to.
    string savePath;

    bool previewShown;

    void Start()
    {
        // The folder lies under the user's Pictures folder and is created on Start when it is
        // missing.
        savePath = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures) + "/Basilica Screenshots/";
        screenshots = new List<ScreenshotData>();

        if (!Directory.Exists(savePath))
        {
            Directory.CreateDirectory(savePath);
        }

    }

    private void OnEnable()
    {
        Actions.onStartScreenshotPreview += StartScreenshotPreview;
        Actions.onStopScreenshotPreview += EndScreenshotPreview;
        Actions.onTakeScreenshot += TakeScreenshot;
    }

    private void OnDisable()
    {
        Actions.onStartScreenshotPreview -= StartScreenshotPreview;
        Actions.onStopScreenshotPreview -= EndScreenshotPreview;
        Actions.onTakeScreenshot -= TakeScreenshot;
    }

    public void StartScreenshotPreview()
    {
        AnnotationPanel.SetActive(false);
        ScreenshotPanel.SetActive(true);
        // TakeScreenshot does nothing unless a preview is in progress.
        previewShown = true;   
    }
     
    public void EndScreenshotPreview()
    {
        AnnotationPanel.SetActive(annotationManager.currentAnnotation != null);
        ScreenshotPanel.SetActive(false);
        previewShown = false;
    }

    public void TakeScreenshot()
    {
        if (!previewShown)
        {
            return;
        }
        // Temporarily change screenshot camera's render size to save better-quality screenshots
        RenderTexture oldTexture = screenshotCam.targetTexture;
        // width * 9 / 16 is integer division, so 2967 gives a height of 1668 before rounding.
        RenderTexture newtexture = new RenderTexture(width, Mathf.RoundToInt(width * 9 / 16), 24);
        screenshotCam.targetTexture = newtexture;
        // ReadPixels reads from RenderTexture.active, so that must be the new texture while
        // rendering.
        RenderTexture.active = newtexture;
        screenshotCam.Render();

        // Create a texture and read from the rendered scene
        Texture2D imageTexture = new Texture2D(newtexture.width, newtexture.height);
        imageTexture.ReadPixels(new Rect(0, 0, newtexture.width, newtexture.height), 0, 0);
        imageTexture.Apply();

        // Store image for file writing; the writer thread takes from the same list.
        lock (screenshots)
        {
            screenshots.Add(new ScreenshotData(imageTexture.EncodeToJPG(), savePath + DateTime.Now.ToString("yyyy-MM-dd__HH-mm-ss-fff") + ".jpg"));
        }

        // Reset render size for headset and render heaset again
        screenshotCam.targetTexture = oldTexture;
        RenderTexture.active = oldTexture;
        // The image is encoded, so both textures are let go.
        Destroy(newtexture);
        Destroy(imageTexture);

        // Start screenshot saving thread (if it's not already running)
        if (!coroutine_running)
        {
            StartCoroutine(SaveScreenshots());
        }
    }

    // Thread to save all saved screenshots immediately so game doesn't freeze even if there are many screenshots
    IEnumerator SaveScreenshots()
    {
        coroutine_running = true;
        // A screenshot taken after the thread emptied the list is written by the next thread.
        while (screenshots.Count > 0)
        {
            Thread t = new Thread(new ThreadStart(WriteImages));
            t.Start();

            yield return null;

            // The thread is polled every 2 s rather than joined, so the main thread never blocks on
            // disk writes.
            while(t.ThreadState == ThreadState.Running)
            {
                yield return new WaitForSeconds(2);
            }
            t.Abort();
        }
        coroutine_running = false;

        yield return true;
    }
    void WriteImages()
    {
        // The list is removed from only after the write succeeds, so a file that fails to write is
        // never taken off the list. The main thread adds to it meanwhile, so each access is locked.
        while (screenshots.Count> 0)
        {
            ScreenshotData current;
            lock (screenshots)
            {
                current = screenshots[0];
            }
            File.WriteAllBytes(current.fileName, current.image);
            lock (screenshots)
            {
                screenshots.RemoveAt(0);
            }
        }
    }
}
