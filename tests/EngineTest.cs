using System;
using UnityEngine;

/// <summary>
/// The engine stand-in is static, so tests run one at a time, each on a freshly reset engine.
/// </summary>
public abstract class EngineTest : IDisposable
{
    protected EngineTest()
    {
        EngineHost.Reset();
    }

    public virtual void Dispose()
    {
        EngineHost.Reset();
    }
}
