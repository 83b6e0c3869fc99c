/*
 * Runs a set of FrameworkRoot components through a one-shot lifecycle. It resolves dependency
 * order and gives every root the shared context, then calls Compose, InitializeAsync and Run,
 * phase by phase, on the roots implementing them. StartAsync and StopAsync each return a task
 * completed by a background method; stopping cancels startup through a shared token source, waits
 * for it, then shuts down. Shutdown runs once, calls Shutdown on started roots in reverse order
 * and disposes the context's services. StateChanged reports each state change.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace DrameLor.Framework.Core.Lifecycle
{
    public sealed class FrameworkLifecycle
    {
        private readonly List<FrameworkRoot> _discoveredRoots;
        private readonly FrameworkContext _parentContext;
        /// <summary>
        /// Roots whose phase method has been called, including one that threw; only these get
        /// Shutdown.
        /// </summary>
        private readonly List<FrameworkRoot> _startedRoots = new List<FrameworkRoot>();
        /// <summary>
        /// Cancelled by StopAsync and linked into the startup token, so a stop interrupts startup
        /// at its next check.
        /// </summary>
        private readonly CancellationTokenSource _stopCancellation = new CancellationTokenSource();

        private List<FrameworkRoot> _orderedRoots;
        private Task _startupTask;
        private Task _stopTask;
        private bool _startRequested;
        private bool _stopRequested;
        private bool _shutdownCompleted;

        public event Action<FrameworkState> StateChanged;

        public FrameworkContext Context { get; private set; }

        public FrameworkState State { get; private set; } = FrameworkState.Created;

        public Exception LastError { get; private set; }

        public IReadOnlyList<FrameworkRoot> GetRootsSnapshot()
        {
            // Before startup resolves the order, this returns the discovered order, afterwards the
            // dependency order; either way it returns a copy.
            return Array.AsReadOnly((_orderedRoots ?? _discoveredRoots).ToArray());
        }

        public IReadOnlyList<FrameworkRoot> GetStartedRootsSnapshot()
        {
            return Array.AsReadOnly(_startedRoots.ToArray());
        }

        public FrameworkLifecycle(IEnumerable<FrameworkRoot> roots, FrameworkContext parentContext = null)
        {
            if (roots == null)
                throw new ArgumentNullException(nameof(roots));

            _discoveredRoots = new List<FrameworkRoot>(roots);
            _parentContext = parentContext;
        }

        public Task StartAsync(CancellationToken cancellationToken = default)
        {
            // Start is allowed once and never after a stop request.
            if (_startRequested || _stopRequested)
                throw new InvalidOperationException("Framework lifecycle cannot be started again.");

            _startRequested = true;
            // RunContinuationsAsynchronously keeps callers' continuations from running inline
            // inside the lifecycle's own completion code.
            var completion = new TaskCompletionSource<bool>(
                TaskCreationOptions.RunContinuationsAsynchronously);

            _startupTask = completion.Task;
            // Not awaited here; ExecuteStartupAsync moves any outcome, including cancellation,
            // onto the returned task.
            _ = ExecuteStartupAsync(cancellationToken, completion);

            return _startupTask;
        }

        private async Task ExecuteStartupAsync(
            CancellationToken cancellationToken,
            TaskCompletionSource<bool> completion)
        {
            try
            {
                await StartInternalAsync(cancellationToken);
                completion.TrySetResult(true);
            }
            catch (OperationCanceledException exception)
            {
                completion.TrySetCanceled(exception.CancellationToken);
            }
            catch (Exception exception)
            {
                completion.TrySetException(exception);
            }
        }

        private async Task StartInternalAsync(CancellationToken externalCancellation)
        {
            using var linkedCancellation = CancellationTokenSource.CreateLinkedTokenSource(
                externalCancellation,
                _stopCancellation.Token);

            var token = linkedCancellation.Token;

            try
            {
                token.ThrowIfCancellationRequested();

                // Resolve throws on null, duplicate, circular or missing roots; that lands in the
                // general catch below and marks the lifecycle Failed.
                _orderedRoots = RootDependencyResolver.Resolve(_discoveredRoots, _parentContext);
                Context = new FrameworkContext(_orderedRoots, _parentContext);

                foreach (var root in _orderedRoots)
                {
                    token.ThrowIfCancellationRequested();
                    root.SetContext(Context);
                }

                SetState(FrameworkState.Composing);

                foreach (var root in _orderedRoots)
                {
                    token.ThrowIfCancellationRequested();

                    if (root is IComposable composable)
                    {
                        // Registered before the call so a root whose Compose throws is still shut
                        // down.
                        RegisterStartedRoot(root);
                        composable.Compose();
                    }
                }

                token.ThrowIfCancellationRequested();
                SetState(FrameworkState.Initializing);

                foreach (var root in _orderedRoots)
                {
                    token.ThrowIfCancellationRequested();

                    if (root is IInitializable initializable)
                    {
                        RegisterStartedRoot(root);
                        // Initialization is sequential: each root finishes before the next starts,
                        // so dependents initialize after their dependencies.
                        await initializable.InitializeAsync(token);
                    }
                }

                token.ThrowIfCancellationRequested();

                foreach (var root in _orderedRoots)
                {
                    token.ThrowIfCancellationRequested();

                    if (root is IRunnable runnable)
                    {
                        RegisterStartedRoot(root);
                        runnable.Run();
                    }
                }

                token.ThrowIfCancellationRequested();

                // A stop request surfaces as cancellation here so the finally block shuts down
                // instead of entering Running.
                if (_stopRequested)
                    throw new OperationCanceledException(token);

                SetState(FrameworkState.Running);
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested)
            {
                // Cancellation rethrows without marking Failed, so shutdown ends in Stopped; an
                // OperationCanceledException thrown while this token is not cancelled is treated
                // as a failure.
                throw;
            }
            catch (Exception exception)
            {
                LastError = exception;
                SetState(FrameworkState.Failed);
                throw;
            }
            finally
            {
                // Any exit other than Running, whether cancelled or failed, shuts down the roots
                // started so far.
                if (State != FrameworkState.Running)
                    PerformShutdown();
            }
        }

        private void RegisterStartedRoot(FrameworkRoot root)
        {
            if (_startedRoots.Contains(root) == false)
                _startedRoots.Add(root);
        }

        public Task StopAsync()
        {
            if (_stopTask != null)
                return _stopTask;

            var completion = new TaskCompletionSource<bool>(
                TaskCreationOptions.RunContinuationsAsynchronously);

            _stopTask = completion.Task;
            // A stop before StartAsync also blocks any later start.
            _stopRequested = true;
            _stopCancellation.Cancel();
            _ = ExecuteStopAsync(completion);

            return _stopTask;
        }

        private async Task ExecuteStopAsync(TaskCompletionSource<bool> completion)
        {
            try
            {
                await StopInternalAsync();
                completion.TrySetResult(true);
            }
            catch (Exception exception)
            {
                completion.TrySetException(exception);
            }
        }

        private async Task StopInternalAsync()
        {
            if (_startupTask != null)
            {
                try
                {
                    // Startup errors are already reported through the startup task, so only its
                    // completion matters here.
                    await _startupTask;
                }
                catch (Exception)
                {
                }
            }

            PerformShutdown();
        }

        private void PerformShutdown()
        {
            // Runs once; both the startup finally block and StopAsync can reach it.
            if (_shutdownCompleted)
                return;

            _shutdownCompleted = true;

            // After a failure the state stays Failed rather than moving through ShuttingDown to
            // Stopped.
            var isFailure = State == FrameworkState.Failed;

            if (!isFailure)
                SetState(FrameworkState.ShuttingDown);

            if (_orderedRoots != null)
            {
                // Reverse order shuts dependents down before the roots they depend on, and one
                // root's error is logged without stopping the rest. Example: order B, A, C with
                // all started gives C, A, B.
                for (var i = _orderedRoots.Count - 1; i >= 0; i--)
                {
                    var root = _orderedRoots[i];

                    if (_startedRoots.Contains(root) == false)
                        continue;

                    try
                    {
                        if (root is IShutdownable shutdownable)
                            shutdownable.Shutdown();
                    }
                    catch (Exception exception)
                    {
                        Debug.LogException(exception);
                    }
                }
            }

            // Context is null if startup never got past dependency resolution, including a stop
            // before any start.
            Context?.DisposeServices();

            if (!isFailure)
                SetState(FrameworkState.Stopped);
        }

        private void SetState(FrameworkState state)
        {
            // Repeated states raise no event, and handler exceptions are logged so they cannot
            // break the lifecycle.
            if (State == state)
                return;

            State = state;

            try
            {
                StateChanged?.Invoke(state);
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
        }
    }
}
