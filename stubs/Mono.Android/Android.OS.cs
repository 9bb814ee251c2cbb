// Stand-in for Android.OS of Mono.Android: the main thread's Looper and Handler, Build.VERSION and Bundle.
// The device's main thread is the thread that calls Looper.MainLooper.Bind(); the host runs its messages
// with RunPending().
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.OS
{
    public sealed class Looper
    {
        readonly object _lock = new object();
        readonly List<(long Due, Action Action)> _messages = new List<(long, Action)>();
        readonly Stopwatch _clock = Stopwatch.StartNew();
        Thread? _thread;

        Looper()
        {
        }

        public static Looper MainLooper { get; } = new Looper();

        /// <summary>Stand-in: true on the thread bound as the main thread.</summary>
        public bool IsCurrentThread => _thread == Thread.CurrentThread;

        /// <summary>
        /// Stand-in: makes the calling thread the main thread; awaits of app code on it come back to it.
        /// </summary>
        public void Bind()
        {
            _thread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(this));
        }

        public void Post(Action action) => PostDelayed(action, 0);

        public void PostDelayed(Action action, long delayMillis)
        {
            lock (_lock)
            {
                var due = _clock.ElapsedMilliseconds + delayMillis;
                // Messages of the same due time run in the order they were posted.
                var index = _messages.FindLastIndex(m => m.Due <= due) + 1;
                _messages.Insert(index, (due, action));
            }
        }

        /// <summary>
        /// Stand-in: on the main thread, runs the messages that are due, including those they post
        /// for now; true if any ran.
        /// </summary>
        public bool RunPending()
        {
            var ran = false;
            while (true)
            {
                Action action;
                lock (_lock)
                {
                    if (_messages.Count == 0 || _messages[0].Due > _clock.ElapsedMilliseconds)
                    {
                        return ran;
                    }

                    action = _messages[0].Action;
                    _messages.RemoveAt(0);
                }

                ran = true;
                action();
            }
        }

        sealed class LooperSynchronizationContext : SynchronizationContext
        {
            readonly Looper _looper;

            public LooperSynchronizationContext(Looper looper)
            {
                _looper = looper;
            }

            public override void Post(SendOrPostCallback d, object? state) => _looper.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object? state)
            {
                if (_looper.IsCurrentThread)
                {
                    d(state);
                    return;
                }

                using (var done = new ManualResetEventSlim())
                {
                    _looper.Post(() =>
                    {
                        try
                        {
                            d(state);
                        }
                        finally
                        {
                            done.Set();
                        }
                    });
                    done.Wait();
                }
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }

    public class Handler : Java.Lang.Object
    {
        readonly Looper _looper;

        public Handler(Looper looper)
        {
            _looper = looper;
        }

        public bool Post(Action action)
        {
            _looper.Post(action);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            _looper.PostDelayed(action, delayMillis);
            return true;
        }
    }

    public enum BuildVersionCodes
    {
        O = 26,
        Q = 29,
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>The stand-in device runs Android 10.</summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;
        }
    }

    public sealed class Bundle : Java.Lang.Object
    {
    }

    /// <summary>A window's token; views of this device are in no window.</summary>
    public interface IBinder
    {
    }
}
