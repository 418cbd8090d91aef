/*
 * Tracks the last uncertainty type raised on Actions.onSetUncertainty in a static property. Awake
 * resets it to None, and Start broadcasts that value so enabled listeners begin with None.
 */
using UnityEngine;

public class UncertaintyViewManager : MonoBehaviour
{
    public static UncertaintyType current { get; private set; }

    #region Unity Functions
    void OnEnable()
    {
        Actions.onSetUncertainty += SetCurrent;
    }
    void OnDisable()
    {
        Actions.onSetUncertainty -= SetCurrent;
    }

    private void Awake()
    {
        current = UncertaintyType.None;
    }

    private void Start()
    {
        Actions.onSetUncertainty?.Invoke(current);
    }
    #endregion

    void SetCurrent(UncertaintyType ut)
    {
        current = ut;
    }
}
