/*
 * Forces one smoothness value onto every renderer through a per-renderer MaterialPropertyBlock,
 * once at Start for the first scene and again after each scene load. The object survives scene
 * changes, and renderers under a KeepSmoothness component keep their own values.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class GlobalSmoothnessOverride : MonoBehaviour
{

    [SerializeField] float smoothness;

	void Awake()
    {
        DontDestroyOnLoad(gameObject);
        block = new MaterialPropertyBlock();
    }

    void OnEnable()  => SceneManager.sceneLoaded += OnSceneLoaded;
    void OnDisable() => SceneManager.sceneLoaded -= OnSceneLoaded;

    // Only need one frame to flip every renderer, so Start works.
    void Start() => ApplyToScene();

    void OnSceneLoaded(Scene scene, LoadSceneMode mode) => ApplyToScene();

    void ApplyToScene()
    {
        // Optionally include inactive objects
        foreach (Renderer r in FindObjectsOfType<Renderer>(includeInactive))
        {
            if (r == null) continue;
            if (HasKeepSmoothness(r)) continue;

            // Loading the renderer's current block first keeps its other property overrides
            // instead of wiping them when the block is set back.
            r.GetPropertyBlock(block);

            // URP & Standard custom URP variants
            block.SetFloat(SmoothnessId, smoothness);

            // Older custom shaders that use _Glossiness
            block.SetFloat(GlossinessId, smoothness);

            r.SetPropertyBlock(block);
        }
    }

    static bool HasKeepSmoothness(Renderer r)
	{
        // Walks from the renderer up to the root, so a KeepSmoothness on any ancestor protects its
        // whole subtree.
        for (Transform t = r.transform; t != null; t = t.parent)
            if (t.GetComponent<KeepSmoothness>() != null)
                return true;
        return false;
	}

    [SerializeField] bool includeInactive = true;
    static readonly int SmoothnessId = Shader.PropertyToID("_Smoothness");
    static readonly int GlossinessId = Shader.PropertyToID("_Glossiness");
    MaterialPropertyBlock block;
}// CLASS
