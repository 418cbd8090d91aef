/*
 * Shows or hides this object's direct children when the era changes, and holds coroutines that
 * fade the alpha of its child mesh materials. OnEraChanged is subscribed to
 * TimelineManager.onEraChanged while enabled; objects flagged for a background follow the event's
 * background flag, and others follow an era range. The renderers the fades use are collected once
 * in Awake.
 */
using System.Collections;
using UnityEngine;

public class TimelineObject : MonoBehaviour
{
    /// <summary>
    /// Inclusive era range in which the children are active, used only when neither background flag
    /// is set.
    /// </summary>
    public int minTime;
    
    public int maxTime = (int)Era.CE1823;

    public bool in1823Background = false;
    public bool in404Background = false;
    private float fadeLevel = 1.0f;

    private float fadeSpeed = 0.01f;
    private float fadeInterval = 0.25f;
    

    private MeshRenderer[] renderersInChildren;

    private void Awake()
    {
        renderersInChildren = GetComponentsInChildren<MeshRenderer>();

        
    }

    private void OnEnable()
    {
        TimelineManager.onEraChanged += OnEraChanged;
    }

    private void OnDisable()
    {
        TimelineManager.onEraChanged -= OnEraChanged;
    }

    // Switch on or off this Timeline object if the era changes
    private void OnEraChanged(EraChangeEventArgs args)
    {
        if (in1823Background)
        {
            foreach (Transform item in transform)
            {
                item.gameObject.SetActive(args.show1823Background);
            }
        }

        // If both flags are set, this branch runs second, so its result decides.
        if (in404Background)
        {
            foreach (Transform item in transform)
            {
                item.gameObject.SetActive(!args.show1823Background);
            }
        }

        if (!in1823Background && !in404Background)
        {
            foreach (Transform item in transform)
            {
                // Both ends count: with minTime 2 and maxTime 3, era 3 activates the children and
                // era 4 hides them.
                item.gameObject.SetActive(args.eraIndex >= minTime && args.eraIndex <= maxTime);
            }
        }
    }


    // Fade the current GameObject out slowly
    IEnumerator Fade()
    {
        foreach (MeshRenderer renderer in renderersInChildren)
        {
            foreach (var mat in renderer.sharedMaterials)
            {
                Color m = mat.color;

                for (float alpha = 1f; alpha >= 0; alpha -= 0.1f)
                {
                    m.a = alpha;
                    mat.color = m;

                    yield return new WaitForSeconds(0.1f);
                }
            }
        }
    }

    // Fade the current GameObject in or out depending on the fadeIn bool
    public System.Collections.IEnumerator Fade(bool fadeIn)
    {

        while ((fadeIn && fadeLevel < 1) || (!fadeIn && fadeLevel > 0))
        {

            
            foreach (MeshRenderer renderer in renderersInChildren)
            {
                foreach (var mat in renderer.sharedMaterials)
                {
                    // The level moves by fadeSpeed once per material each pass; with one material,
                    // 0.01 per step and a 0.25 second wait, going from 1 to 0 takes 100 passes,
                    // about 25 seconds.
                    if (fadeIn)
                    {
                        fadeLevel += fadeSpeed;
                    }

                    else
                    {
                        fadeLevel -= fadeSpeed;
                    }
                    
                    Color m = mat.color;
                    m.a = fadeLevel;
                    mat.color = m; 
                }
            }

            yield return new WaitForSeconds(fadeInterval); 
        }
    }
}
