/*
 * Immutable description of a service: the type it is exposed as, its implementation type and an
 * ownership flag; the constructor rejects null types.
 */
using System;

namespace DrameLor.Framework.Core.Lifecycle
{
    public readonly struct FrameworkServiceInfo
    {
        public Type ServiceType { get; }
        public Type ImplementationType { get; }
        public bool Owned { get; }

        public FrameworkServiceInfo(
            Type serviceType,
            Type implementationType,
            bool owned)
        {
            // default(FrameworkServiceInfo) skips this constructor and leaves both types null.
            ServiceType = serviceType
                ?? throw new ArgumentNullException(nameof(serviceType));

            ImplementationType = implementationType
                ?? throw new ArgumentNullException(nameof(implementationType));

            Owned = owned;
        }
    }
}
