using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.IO.Compression;
using SFB;

[System.Serializable]
class TourStopData
{
    public string id;
    public string title;
    public float xPosition;
    public float yPosition;
    public float zPosition;
    public float xRotation;
    public float yRotation;
    public float zRotation;
    public float wRotation;
    public bool active;
    public int era;
    public int uncertaintyType;

    public TourStopData(TourStop ts)
    {
        id = ts.id;
        title = ts.title;
        xPosition = ts.gameObject.transform.position.x;
        yPosition = ts.gameObject.transform.position.y;
        zPosition = ts.gameObject.transform.position.z;
        // Stores raw quaternion components, not Euler angles; the load rebuilds the Quaternion
        // from them directly.
        xRotation = ts.gameObject.transform.rotation.x;
        yRotation = ts.gameObject.transform.rotation.y;
        zRotation = ts.gameObject.transform.rotation.z;
        wRotation = ts.gameObject.transform.rotation.w;
        active = ts.active;
        // Era and uncertainty are stored as ints, so reordering either enum changes the meaning of
        // saved files.
        era = (int)ts.era;
        uncertaintyType = (int)ts.uncertaintyType;
    }
}

[System.Serializable]
class TourData
{
    public string id;
    public string title;
    /// <summary>
    /// Stop order lives only here; stop files are written one per id.
    /// </summary>
    public string[] tourStopIds;
    public int presentationTarget;

    public TourData(Tour t)
    {
        id = t.id;
        title = t.title;
        presentationTarget = (int)t.presentationTarget;
        tourStopIds = new string[t.tourStops.Count];
        for (int i = 0; i < t.tourStops.Count; i++)
        {
            tourStopIds[i] = t.tourStops[i].id;
        }
    }
}

/// <summary>
/// Manages data on devices. Tour data is saved into the persistent data folder of the Unity application.
/// </summary>
public class TourDataManager : MonoBehaviour
{
    public static TourDataManager Instance { get; private set; }
    static string path;
    static string dataFolder = "tours";
    static string tsFolder = "tourStops";
    static string nsFolder = "narrations";
    public static LoadedTour LoadedTourActions;

    private void Awake()
    {
        // Path is set before the singleton check, so a duplicate instance still sets the same
        // static value.
        path = Path.Combine(Application.persistentDataPath, dataFolder);
        Debug.Log($"TourDataManager: player data stored at '{path}'");

        if (Instance != null && Instance != this)
        {
            Destroy(gameObject); // enforce singleton
            return;
        }

        Instance = this;
    }

    /// <summary>
    /// Save tour data onto disk
    /// </summary>
    /// <param name="t"></param> Tour to save
    /// <param name="originalTour"></param> The original tour to delete from disk. Used for the editing mode. Currently an inefficient way of fixing the problem of discrepancy between ids after tour editing.
    /// <param name="doSaveTourStops"></param> Don't re-save TourStops to disk when simply a GPS location changes
    public void Save(Tour t, Tour originalTour = null, bool doSaveTourStops = true)
    {
        if (originalTour != null)
        {
            // The original's folder and object go first because the edited copy has a different
            // id.
            Delete(originalTour);
        }
        if (!t.hardcoded)
        {
            t.name = t.title;
            string tourPath = Path.Combine(path, t.id);

            Directory.CreateDirectory(tourPath);
            string tourData = JsonUtility.ToJson(new TourData(t));
            File.WriteAllText(Path.Combine(tourPath, "tour.json"), tourData);

            string tsPath = Path.Combine(tourPath, tsFolder);
            string nsPath = Path.Combine(tourPath, nsFolder);

            Directory.CreateDirectory(tsPath);
            Directory.CreateDirectory(nsPath);

            // Skipping stops also skips registering the tour in CentralHandler.tours.
            if (!doSaveTourStops)
            {
                return;
            }

            foreach (TourStop ts in t.tourStops)
            {
                ts.name = ts.title;
                string tourStopData = JsonUtility.ToJson(new TourStopData(ts));
                // Each stop file is named by its id; LoadOne matches narration files back by the
                // same name.
                File.WriteAllText(Path.Combine(tsPath, ts.id + ".json"), tourStopData);

                if (ts.narration != null)
                {
                    // Narration is keyed by stop id without extension; LoadOne looks up "*.wav"
                    // files by that name.
                    SavWav.Save(Path.Combine(nsPath, ts.id), ts.narration);
                }
            }
            // Dictionary.Add throws if a tour with this id is already registered.
            CentralHandler.tours.Add(t.id, t);
            t.transform.parent = CentralHandler.Instance.transform;
        }
    }

