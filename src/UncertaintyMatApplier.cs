/*
 * Holds the shader name that UncertaintyObject checks, plus a comparer that treats materials as
 * equal when their name, shader, main texture and color match.
 */
using System.Collections.Generic;
using UnityEngine;

public class UncertaintyMatApplier : MonoBehaviour
{
    public static readonly string uncertaintyShaderName = "Shader Graphs/Uncertainty Shader";
}

internal class MaterialEqualityComparer : IEqualityComparer<Material>
{
    public bool Equals(Material x, Material y)
    {
        return x.name == y.name && x.shader == y.shader && x.mainTexture == y.mainTexture && x.color == y.color;
    }

    public int GetHashCode(Material obj)
    {
        // Materials that are equal under Equals share all four values, so they hash alike even
        // though color only enters the hash when there is no texture.
        int hash = obj.name.GetHashCode() * obj.shader.GetHashCode();
        if (obj.mainTexture != null)
            hash *= obj.mainTexture.GetHashCode();
        else
            hash *= obj.color.GetHashCode();
        return hash.GetHashCode();
    }
}
