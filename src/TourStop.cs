/*
 * Scene component marking one tour stop: its position and rotation, era, narration clip,
 * uncertainty type, active flag and owning tour. A stop can be built from JSON, copied, or filled
 * in through Setup, and ToString gives the text the tour menu shows.
 */
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;
using UnityEngine.UIElements;

[System.Serializable]
public class TourStop : MonoBehaviour
{
    // SERIALIZED VARIABLES //
    public string id;
    public string title;
    public bool active = true;
    public Era era = Era.CE1823;
    public AudioClip narration;
    public UncertaintyType uncertaintyType;
    public Tour tour;


    // CONSTRUCTORS //
    // used when reading JSON data files
    public static TourStop CreateFromJSON(string jsonString)
    {
        // JsonUtility cannot create a MonoBehaviour, so the stop is added to a new GameObject and
        // its fields are read into it.
        TourStop ts = new GameObject().AddComponent<TourStop>();
        JsonUtility.FromJsonOverwrite(jsonString, ts);
        return ts;
    }

    // OPERATORS //
    protected void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        // Draws a blue sphere of radius one at the stop in the scene view.
        Gizmos.DrawSphere(transform.position, 1f);
    }

    // METHODS //
    public TourStop MakeCopy()
    {
        GameObject go = new GameObject();
        TourStop ts = go.AddComponent<TourStop>();
        // No id is passed, so the copy gets a fresh GUID. Position and rotation are copied in
        // world space.
        ts.Setup(this.tour, this.title, this.transform.position, this.transform.rotation, active: this.active, era: this.era, uncertaintyType: this.uncertaintyType, narration: this.narration);
        return ts;
    }

    /// <summary>
    /// Optional arguments left null keep the stop's current values. A null id is replaced by a new
    /// GUID, and the GameObject is renamed to the title.
    /// </summary>
    public void Setup(Tour tour, string title, Vector3 position, Quaternion rotation, string id = null, bool? active = null, Era? era = null, UncertaintyType? uncertaintyType = null, AudioClip narration = null)
    {
        this.tour = tour;

        if (id == null)
            id = System.Guid.NewGuid().ToString();

        this.id = id;
        this.title = title;
        this.name = title;
        this.gameObject.transform.position = position;
        this.gameObject.transform.rotation = rotation;

        if (active != null)
            this.active = active.Value;
        if (era != null)
            this.era = era.Value;
        if (uncertaintyType != null)
            this.uncertaintyType = uncertaintyType.Value;

        if (narration != null)
            this.narration = narration;
    }

    public override string ToString()
    {
        StringBuilder result = new();
        // Needs tour to be set. For tour "Old Town", title "Gate" and era CE1823 this gives "OLD
        // TOWN", "Gate" and "Era: CE1823 " on three lines.
        result.Append($"{tour.title.ToUpper()}\n{title}\n");
        result.Append($"Era: {era} \n");
        return result.ToString();
    }
}