    /// <summary>
    /// Load tour data from disk
    /// </summary>
    /// <param name="path"></param> Path of data to load
    /// <returns></returns> TourData from path
    TourData LoadTourData(string path)
    {
        return JsonUtility.FromJson<TourData>(File.ReadAllText(Path.Combine(path, "tour.json")));
    }

    public IEnumerator LoadOne(string tdFolder)
    {
        string loadPath = Path.Combine(path, tdFolder);
        Directory.CreateDirectory(loadPath);
        TourData td = LoadTourData(loadPath);

        Tour t = new GameObject().AddComponent<Tour>();
        t.id = td.id;
        t.title = td.title;
        t.presentationTarget = (TourPresentationTarget)td.presentationTarget;
        // Stops are added in the order saved in tourStopIds, once all stop files are read.
        t.tourStops = new System.Collections.Generic.List<TourStop>();
        t.transform.parent = CentralHandler.Instance.transform;
        t.name = t.title;

        string tsPath = Path.Combine(loadPath, tsFolder);
        string nsPath = Path.Combine(loadPath, nsFolder);

        Directory.CreateDirectory(tsPath);
        Directory.CreateDirectory(nsPath);

        Dictionary<string, TourStop> tsDict = new Dictionary<string, TourStop>();
        foreach (var tsf in new DirectoryInfo(tsPath).GetFiles("*.json"))
        {
            TourStopData tsd = JsonUtility.FromJson<TourStopData>(File.ReadAllText(tsf.FullName));
            TourStop ts = new GameObject().AddComponent<TourStop>();
            Vector3 pos = new Vector3(tsd.xPosition, tsd.yPosition, tsd.zPosition);
            Quaternion rot = new Quaternion(tsd.xRotation, tsd.yRotation, tsd.zRotation, tsd.wRotation);
            ts.Setup(t, tsd.title, pos, rot, tsd.id, tsd.active, (Era)tsd.era, (UncertaintyType)tsd.uncertaintyType);
            // An id appearing in two files keeps the later stop.
            tsDict[ts.id] = ts;
        }
        foreach (string id in td.tourStopIds)
        {
            if (tsDict.ContainsKey(id))
            {
                t.AddTourStop(tsDict[id]);
            }
        }

        int clipsImporting = 0;
        foreach (var file in new DirectoryInfo(nsPath).GetFiles("*.wav"))
        {
            string currentPath = file.FullName;
            string fileName = Path.GetFileNameWithoutExtension(currentPath);
            clipsImporting++;
            // One importer per clip; the counter is decremented in its callback and waited on
            // below.
            BassImporter imp = gameObject.AddComponent<BassImporter>();
            imp.Loaded += (AudioClip clip) => {
                // fileName is the stop id, matching the Save naming.
                if(tsDict.ContainsKey(fileName))
                {
                    tsDict[fileName].narration = clip;
                }
                else
                {
                    Debug.Log("unable to find matching tour stop of loaded audio clip");
                }
                clipsImporting--;
            };
            imp.Import(currentPath);
        }

        // Finishes only after every import callback has run; an import that never calls back
        // leaves the tour unloaded.
        yield return new WaitUntil(() => {
            return (clipsImporting == 0);
        });

        // Registered only after narrations load, so listeners see complete tours.
        CentralHandler.tours.Add(t.id, t);

        LoadedTourActions.Invoke(t);
    }

    /// <summary>
    /// Load all tour data from disk.
    /// </summary>
    public void LoadAll()
    {
        Directory.CreateDirectory(path);

        // GetDirectories returns full paths; Path.Combine in LoadOne keeps a rooted second
        // argument as is.
        string[] directories = Directory.GetDirectories(path);
        foreach (string p in directories)
        {
            StartCoroutine(LoadOne(p));
        }
    }


    /// <summary>
    /// Make a tour built-in: it is taken off disk and no longer saved, deleted, shared or renamed.
    /// </summary>
    /// <param name="t"></param> Tour to hardcode
    public void HardcodeTour(Tour t)
    {
        string tourFolder = Path.Combine(path, t.id);
        if (Directory.Exists(tourFolder))
        {
            Directory.Delete(tourFolder, true);
        }
        t.hardcoded = true;
    }

