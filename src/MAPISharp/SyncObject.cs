/*
 * Wraps a Monitor lock on a private object and calls an observer's OnEnter hook right after
 * acquiring it and its OnLeave hook right before releasing it, so the hooks always run while the
 * lock is held.
 */
using System;

namespace MAPISharp {
    /// <summary>
    /// synchronization object
    /// </summary>
    internal class SyncObject : ISyncObjectObserver {
        private Object Sync;
        private ISyncObjectObserver observer;

        public SyncObject() {
            Sync = new Object();
            // Defaults to this instance, so the virtual no-op hooks run until SetObserver replaces
            // them.
            observer = this;
        }

        /// <summary>
        /// enter lock...
        /// </summary>
        public void Enter(bool ex) {
            System.Threading.Monitor.Enter(Sync);
            observer.OnEnter();
        }

        /// <summary>
        /// leave lock...
        /// </summary>
        public void Leave() {
            // Leave without a matching Enter on the same thread makes Monitor.Exit throw
            // SynchronizationLockException.
            observer.OnLeave();
            System.Threading.Monitor.Exit(Sync);
        }

        public virtual void OnEnter() {
        }

        public virtual void OnLeave() {
        }

        public void SetObserver(ISyncObjectObserver value) {
            try {
                // Swapping under the same lock stops other threads from replacing the observer
                // while one thread is between Enter and Leave.
                System.Threading.Monitor.Enter(Sync);
                observer = value;
            } finally {
                System.Threading.Monitor.Exit(Sync);
            }
        }
    }
}
