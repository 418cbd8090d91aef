/*
 * Defines an internal attribute that holds a byte array of flags, built either from a single byte
 * or from a supplied array.
 */
namespace System.Runtime.CompilerServices
{
    [global::System.AttributeUsage(global::System.AttributeTargets.Class | global::System.AttributeTargets.Property | global::System.AttributeTargets.Field | global::System.AttributeTargets.Event | global::System.AttributeTargets.Parameter | global::System.AttributeTargets.ReturnValue | global::System.AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
    internal sealed partial class NullableAttribute : global::System.Attribute
    {
        public readonly byte[] NullableFlags;

        /// <summary>
        /// Wraps one byte in a one-element array, so a flag of 3 gives NullableFlags = [3].
        /// </summary>
        public NullableAttribute(byte flag)
        {
            this.NullableFlags = new byte[]
            {
        flag
            };
        }

        public NullableAttribute(byte[] flags)
        {
            // Stores the passed array reference without copying it, so later writes to that array
            // show through NullableFlags.
            this.NullableFlags = flags;
        }
    }
}
