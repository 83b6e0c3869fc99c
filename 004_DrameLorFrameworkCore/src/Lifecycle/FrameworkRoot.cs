/*
 * Base component for framework roots; the lifecycle sets its context once before any Compose, and
 * a second assignment throws.
 */
using System;
using UnityEngine;

namespace DrameLor.Framework.Core.Lifecycle
{
    public abstract class FrameworkRoot : MonoBehaviour
    {
        public FrameworkContext Context { get; private set; }

        internal void SetContext(FrameworkContext context)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));

            if (Context != null)
                throw new InvalidOperationException(
                    $"Context already assigned to {GetType().Name}.");

            Context = context;
        }
    }
}
