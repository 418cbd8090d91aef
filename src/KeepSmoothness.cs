using UnityEngine;

/// <summary>
/// Mark any renderer (or its ancestor) that should keep its own
/// original smoothness by adding this component.
/// </summary>
public class KeepSmoothness : MonoBehaviour { }
