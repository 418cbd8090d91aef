using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Defines a tour (series of TourStops). Attached to Tour prefab.
/// </summary>
[System.Serializable]
public class Tour : MonoBehaviour
{
    public string id;
    public string title;
    public List<TourStop> tourStops = new List<TourStop>();
    public bool hardcoded;
    public TourPresentationTarget presentationTarget = TourPresentationTarget.Any;
    public bool includeInExhibitionMode = true;

    /// <summary>
    /// Whether this tour is offered in the intro selection menu for the given mode and intro type.
    /// </summary>
    /// <param name="introMode"></param> Top-level app mode that will host the tour
    /// <param name="wantsVrIntro"></param> True for the VR intro, false for the desktop intro
    /// <returns></returns>
    public bool ShowsInIntroSelectMenu(GameMode introMode, bool wantsVrIntro)
    {
        // The creation menu lists only tours meant for any target.
        if (introMode == GameMode.TourCreation)
        {
            return presentationTarget == TourPresentationTarget.Any;
        }

        // Modes other than Tour and TourCreation show every tour.
        if (introMode != GameMode.Tour)
        {
            return true;
        }

        switch (presentationTarget)
        {
            case TourPresentationTarget.Any:
                return true;
            case TourPresentationTarget.Desktop:
                return !wantsVrIntro;
            case TourPresentationTarget.VR:
                return wantsVrIntro;
            default:
                return true;
        }
    }

    public Tour MakeCopy()
    {
        Tour tour = new GameObject().AddComponent<Tour>();
        // The copy gets a new id while stops keep theirs via TourStop.MakeCopy, so original and
        // copy can live side by side.
        tour.id = System.Guid.NewGuid().ToString();
        tour.title = title;
        // GameObject name mirrors the title for readability in the hierarchy.
        tour.name = title;
        foreach (TourStop ts in tourStops)
        {
            TourStop newTS = ts.MakeCopy();
            newTS.tour = tour;
            tour.AddTourStop(newTS);
        }
        return tour;
    }

    public void Setup(string title)
    {
        id = System.Guid.NewGuid().ToString();
        this.title = title;
        name = title;
    }

    public void AddTourStop(TourStop ts)
    {
        tourStops.Add(ts);
        // Stops are parented under the tour, so destroying the tour destroys its stops.
        ts.transform.parent = this.transform;
    }

    public void RemoveTourStop(TourStop ts)
    {
        // Throws if the stop is missing, since GetTourStopIndex then returns -1.
        tourStops.RemoveAt(GetTourStopIndex(ts));
        Destroy(ts.gameObject);
    }

    public int GetTourStopIndex(TourStop ts)
    {
        for (int i = 0; i < tourStops.Count; i++)
        {
            // Stops are matched by id, not reference, so a copied stop with the same id also
            // matches.
            if (tourStops[i].id.Equals(ts.id))
            {
                return i;
            }
        }
        Debug.LogError("Tour.GetTourStopIndex: TourStop " + ts.id + " could not be found in tourStops of Tour " + id);
        return -1;
    }
}
