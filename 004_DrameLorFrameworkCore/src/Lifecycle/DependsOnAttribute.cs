/*
 * Marks a class as depending on another root type; several can be stacked, subclasses inherit
 * them, and a null type is rejected.
 */
using System;

namespace DrameLor.Framework.Core.Lifecycle
{
    [AttributeUsage(
        AttributeTargets.Class,
        AllowMultiple = true,
        Inherited = true)]
    public sealed class DependsOnAttribute : Attribute
    {
        public Type RootType { get; }

        public DependsOnAttribute(Type rootType)
        {
            RootType = rootType ?? throw new ArgumentNullException(nameof(rootType));
        }
    }
}
