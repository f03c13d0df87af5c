/*
 * Takes a monitor lock on an object within a time limit and returns it as an IDisposable, so that
 * a using block releases the lock when it ends. The wait starts as soon as Try is called, and if
 * it runs out a private exception is thrown and no lock is held.
 */
namespace Torrimex.Toolkit.DisposableBase
{
    using System;
    using System.Threading;

    public class TimeLock
    {
        #region Nested Types

        private class DisposableLock : IDisposable
        {
            private readonly Object Obj;

            public DisposableLock(Object obj, TimeSpan timeSpan)
            {
                Obj = obj;
                // On timeout the constructor throws, so no instance exists whose Dispose would
                // exit a lock that was never taken.
                if (!Monitor.TryEnter(obj, timeSpan))
                {
                    throw new TimeLockException();
                }
            }

            #region IDisposable Members

            public void Dispose()
            {
                // Must run on the thread that took the lock, as Monitor requires.
                Monitor.Exit(Obj);
            }

            #endregion

            public static readonly TimeSpan DefaultTimeSpan = TimeSpan.FromMinutes(5);
        }

        private class TimeLockException : Exception
        {
            public TimeLockException() : base("Time out on lock.")
            {
            }
        }

        #endregion

        /// <summary>
        /// Waits up to the five-minute default.
        /// </summary>
        public static IDisposable Try(Object obj)
        {
            return new DisposableLock(obj, DisposableLock.DefaultTimeSpan);
        }

        public static IDisposable Try(Object obj, TimeSpan timeSpan)
        {
            return new DisposableLock(obj, timeSpan);
        }
    }
}
