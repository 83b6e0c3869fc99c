using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The engine stand-in is static, so tests run one at a time, each on a freshly reset engine.
/// </summary>
[Collection("Engine")]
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
