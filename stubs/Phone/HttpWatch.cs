// Part of the phone: counts the HTTP requests in flight, so the phone waits for the app's answers.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace DorraNor.Phone
{
    /// <summary>
    /// Listens to HttpClient's diagnostic events; InFlight is the number of requests sent and
    /// not yet answered.
    /// </summary>
    sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        static IDisposable subscription;
        static int inFlight;

        public static int InFlight => Volatile.Read(ref inFlight);

        public static void Start()
        {
            subscription ??= DiagnosticListener.AllListeners.Subscribe(new HttpWatch());
        }

        public void OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
                listener.Subscribe(this, (Predicate<string>)(name => true));
        }

        public void OnNext(KeyValuePair<string, object> e)
        {
            if (e.Key == "System.Net.Http.HttpRequestOut.Start")
                Interlocked.Increment(ref inFlight);
            else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
                Interlocked.Decrement(ref inFlight);
        }

        public void OnCompleted()
        {
        }

        public void OnError(Exception error)
        {
        }
    }
}
