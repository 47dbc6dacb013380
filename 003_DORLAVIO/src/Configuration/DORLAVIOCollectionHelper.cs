/*
 * Copies a non-generic collection into a new typed array while holding its SyncRoot lock.
 */
using System;

namespace DORLAVIO.Configuration
{
    #region Extensions

    public static class DORLAVIOCollectionHelper
    {
        public static T[] ToArray<T>(this System.Collections.ICollection This)
        {
            // Count and CopyTo agree only if writers also lock SyncRoot.
            lock (This.SyncRoot)
            {
                T[] d = new T[This.Count];
                This.CopyTo(d, 0);
                return d;
            }
        }
    }
    #endregion
}
