using UnityEngine;
using Random = UnityEngine.Random;

public class UncertaintyObject : MonoBehaviour
{
	Material uncMat;
	[Tooltip("Apply to all children recursively. A child's own UncertaintyObject script will override this setting.")]
	public bool includeChildren;
	public string materialGroup = "";
	public string positionGroup = "";
	public UncertaintyType ObjectUncertaintyType;

    #region Unity Functions
    void Awake()
	{
		if(includeChildren)
		{
			foreach (var child in GetComponentsInChildren<Transform>())
			{
				if (!child.gameObject.GetComponent<UncertaintyObject>())
				{
					// Children get a copy of this object's settings; one with its own script keeps
					// its settings.
					var childUO = child.gameObject.AddComponent<UncertaintyObject>();                    
                    childUO.materialGroup = materialGroup;
                    childUO.positionGroup = positionGroup;
                    childUO.ObjectUncertaintyType = ObjectUncertaintyType;
                    // The child woke before it had the groups, so its values are drawn again.
                    if (childUO.uncMat != null)
                        childUO.SetRandomValues();
                    childUO.enabled = true;
                }
			}

        }

		if (gameObject.GetComponent<MeshRenderer>())
        {
            // Reading .material gives this renderer its own material instance, so the settings
            // below affect only this object.
            uncMat = gameObject.GetComponent<MeshRenderer>().material;
        }

        if (uncMat == null)
		{
			Debug.LogWarning($"No uncertainty material was found on object {gameObject}. UncertaintyObject script is deactivated.");
			// Objects with no MeshRenderer turn this script off and never respond to uncertainty
			// changes.
			enabled = false;
			return;
        }

		if (uncMat.shader.name != UncertaintyMatApplier.uncertaintyShaderName)
		{
			Debug.LogWarning($"Object {gameObject} contains un UncertaintyObject script but does not have a material using the uncertainty shader and will not display uncertainty.");
		}

		SetRandomValues();
	}

	/// <summary>
	/// Seeds the material from the groups: objects of one group get the same values.
	/// </summary>
	void SetRandomValues()
	{
		// Store unity's random state and later reset it so that our random choices here don't affect anything else in the app
        var unityRandomState = Random.state;

		// With an empty group the values continue from the global sequence, so they differ per
		// object.
		if (positionGroup != "")
			Random.InitState(positionGroup.GetHashCode());
        // The second component falls in 4 to 5, the others in 0 to 1.
        uncMat.SetVector("RandomSeed", new Vector3(Random.Range(0.0f, 1.0f), Random.Range(4.0f, 5.0f), Random.Range(0.0f, 1.0f)));

        // A group seed is undone; draws without one stay taken, so the next object draws on.
        if (positionGroup != "")
            Random.state = unityRandomState;
        else
            unityRandomState = Random.state;
        if (materialGroup != "")
			Random.InitState(materialGroup.GetHashCode());
		// Gray level 0.2 to 1, so the background is never fully black.
		float vColor = Random.Range(0.2f, 1.0f);
		uncMat.SetVector("_MatBgColor", new Vector4(vColor, vColor, vColor, 1.0f));

        if (materialGroup != "")
            Random.state = unityRandomState;
        // Only fills a PlaneVals that is still zero, so values set in the material are kept. Uses
        // the global sequence, not a group seed.
        if (uncMat.HasProperty("PlaneVals") && (Vector3)uncMat.GetVector("PlaneVals") == Vector3.zero)
            uncMat.SetVector("PlaneVals", new Vector3(Random.Range(-0.5f, 0.5f), Random.Range(-0.5f, 0.5f), Random.Range(-0.5f, 0.5f)));
    }

    void OnEnable()
    {
        Actions.onSetUncertainty += SetUncertaintyMode;
    }
    void OnDisable()
    {
        Actions.onSetUncertainty -= SetUncertaintyMode; 
    }
    #endregion

    #region SetUncMode
    /// <summary>
    /// Shows certain unless the stop's type and this object's type share the same kind of
    /// uncertainty. Both, as a stop type, goes to the default branch.
    /// </summary>
    public void SetUncertaintyMode(UncertaintyType uncertaintyType)
    {
        if (uncMat == null)
            return;

        // Turned on first and turned off only when an uncertainty keyword applies.
        uncMat.EnableKeyword("_UNCERTAINTY_CERTAIN");
        switch (uncertaintyType)
        {
            case UncertaintyType.Material:
                uncMat.DisableKeyword("_UNCERTAINTY_POSITION");

                if (ObjectUncertaintyType == UncertaintyType.Material || ObjectUncertaintyType == UncertaintyType.Both)
                {
                    uncMat.DisableKeyword("_UNCERTAINTY_CERTAIN");
                    uncMat.EnableKeyword("_UNCERTAINTY_MATERIAL");
                }

                break;

            case UncertaintyType.Position:
                uncMat.DisableKeyword("_UNCERTAINTY_MATERIAL");

                if (ObjectUncertaintyType == UncertaintyType.Position || ObjectUncertaintyType == UncertaintyType.Both)
                {
                    uncMat.DisableKeyword("_UNCERTAINTY_CERTAIN");
                    uncMat.EnableKeyword("_UNCERTAINTY_POSITION");
                }

                break;

            case UncertaintyType.None:
                uncMat.DisableKeyword("_UNCERTAINTY_MATERIAL");
                uncMat.DisableKeyword("_UNCERTAINTY_POSITION");

                break;

            default:
                Debug.LogError("This shouldn't happen");
                break;
        }
    }
    #endregion
}
