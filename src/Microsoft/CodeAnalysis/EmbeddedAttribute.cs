/*
 * Declares an internal sealed attribute type that has no members of its own.
 */
namespace Microsoft.CodeAnalysis {
    internal sealed class EmbeddedAttribute : global::System.Attribute {
    }
}