    /// <summary>
    /// Export a tour as a .basilica file onto disk.
    /// </summary>
    /// <param name="t"></param> Tour to export
    public void ExportTour(Tour t)
    {
        string tourFolder = Path.Combine(path, t.id);
        ExtensionFilter[] extensionList = { new ExtensionFilter("Basilica Tour", "basilica") };

        string finalPath = StandaloneFileBrowser.SaveFilePanel("Export Tour", "", t.title, extensionList);
        // An empty result means the save dialog was cancelled.
        if (finalPath != "")
        {
            Directory.CreateDirectory(Path.GetDirectoryName(finalPath));
            // CreateFromDirectory throws if the target file exists, so any old file is removed
            // first.
            File.Delete(finalPath);
            ZipFile.CreateFromDirectory(tourFolder, finalPath);
        }
    }

    public void ImportTour()
    {
        ExtensionFilter[] exts = { new ExtensionFilter("Basilica Tour", "basilica") };
        string[] archives = StandaloneFileBrowser.OpenFilePanel("Import Tour File", "", exts, false);
        if (archives.Length == 1)
        {
            string archive = archives[0];
            if (!File.Exists(archive))
            {
                Debug.LogError(string.Format("TourDataManager.ImportTour: import directory \"{0}\" does not exist", archive));
            }

            // copy to temp folder and check id
            string tempFolderPath = Path.Combine(path, "temp");
            // Ensures the tours folder exists before extracting into its temp subfolder.
            Directory.CreateDirectory(Path.GetDirectoryName(tempFolderPath));
            if (Directory.Exists(tempFolderPath))
            {
                // Clear leftovers from an earlier import; ExtractToDirectory fails on existing
                // files.
                Directory.Delete(tempFolderPath, true);
            }
            ZipFile.ExtractToDirectory(archive, tempFolderPath);

            TourData td = LoadTourData(tempFolderPath);

            // The archive's id is kept only if it is a single safe folder name directly under the
            // tours folder.
            string newFolderPath = IsTourFolderName(td.id) ? Path.Combine(path, td.id) : null;
            // A clash with an existing tour or an unusable id gets a fresh GUID, with tour.json
            // rewritten to match.
            if (newFolderPath == null || Directory.Exists(newFolderPath))
            {
                // generate new id
                string newID = System.Guid.NewGuid().ToString();
                newFolderPath = Path.Combine(path, newID);
                Directory.Move(tempFolderPath, newFolderPath);
                td.id = newID;
                string newTourData = JsonUtility.ToJson(td);
                File.WriteAllText(Path.Combine(newFolderPath, "tour.json"), newTourData);
            }
            else
            {
                Directory.Move(tempFolderPath, newFolderPath);
            }

            StartCoroutine(LoadOne(newFolderPath));
        }
    }

    /// <summary>
    /// Whether the id names a folder directly inside the tours folder.
    /// </summary>
    /// <param name="id"></param> Tour id to check
    /// <returns></returns> True if the id can be used as a tour folder name
    private static bool IsTourFolderName(string id)
    {
        if (string.IsNullOrEmpty(id) || id.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
        {
            return false;
        }
        // Trailing separators are trimmed so the comparison matches the GetDirectoryName form of
        // the parent.
        string baseFolder = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        string parent = Path.GetDirectoryName(Path.GetFullPath(Path.Combine(path, id)));
        // Ordinal comparison; an id such as ".." resolves to a different parent and is rejected.
        return string.Equals(parent, baseFolder, System.StringComparison.Ordinal);
    }

    /// <summary>
    /// Delete a tour from disk.
    /// </summary>
    /// <param name="t"></param> Tour to delete
    public void Delete(Tour t)
    {
        string tourFolder = Path.Combine(path, t.id);
        if (Directory.Exists(tourFolder))
        {
            Debug.Log(string.Format("TourDataManager.Delete: deleting tour data at \"{0}\"", tourFolder));
            // The tour object is destroyed only when its folder exists; otherwise only an error is
            // logged.
            Directory.Delete(tourFolder, true);
            Destroy(t.gameObject);
            CentralHandler.tours.Remove(t.id);
            foreach (Transform child in CentralHandler.Instance.transform)
            {
                // Assumes every child of CentralHandler has a Tour component.
                if (child.gameObject.GetComponent<Tour>().id == t.id)
                {
                    Destroy(child.gameObject);
                    break;
                }
            }
        }
        else
        {
            Debug.LogError(string.Format("TourDataManager.Delete: directory \"{0}\" does not exist", tourFolder));
        }
    }


}
