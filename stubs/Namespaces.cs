// Stand-in for the Unity engine (UnityEngine.Profiling, UnityEngine.UIElements): namespaces that the
// scripts name in using directives and take nothing from.
namespace UnityEngine.Profiling
{
    internal static class Placeholder
    {
    }
}

namespace UnityEngine.UIElements
{
    internal static class Placeholder
    {
    }
}
