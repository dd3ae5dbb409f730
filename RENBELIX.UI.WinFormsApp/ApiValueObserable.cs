using System;
using System.Collections.Generic;

namespace RENBELIX.UI.WinFormsApp
{
    /// <summary>
    /// Hands the values posted to the local listener on to the windows that subscribed. The
    /// subscribers are shared by every instance, since the listener makes its controller anew for
    /// each request.
    /// </summary>
    public class ApiValueObserable<T> : IObservable<T>
    {
        private static readonly List<IObserver<T>> observers = new List<IObserver<T>>();

        public IDisposable Subscribe(IObserver<T> observer)
        {
            lock (observers)
            {
                if (!observers.Contains(observer))
                    observers.Add(observer);
            }
            return new Unsubscriber(observer);
        }

        public void Publish(T value)
        {
            IObserver<T>[] current;
            lock (observers)
            {
                current = observers.ToArray();
            }
            foreach (IObserver<T> observer in current)
            {
                observer.OnNext(value);
            }
        }

        private class Unsubscriber : IDisposable
        {
            private readonly IObserver<T> observer;

            public Unsubscriber(IObserver<T> observer)
            {
                this.observer = observer;
            }

            public void Dispose()
            {
                lock (observers)
                {
                    observers.Remove(observer);
                }
            }
        }
    }
}
