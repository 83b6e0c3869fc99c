/*
 * Filters log calls by a minimum level and fans each accepted entry out to a list of outputs. All
 * outputs receive the same LogEntry and so the same timestamp; an output that throws is reported
 * to the Unity console and the remaining outputs still run. After Dispose, logging, changing
 * outputs and setting the level throw ObjectDisposedException.
 */
using System;
using System.Collections.Generic;

namespace DrameLor.Framework.Core.Logging
{
    public sealed class LogService : ILogService, IDisposable
    {
        private readonly List<ILogOutput> _outputs = new List<ILogOutput>();
        private bool _disposed;
        private bool _isWriting;
        /// <summary>
        /// Starts at default(LogLevel); entries below it are dropped.
        /// </summary>
        private LogLevel _minimumLevel;

        public LogLevel MinimumLevel
        {
            get => _minimumLevel;
            set
            {
                ThrowIfDisposed();

                if (!Enum.IsDefined(typeof(LogLevel), value))
                    throw new ArgumentOutOfRangeException(nameof(value));

                _minimumLevel = value;
            }
        }

        public LogService(params ILogOutput[] outputs)
        {
            if (outputs == null)
                throw new ArgumentNullException(nameof(outputs));

            for (int i = 0; i < outputs.Length; i++)
                AddOutput(outputs[i]);
        }

        public void AddOutput(ILogOutput output)
        {
            ThrowIfDisposed();

            if (output == null)
                throw new ArgumentNullException(nameof(output));

            // Duplicates are detected through the output's equality, so one output cannot receive
            // each entry twice.
            if (_outputs.Contains(output))
                throw new InvalidOperationException(
                    "Log output is already registered.");

            _outputs.Add(output);
        }

        public bool RemoveOutput(ILogOutput output)
        {
            ThrowIfDisposed();

            if (output == null)
                throw new ArgumentNullException(nameof(output));

            return _outputs.Remove(output);
        }

        public void Debug(string message, string category = null)
        {
            Log(LogLevel.Debug, message, category);
        }

        public void Info(string message, string category = null)
        {
            Log(LogLevel.Info, message, category);
        }

        public void Warning(string message, string category = null)
        {
            Log(LogLevel.Warning, message, category);
        }

        public void Error(
            string message,
            string category = null,
            Exception exception = null)
        {
            Log(LogLevel.Error, message, category, exception);
        }

        public void Log(
            LogLevel level,
            string message,
            string category = null,
            Exception exception = null)
        {
            ThrowIfDisposed();

            // Undefined values are rejected even when they would fall below the minimum level.
            if (!Enum.IsDefined(typeof(LogLevel), level))
                throw new ArgumentOutOfRangeException(nameof(level));

            // Relies on LogLevel's numeric order; a lower level is dropped before any entry is
            // built.
            if (level < _minimumLevel)
                return;

            // An entry logged from inside an output's Write during this call is dropped rather
            // than recursing.
            if (_isWriting)
                return;

            var entry = new LogEntry(
                level,
                message,
                category,
                exception);

            _isWriting = true;

            try
            {
                // The snapshot lets an output add or remove outputs during Write without breaking
                // this loop; such changes apply from the next entry.
                ILogOutput[] snapshot = _outputs.ToArray();

                for (int i = 0; i < snapshot.Length; i++)
                {
                    try
                    {
                        snapshot[i].Write(entry);
                    }
                    catch (Exception outputException)
                    {
                        // Reported through Unity directly, since logging through this service here
                        // would be dropped by _isWriting.
                        UnityEngine.Debug.LogException(outputException);
                    }
                }
            }
            finally
            {
                _isWriting = false;
            }
        }

        public void Dispose()
        {
            if (_disposed)
                return;

            _disposed = true;
            // Clearing releases the outputs without disposing them.
            _outputs.Clear();
        }

        private void ThrowIfDisposed()
        {
            if (_disposed)
                throw new ObjectDisposedException(nameof(LogService));
        }
    }
}
