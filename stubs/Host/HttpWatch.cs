// Counts the HTTP requests in flight in this process, as the HTTP handler's diagnostics report them.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Solmedex.Host
{
    public sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        private static readonly HttpWatch instance = new HttpWatch();
        private int inFlight;

        static HttpWatch()
        {
            DiagnosticListener.AllListeners.Subscribe(instance);
        }

        public static int InFlight
        {
            get { return Volatile.Read(ref instance.inFlight); }
        }

        public void OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
            {
                listener.Subscribe(this, name => name == "System.Net.Http.Request" || name == "System.Net.Http.Response");
            }
        }

        public void OnNext(KeyValuePair<string, object> e)
        {
            if (e.Key == "System.Net.Http.Request")
            {
                Interlocked.Increment(ref inFlight);
            }
            else if (e.Key == "System.Net.Http.Response")
            {
                Interlocked.Decrement(ref inFlight);
            }
        }

        public void OnCompleted()
        {
        }

        public void OnError(Exception error)
        {
        }
    }
}
