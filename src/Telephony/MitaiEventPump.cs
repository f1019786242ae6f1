namespace SyriFen.Telephony
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using Research.MiTaiClassLib;

    /// <summary>
    /// Distributes mitai events by monitor handle.
    /// </summary>
    internal class MitaiEventPump
    {
        // ReSharper disable InconsistentNaming
        readonly Dictionary<int, List<System.Action<MiTaiEvent2>>> clients;
        // ReSharper restore InconsistentNaming
        readonly object sync = new object();


        public MitaiEventPump()
        {
            clients = new Dictionary<int, List<System.Action<MiTaiEvent2>>>();
        }

        [DebuggerStepThrough]
        public void Pump(int monitor, MiTaiEvent2 mitaiEvent)
        {
            List<System.Action<MiTaiEvent2>> actions;
            lock (sync)
            {
                // Listeners run inside the lock, so a listener that registers or trades listeners
                // on another thread's pump can deadlock. They run from a copy of the list, so a
                // listener added to it while they run gets the next event, not this one.
                if (clients.TryGetValue(monitor, out actions))
                {
                   new List<System.Action<MiTaiEvent2>>(actions).ForEach(method => method(mitaiEvent));
                }
            }
        }

        public void AddListener(int monitor, System.Action<MiTaiEvent2> action)
        {
            // -1 marks a line with no monitor; listeners for it are never stored.
            if (monitor == -1)
                return;

            lock (sync)
            {
                List<System.Action<MiTaiEvent2>> actions;
                if (clients.TryGetValue(monitor, out actions))
                    actions.Add(action);
                else
                {
                    actions = new List<System.Action<MiTaiEvent2>> {action};
                    lock(clients)
                        clients.Add(monitor, actions);
                }
            }
        }

        public void TradeListeners(int oldMonitor, int newMonitor)
        {
            lock (sync)
            {
                List<System.Action<MiTaiEvent2>> actions;
                if (clients.TryGetValue(oldMonitor, out actions))
                {
                    clients.Remove(oldMonitor);
                    // Joins the listeners newMonitor already has. If oldMonitor has none, nothing
                    // moves and newMonitor stays as it was.
                    List<System.Action<MiTaiEvent2>> present;
                    if (clients.TryGetValue(newMonitor, out present))
                        present.AddRange(actions);
                    else
                        clients.Add(newMonitor, actions);
                }
            }
        }

        public void ClearListeners(int monitor)
        {
            // Unlike the other members, this does not take the sync lock.
            List<System.Action<MiTaiEvent2>> actions;
            if (clients.TryGetValue(monitor, out actions))
                actions.Clear();

            clients.Remove(monitor);
        }
    }
}
