/*
 * Turns the edit menu on in tour creation mode and off otherwise; on entering that mode it hands
 * TourCreationMenu a working copy of the current tour, or a fresh one, to edit.
 */
using UnityEngine;

public class TourCreationModeManager : MonoBehaviour
{
    [SerializeField]
    TourCreationMenu tcm;
    [SerializeField]
    GameObject editMenu;

    void OnEnable()
    {
        CentralHandler.onChangeMode += SetupTourCreationMode;
        SetupTourCreationMode(CentralHandler.Mode);
    }

    void OnDisable()
    {
        CentralHandler.onChangeMode -= SetupTourCreationMode;
    }

    void SetupTourCreationMode(GameMode mode)
    {
        if (mode == GameMode.TourCreation)
        {
            Tour tour = CentralHandler.tour;
            if (tour != null)
            {
                // Hardcoded tours are edited as a copy with no original passed; other tours pass
                // the original alongside the copy.
                if (tour.hardcoded)
                {
                    tour = tour.MakeCopy();
                    tcm.Setup(null, tour);
                } else
                {
                    Tour copy = tour.MakeCopy();
                    tcm.Setup(tour, copy);
                    tour = copy;
                }
               
            }
            else
            {
                tour = new GameObject().AddComponent<Tour>();
                tour.Setup("New Tour");
                tcm.Setup(null, tour);
            }
            editMenu.SetActive(true);
            // The map is cleared so it holds only the tour being edited.
            MapManager.Clear();
            MapManager.Add(tour);
        }
        else
        {
            editMenu.SetActive(false);
        }
    }
}
