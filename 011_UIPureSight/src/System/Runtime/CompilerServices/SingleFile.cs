using Microsoft.CodeAnalysis;
using System;

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Indicates the ref safety rules a module was compiled with.
    /// </summary>
    [Embedded]
    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    internal sealed class RefSafetyRulesAttribute : Attribute
    {
        /// <summary>
        /// Holds the rules version passed to the constructor; it cannot change afterward.
        /// </summary>
        public readonly int Version;

        /// <summary>
        /// Stores the given version unchanged.
        /// </summary>
        public RefSafetyRulesAttribute(int version)
        {
            Version = version;
        }

    }
}   
namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// Indicates that a type has been added to an assembly by the compiler.
    /// </summary>
    internal sealed class EmbeddedAttribute : Attribute
    {
    }
}
