// Part of the stand-in Android phone (stubs/Device), for running the app on Linux: the Forms main
// thread, a dedicated thread running posted work in order, with its SynchronizationContext.
using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Selvenor.Smartscan.Device
{
    sealed class MainLoop : SynchronizationContext, IDisposable
    {
        readonly BlockingCollection<WorkItem> queue = new BlockingCollection<WorkItem>();
        readonly Thread thread;
        volatile bool executing;
        long lastWork = System.Environment.TickCount64;

        public MainLoop()
        {
            thread = new Thread(Run) { IsBackground = true, Name = "Forms main thread" };
            thread.Start();
        }

        /// <summary>Runs on the main thread after each piece of the app's work.</summary>
        public Action AfterWork { get; set; }

        /// <summary>Receives what the app's work threw (an Android app would crash).</summary>
        public Action<Exception> Error { get; set; }

        public bool IsMainThread => Thread.CurrentThread == thread;

        public override void Post(SendOrPostCallback d, object state) => Enqueue(d, state, true);

        public override void Send(SendOrPostCallback d, object state)
        {
            Invoke(() =>
            {
                d(state);
                return true;
            }, Timeout.InfiniteTimeSpan, true);
        }

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>
        /// Runs f on the main thread and returns its result. Quiet work (the device looking at the
        /// screen) does not count as the app being busy. Throws TimeoutException when the main
        /// thread stays blocked.
        /// </summary>
        public T Invoke<T>(Func<T> f, TimeSpan timeout, bool counts)
        {
            if (IsMainThread)
            {
                return f();
            }

            var result = default(T);
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                Enqueue(_ =>
                {
                    try
                    {
                        result = f();
                    }
                    catch (Exception ex)
                    {
                        error = ExceptionDispatchInfo.Capture(ex);
                    }
                    finally
                    {
                        done.Set();
                    }
                }, null, counts);
                if (!done.Wait(timeout))
                {
                    throw new TimeoutException("The app's main thread is not responding.");
                }
            }

            error?.Throw();
            return result;
        }

        /// <summary>
        /// Waits until the main thread has had no work for the quiet time and no thread-pool work
        /// is queued; false when max passes first.
        /// </summary>
        public bool WaitIdle(TimeSpan quiet, TimeSpan max)
        {
            var deadline = System.Environment.TickCount64 + (long)max.TotalMilliseconds;
            while (System.Environment.TickCount64 < deadline)
            {
                var since = System.Environment.TickCount64 - Interlocked.Read(ref lastWork);
                if (queue.Count == 0 && !executing && since >= quiet.TotalMilliseconds && ThreadPool.PendingWorkItemCount == 0)
                {
                    return true;
                }

                Thread.Sleep(20);
            }

            return false;
        }

        public void Dispose()
        {
            queue.CompleteAdding();
            if (!IsMainThread)
            {
                thread.Join(TimeSpan.FromSeconds(5));
            }
        }

        void Enqueue(SendOrPostCallback d, object state, bool counts)
        {
            if (counts)
            {
                Interlocked.Exchange(ref lastWork, System.Environment.TickCount64);
            }

            try
            {
                queue.Add(new WorkItem(d, state, counts));
            }
            catch (InvalidOperationException)
            {
                // The phone is switched off: late work from the app is dropped.
            }
        }

        void Run()
        {
            SetSynchronizationContext(this);
            foreach (var item in queue.GetConsumingEnumerable())
            {
                if (item.Counts)
                {
                    executing = true;
                }

                Guarded(() => item.Callback(item.State));
                if (item.Counts)
                {
                    Guarded(AfterWork);
                    Interlocked.Exchange(ref lastWork, System.Environment.TickCount64);
                    executing = false;
                }
            }
        }

        void Guarded(Action action)
        {
            try
            {
                action?.Invoke();
            }
            catch (Exception ex)
            {
                Error?.Invoke(ex);
            }
        }

        readonly struct WorkItem
        {
            public WorkItem(SendOrPostCallback callback, object state, bool counts)
            {
                Callback = callback;
                State = state;
                Counts = counts;
            }

            public SendOrPostCallback Callback { get; }

            public object State { get; }

            public bool Counts { get; }
        }
    }
}
