// Stands in for the phone's UI thread: one thread running a queue of work.
using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Solmedex.Host
{
    public sealed class UiContext : SynchronizationContext, IDisposable
    {
        private readonly BlockingCollection<(SendOrPostCallback, object)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
        private readonly Thread thread;
        private int pending;

        public UiContext(Action<Exception> onError)
        {
            OnError = onError;
            thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
            thread.Start();
        }

        public Action<Exception> OnError { get; }

        public bool IsBusy
        {
            get { return Volatile.Read(ref pending) > 0; }
        }

        /// <summary>
        /// The base SynchronizationContext queues work to the thread pool, but this one queues it
        /// to its single UI thread, and after Dispose it drops posted work without an error.
        /// </summary>
        public override void Post(SendOrPostCallback d, object state)
        {
            lock (queue)
            {
                if (!queue.IsAddingCompleted)
                {
                    Interlocked.Increment(ref pending);
                    queue.Add((d, state));
                }
            }
        }

        /// <summary>
        /// The base SynchronizationContext runs the callback on the caller's thread, but this one
        /// blocks until the UI thread has run it and then rethrows any exception the callback
        /// raised.
        /// </summary>
        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == thread)
            {
                d(state);
                return;
            }
            if (queue.IsAddingCompleted)
            {
                throw new ObjectDisposedException(nameof(UiContext));
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(s =>
                {
                    try
                    {
                        d(s);
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                    finally
                    {
                        done.Set();
                    }
                }, state);
                done.Wait();
            }
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        public T Invoke<T>(Func<T> func)
        {
            T result = default;
            Send(_ => result = func(), null);
            return result;
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }

        public void Dispose()
        {
            lock (queue)
            {
                queue.CompleteAdding();
            }
        }

        private void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var (d, state) in queue.GetConsumingEnumerable())
            {
                try
                {
                    d(state);
                }
                catch (Exception ex)
                {
                    OnError(ex);
                }
                finally
                {
                    Interlocked.Decrement(ref pending);
                }
            }
        }
    }
}
