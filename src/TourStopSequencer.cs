using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// This script handles the calling of the IEnumerator methods on the individual TourStopSequenceElement scripts.
/// </summary>

[RequireComponent(typeof(TourStop))]
public class TourStopSequencer : MonoBehaviour
{
    // LISTS //
    public List<TourStopSequenceElement> elements;

    // PRIVATE //
    private int index = 0;
    private bool sequenceActive;
    private bool sequenceEnabled;
    private TourStop tourStop;
    private TourStopSequenceElement currentElement;

    // ENABLE/DISABLE //
    private void OnEnable()
    {
        CentralHandler.onChangeMode += SetMode;
        TourManager.onTourStopChanged += Check;
        SceneManager.sceneLoaded += OnSceneLoaded;
        // Starting already in the main scene would not raise sceneLoaded for this object.
        if (SceneManager.GetActiveScene().buildIndex == GLOBAL_CONSTANTS.MAIN_SCENE_ID)
            Initialize();
    }

    private void OnDisable()
    {
        CentralHandler.onChangeMode -= SetMode;
        TourManager.onTourStopChanged -= Check;
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    //--------
    // AWAKE
    //--------
    private void Awake()
    {
        // if no elements are loaded into the list in the inspector, go get all components that inherit from TourStopSequenceElement
        if (elements.Count == 0)
        {
            // Looks only at direct children, not deeper descendants, in transform order.
            foreach (Transform t in transform)
            {
                if (t.TryGetComponent<TourStopSequenceElement>(out TourStopSequenceElement tsse))
                    elements.Add(tsse);
            }
        }
        Debug.Log($"[Sequencer] elements count = {elements.Count}");

        // get the TourStop on this object
        tourStop = GetComponent<TourStop>();
    }

    //------------------
    // ON SCENE LOADED  
    //------------------
    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.buildIndex == GLOBAL_CONSTANTS.MAIN_SCENE_ID)
        {
            Debug.Log("[Sequencer] Main scene loaded → initializing");
            Initialize();
        }
    }

    //----------------
    // INITIALIZE
    //----------------
    private void Initialize()
    {
        SetMode(CentralHandler.Mode);
    }

    //--------
    // CHECK 
    //--------
    // resets the sequence and starts it if the new tour stop is the one on this object
    private void Check(TourStop ts)
    {
        Debug.Log($"[Sequencer] Check called. enabled={sequenceEnabled}, ts={ts}, myStop={tourStop}");
        // Every stop change stops any running sequence, including on stops other than this one.
        if (sequenceEnabled)
        {
            ResetSequence();
            if (ts == tourStop)
            {
                Debug.Log("[Sequencer] Starting sequence");
                StartSequence();
            }
        }
    }

    //-------------------
    // RESET SEQUENCE
    //-------------------
    private void ResetSequence()
    {
        // Also stops the elements' own coroutines, e.g. a pending SEAudioPlayer wait.
        StopAllCoroutines();
        index = 0;
        sequenceActive = false;
        if (elements.Count > 0)
            foreach (var el in elements)
                el.StopAllCoroutines();
    }

    //---------------
    // START ALL
    //---------------
    private void StartSequence()
    {
        sequenceActive = true;
        StartCoroutine(RunAll());
    }

    private IEnumerator RunAll()
    {
        while (index < elements.Count)
        {
            if (!sequenceActive)
            {
                // Stops once sequenceActive is false, after one frame.
                yield return null;
                break;
            }

            currentElement = elements[index];

            yield return StartCoroutine(currentElement.Run());

            if (currentElement.goToNextTourStopOnCompletion)
            {
                // ChangeTourStop raises onTourStopChanged, whose Check call stops this coroutine;
                // the reset here covers the case where the index did not move.
                TourManager.ChangeTourStop(true);
                ResetSequence();
            }

            index++;
        }
    }

    //--------------
    // ON SET MODE
    //--------------
    private void SetMode(GameMode mode)
    {
        // Exhibition mode runs sequences too, but moving into it does not reset one that is
        // running.
        sequenceEnabled = (mode == GameMode.Tour || mode == GameMode.Exhibition);
        if (mode != GameMode.Tour)
            ResetSequence();

    }
}
