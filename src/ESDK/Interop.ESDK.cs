/*
 * Bridges COM connection-point events to .NET handler registration. Each add_ method looks up the
 * source's connection point on first use, advises a new sink helper that carries just that one
 * handler, and keeps the helper, with its advise cookie, in a shared list. Each remove_ method
 * finds the first helper whose delegate for that event equals the handler, drops it from the list
 * and unadvises it by cookie. When that helper was the only one in the list, the method releases
 * the connection point RCW and clears both fields, so the next add_ call goes through Init again.
 * All these methods lock the provider instance itself.
 */
namespace ESDK
{
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    /// <summary>
    /// Provides access to a ESDK.IESDKXEvents_Event events source.
    /// </summary>
    internal sealed partial class IESDKXEvents_EventProvider : IESDKXEvents_Event, IDisposable
    {
        /// <summary>
        /// Registers a client error handler with its own sink helper and its own advise connection.
        /// Adding the same handler twice creates two helpers and two connections, and each must be
        /// removed separately.
        /// </summary>
        public void add_OnClientError(IESDKXEvents_OnClientErrorEventHandler handler)
        {
            // Every add_ and remove_ method takes this same lock on the provider instance, so
            // changes to the list and the connection point from different threads never
            // interleave.
            System.Threading.Monitor.Enter(this);
            try
            {
                //if our ConnectionPoint is invalid then initializ
                if (m_ConnectionPoint == null)
                {
                    // Reached on the first registration for any event, and again after a remove_
                    // method has released and nulled the connection point; Init also installs a
                    // fresh, empty helper list.
                    this.Init();
                }

                //hook up
                IESDKXEvents_SinkHelper helperObject = new IESDKXEvents_SinkHelper();
                int cookie = 0;
                // Advise connects the helper to the COM source and returns the cookie that
                // Unadvise needs later; if it throws, the helper is never added to the list and
                // the finally block still releases the lock.
                m_ConnectionPoint.Advise(helperObject, out cookie);
                // Keeping the cookie on the helper lets the remove_ methods unadvise exactly this
                // connection without any separate lookup table.
                helperObject.m_dwCookie = cookie;
                // Only this one delegate field is set, so the helper serves the client error event
                // alone; the remove_ methods for other events skip it because their field on it
                // stays null.
                helperObject.m_OnClientErrorDelegate = handler;
                // The list keeps the helper referenced for as long as it is advised, and its count
                // across all events decides when a remove_ method releases the connection point.
                m_aEventSinkHelpers.Add(helperObject);
            }
            finally
            {
                // Runs even when Init or Advise throws, so a failed registration does not leave
                // the provider locked for later callers.
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Removes one client error registration: the first helper in list order whose client error
        /// delegate equals the handler. Delegate equality compares target and method, so a newly
        /// built delegate over the same instance method still matches. With no match, or before any
        /// add, the call does nothing.
        /// </summary>
        public void remove_OnClientError(IESDKXEvents_OnClientErrorEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // The list is null before the first add_ call and again after the last helper has
                // been removed; in both cases there is nothing to unadvise.
                if (m_aEventSinkHelpers != null)
                {
                    // cnt holds the size before any removal; the loop breaks right after its
                    // single RemoveAt, so the stale bound is never used to index the shortened
                    // list.
                    int cnt = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < cnt; i++)
                    {
                        IESDKXEvents_SinkHelper helper = (IESDKXEvents_SinkHelper)m_aEventSinkHelpers[i];
                        // The null check skips helpers that were created for other events, since
                        // each helper has only one delegate field set.
                        if (helper.m_OnClientErrorDelegate != null && helper.m_OnClientErrorDelegate.Equals(handler) == true)
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            // The helper has already left the list; unadvising by its stored
                            // cookie disconnects it from the source so the source stops calling
                            // into it.
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            // Example: with a client error helper and a status helper registered,
                            // cnt is 2 here, so the connection point is kept; removing the status
                            // handler later sees cnt 1 and releases it. The count covers helpers
                            // for all events, not just this one.
                            if (cnt <= 1)
                            {
                                //it's our responsibilty to release the RCW
                                //since the SDK client did a GetConnectionPoint
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                // With the field null, the next add_ call for any event takes the
                                // Init path and looks the connection point up again.
                                m_ConnectionPoint = null;
                                //remove empty object
                                m_aEventSinkHelpers = null;
                            }
                            // Stops at the first match, so when the same handler was added twice,
                            // one of its registrations stays advised.
                            break;
                        }
                    }	// end of for (int i = 0; i < cnt; i++)
                }
            }
            finally
            {
                // Exits the lock on every path, including when Unadvise or ReleaseComObject
                // throws.
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Registers a connect progress handler the same way: a new helper, its own Advise call and
        /// cookie, then the helper appended to the shared list.
        /// </summary>
        public void add_OnClientConnectProgress(IESDKXEvents_OnClientConnectProgressEventHandler handler)
        {
            // Shares the provider-wide lock, so a concurrent remove_ cannot null the connection
            // point between the null check below and the Advise call.
            System.Threading.Monitor.Enter(this);
            try
            {
                //if our ConnectionPoint is invalid then initializ
                if (m_ConnectionPoint == null)
                {
                    // After a full release by a remove_ method, this rebuilds both the connection
                    // point and an empty helper list before the new helper is added.
                    this.Init();
                }

                //hook up
                IESDKXEvents_SinkHelper helperObject = new IESDKXEvents_SinkHelper();
                int cookie = 0;
                // Each registration gets a separate advise connection on the one shared connection
                // point, so N handlers across all events mean N cookies.
                m_ConnectionPoint.Advise(helperObject, out cookie);
                helperObject.m_dwCookie = cookie;
                // The connect progress field is the only delegate set on this helper; it is the
                // field the matching remove_ method compares against.
                helperObject.m_OnClientConnectProgressDelegate = handler;
                // Appends in registration order; removal scans from index 0, so earlier
                // registrations of an equal handler are found first.
                m_aEventSinkHelpers.Add(helperObject);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Unregisters a connect progress handler by delegate equality and unadvises the matching
        /// helper's cookie; an unknown handler is ignored without error.
        /// </summary>
        public void remove_OnClientConnectProgress(IESDKXEvents_OnClientConnectProgressEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // Guards against the null list left after the connection point was released, which
                // the loop would otherwise dereference.
                if (m_aEventSinkHelpers != null)
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < cnt; i++)
                    {
                        // Every list entry is a sink helper, since the add_ methods add nothing
                        // else, so this cast holds for all entries.
                        IESDKXEvents_SinkHelper helper = (IESDKXEvents_SinkHelper)m_aEventSinkHelpers[i];
                        // Helpers for other events have a null connect progress field and fail
                        // this test, so only helpers created by add_OnClientConnectProgress can
                        // match.
                        if (helper.m_OnClientConnectProgressDelegate != null && helper.m_OnClientConnectProgressDelegate.Equals(handler) == true)
                        {
                            // Example: list [A error, B progress, C progress] with the handler
                            // equal to B's: i is 0, A is skipped; i is 1, B matches and is
                            // removed, leaving [A, C]; cnt was 3, so nothing is released.
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            // cnt <= 1 means this helper was the last one of any event kind, so no
                            // other registration still depends on the connection point.
                            if (cnt <= 1)
                            {
                                //it's our responsibilty to release the RCW
                                //since the SDK client did a GetConnectionPoint
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                // Together with the list becoming null below, this restores the
                                // state the provider had before its first registration.
                                m_ConnectionPoint = null;
                                //remove empty object
                                m_aEventSinkHelpers = null;
                            }
                            // Leaves the loop immediately, so later entries, now shifted down one
                            // index, are not examined.
                            break;
                        }
                    }	// end of for (int i = 0; i < cnt; i++)
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Registers a connected handler by advising a new sink helper that carries only this
        /// delegate.
        /// </summary>
        public void add_OnClientConnected(IESDKXEvents_OnClientConnectedEventHandler handler)
        {
            // Monitor.Enter on this means outside code that also locks the provider object would
            // contend with registrations.
            System.Threading.Monitor.Enter(this);
            try
            {
                //if our ConnectionPoint is invalid then initializ
                if (m_ConnectionPoint == null)
                {
                    // The null connection point is the signal for initialization; the list is not
                    // checked separately because Init always sets both.
                    this.Init();
                }

                //hook up
                IESDKXEvents_SinkHelper helperObject = new IESDKXEvents_SinkHelper();
                int cookie = 0;
                // The out cookie identifies this advise connection; it is copied to the helper
                // before the helper goes into the list.
                m_ConnectionPoint.Advise(helperObject, out cookie);
                helperObject.m_dwCookie = cookie;
                // Setting the delegate after Advise means the helper is briefly connected with no
                // handler; the lock does not stop the source from raising events during that
                // window.
                helperObject.m_OnClientConnectedDelegate = handler;
                // Stores the helper so the matching remove_ call can find it by its connected
                // delegate and cookie.
                m_aEventSinkHelpers.Add(helperObject);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Removes the first connected registration whose delegate equals the handler and unadvises
        /// it; if it was the last helper of any event, the connection point RCW is released.
        /// </summary>
        public void remove_OnClientConnected(IESDKXEvents_OnClientConnectedEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // A null list here means either no registration has ever been made or all have
                // been removed.
                if (m_aEventSinkHelpers != null)
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    // Scans by index from the front; the count was read once, which is valid
                    // because at most one element is removed before the break.
                    for (int i = 0; i < cnt; i++)
                    {
                        IESDKXEvents_SinkHelper helper = (IESDKXEvents_SinkHelper)m_aEventSinkHelpers[i];
                        // Compares with Equals on the stored delegate, so a multicast delegate
                        // only matches a handler with the same invocation list.
                        if (helper.m_OnClientConnectedDelegate != null && helper.m_OnClientConnectedDelegate.Equals(handler) == true)
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            // Uses the cookie saved at registration; the helper object itself is
                            // no longer in the list at this point.
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            // Example: three helpers registered and this is the first removal, so
                            // cnt is 3 and the connection point remains for the other two.
                            if (cnt <= 1)
                            {
                                //it's our responsibilty to release the RCW
                                //since the SDK client did a GetConnectionPoint
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                // Releasing and nulling happen only here, inside the last-helper
                                // branch; with other helpers present the connection point stays in
                                // use.
                                m_ConnectionPoint = null;
                                //remove empty object
                                m_aEventSinkHelpers = null;
                            }
                            // Ends the search once one registration is gone.
                            break;
                        }
                    }	// end of for (int i = 0; i < cnt; i++)
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Registers a disconnected handler with a fresh helper and advise cookie, initializing the
        /// connection point first when none is held.
        /// </summary>
        public void add_OnClientDisconnected(IESDKXEvents_OnClientDisconnectedEventHandler handler)
        {
            // Holds the provider lock across Init, Advise and the list append so these three steps
            // appear as one to other callers.
            System.Threading.Monitor.Enter(this);
            try
            {
                //if our ConnectionPoint is invalid then initializ
                if (m_ConnectionPoint == null)
                {
                    // Init replaces the helper list, which is correct here because the list is
                    // always null whenever the connection point is null.
                    this.Init();
                }

                //hook up
                IESDKXEvents_SinkHelper helperObject = new IESDKXEvents_SinkHelper();
                int cookie = 0;
                // If the source refuses the advise, the exception propagates to the caller and no
                // helper is recorded.
                m_ConnectionPoint.Advise(helperObject, out cookie);
                helperObject.m_dwCookie = cookie;
                // Only the disconnected delegate is filled in; other fields on this helper stay
                // null.
                helperObject.m_OnClientDisconnectedDelegate = handler;
                // The new helper raises the list count by one, which the remove_ methods later
                // read as cnt.
                m_aEventSinkHelpers.Add(helperObject);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Unregisters a disconnected handler; when the same handler was added several times, one
        /// call removes only the earliest registration.
        /// </summary>
        public void remove_OnClientDisconnected(IESDKXEvents_OnClientDisconnectedEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // Without this check, a remove after the last helper was released would fail on
                // the null list.
                if (m_aEventSinkHelpers != null)
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < cnt; i++)
                    {
                        // Reads the entry at index i before any removal, so the helper and its
                        // cookie remain available after RemoveAt.
                        IESDKXEvents_SinkHelper helper = (IESDKXEvents_SinkHelper)m_aEventSinkHelpers[i];
                        // Matching looks only at the disconnected field, so a handler registered
                        // for another event is never removed here.
                        if (helper.m_OnClientDisconnectedDelegate != null && helper.m_OnClientDisconnectedDelegate.Equals(handler) == true)
                        {
                            // Removing by index keeps the other helpers in their original order.
                            m_aEventSinkHelpers.RemoveAt(i);
                            // After this call the source no longer holds this connection, so its
                            // cookie becomes meaningless.
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            // Example: a single registered disconnected handler gives cnt 1, so
                            // the provider returns to its uninitialized state.
                            if (cnt <= 1)
                            {
                                //it's our responsibilty to release the RCW
                                //since the SDK client did a GetConnectionPoint
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                // Cleared right after the release so no later path can call
                                // through the released RCW.
                                m_ConnectionPoint = null;
                                //remove empty object
                                m_aEventSinkHelpers = null;
                            }
                            // Exits after the one removal; a second equal registration needs a
                            // second call.
                            break;
                        }
                    }	// end of for (int i = 0; i < cnt; i++)
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Registers a certificate keys handler through a new sink helper, advised separately on
        /// the shared connection point.
        /// </summary>
        public void add_OnClientCertificateKeys(IESDKXEvents_OnClientCertificateKeysEventHandler handler)
        {
            // The lock object is the provider itself, the same one used by every other
            // registration method here.
            System.Threading.Monitor.Enter(this);
            try
            {
                //if our ConnectionPoint is invalid then initializ
                if (m_ConnectionPoint == null)
                {
                    // A first registration of any event, or one made after a full release,
                    // initializes the connection point here.
                    this.Init();
                }

                //hook up
                IESDKXEvents_SinkHelper helperObject = new IESDKXEvents_SinkHelper();
                int cookie = 0;
                // The cookie is written into a local first and then onto the helper, so the helper
                // holds it before it joins the list.
                m_ConnectionPoint.Advise(helperObject, out cookie);
                helperObject.m_dwCookie = cookie;
                // The helper carries just the certificate keys delegate; the matching remove_
                // method tests this field.
                helperObject.m_OnClientCertificateKeysDelegate = handler;
                // The shared list mixes helpers for every event; the field that is non-null on
                // each one tells which event it serves.
                m_aEventSinkHelpers.Add(helperObject);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Removes the first registration of this certificate keys handler and unadvises it; a
        /// handler that was never added leaves everything as it is.
        /// </summary>
        public void remove_OnClientCertificateKeys(IESDKXEvents_OnClientCertificateKeysEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // Handles the released state, where the list is null, by doing nothing.
                if (m_aEventSinkHelpers != null)
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < cnt; i++)
                    {
                        // Index-based access, because the method removes by position once a match
                        // is found.
                        IESDKXEvents_SinkHelper helper = (IESDKXEvents_SinkHelper)m_aEventSinkHelpers[i];
                        // Skips helpers with a null certificate keys field, which covers helpers
                        // added for every other event.
                        if (helper.m_OnClientCertificateKeysDelegate != null && helper.m_OnClientCertificateKeysDelegate.Equals(handler) == true)
                        {
                            // Drops the helper from the list before unadvising, so the list no
                            // longer refers to it whether or not Unadvise succeeds.
                            m_aEventSinkHelpers.RemoveAt(i);
                            // Disconnects this one helper; other helpers stay advised on the same
                            // connection point.
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            // cnt counts all helpers before the removal, so 1 means the list is
                            // now empty.
                            if (cnt <= 1)
                            {
                                //it's our responsibilty to release the RCW
                                //since the SDK client did a GetConnectionPoint
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                // Setting the field to null is what later sends the add_ methods
                                // back to Init.
                                m_ConnectionPoint = null;
                                //remove empty object
                                m_aEventSinkHelpers = null;
                            }
                            // One match is enough; the method never removes more than one helper
                            // per call.
                            break;
                        }
                    }	// end of for (int i = 0; i < cnt; i++)
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Registers a handler for the client UID event, following the same sequence as the other
        /// add_ methods: lazy Init, Advise, record cookie and delegate, append.
        /// </summary>
        public void add_OnClientUID(IESDKXEvents_OnClientUIDEventHandler handler)
        {
            // Serializes this registration with every other add_ and remove_ call on the same
            // provider.
            System.Threading.Monitor.Enter(this);
            try
            {
                //if our ConnectionPoint is invalid then initializ
                if (m_ConnectionPoint == null)
                {
                    // Creates the connection point and list only when needed, so a provider with
                    // no handlers holds no connection point.
                    this.Init();
                }

                //hook up
                IESDKXEvents_SinkHelper helperObject = new IESDKXEvents_SinkHelper();
                int cookie = 0;
                // A separate Advise per handler means the source keeps one connection for each
                // registered handler.
                m_ConnectionPoint.Advise(helperObject, out cookie);
                helperObject.m_dwCookie = cookie;
                // The client UID delegate field is the one the matching remove_ method compares
                // against.
                helperObject.m_OnClientUIDDelegate = handler;
                // Recorded for later lookup by remove_OnClientUID and for the count that governs
                // release.
                m_aEventSinkHelpers.Add(helperObject);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Removes the earliest client UID registration equal to the handler and unadvises its
        /// cookie.
        /// </summary>
        public void remove_OnClientUID(IESDKXEvents_OnClientUIDEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // Nothing has been registered, or everything has been released, when the list is
                // null.
                if (m_aEventSinkHelpers != null)
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < cnt; i++)
                    {
                        // The entry is read into a local so its cookie remains available after
                        // RemoveAt shifts the list.
                        IESDKXEvents_SinkHelper helper = (IESDKXEvents_SinkHelper)m_aEventSinkHelpers[i];
                        // Requires both a non-null field and delegate equality, so helpers for
                        // other events never match.
                        if (helper.m_OnClientUIDDelegate != null && helper.m_OnClientUIDDelegate.Equals(handler) == true)
                        {
                            // Later entries move down one index; the break that follows keeps the
                            // loop from stepping over them with stale positions.
                            m_aEventSinkHelpers.RemoveAt(i);
                            // Stops event delivery to this helper from the source side.
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            // Example: after adding UID and logon handlers and removing the logon
                            // one, cnt is 1 on removing the UID handler, so the release branch
                            // runs.
                            if (cnt <= 1)
                            {
                                //it's our responsibilty to release the RCW
                                //since the SDK client did a GetConnectionPoint
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                // Nulls the released RCW reference so no other method here keeps
                                // using it.
                                m_ConnectionPoint = null;
                                //remove empty object
                                m_aEventSinkHelpers = null;
                            }
                            // Ends after removing one helper.
                            break;
                        }
                    }	// end of for (int i = 0; i < cnt; i++)
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Registers a logon handler with its own helper and advise cookie on the shared connection
        /// point.
        /// </summary>
        public void add_OnClientLogon(IESDKXEvents_OnClientLogonEventHandler handler)
        {
            // Taking the lock before the null check keeps two first registrations from both
            // running Init.
            System.Threading.Monitor.Enter(this);
            try
            {
                //if our ConnectionPoint is invalid then initializ
                if (m_ConnectionPoint == null)
                {
                    // Init looks up the connection point through the container kept from the
                    // constructor.
                    this.Init();
                }

                //hook up
                IESDKXEvents_SinkHelper helperObject = new IESDKXEvents_SinkHelper();
                int cookie = 0;
                // Connects the new helper; the cookie returned is unique to this connection.
                m_ConnectionPoint.Advise(helperObject, out cookie);
                helperObject.m_dwCookie = cookie;
                // Assigns only the logon delegate to this helper.
                helperObject.m_OnClientLogonDelegate = handler;
                // Appending increases the count used by the remove_ methods to detect the last
                // helper.
                m_aEventSinkHelpers.Add(helperObject);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Unregisters a logon handler; the first equal registration in list order is the one
        /// removed.
        /// </summary>
        public void remove_OnClientLogon(IESDKXEvents_OnClientLogonEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // Returns quietly when no helpers exist.
                if (m_aEventSinkHelpers != null)
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < cnt; i++)
                    {
                        // Entries are all sink helpers added by the add_ methods.
                        IESDKXEvents_SinkHelper helper = (IESDKXEvents_SinkHelper)m_aEventSinkHelpers[i];
                        // Helpers for other events carry a null logon field and are passed over.
                        if (helper.m_OnClientLogonDelegate != null && helper.m_OnClientLogonDelegate.Equals(handler) == true)
                        {
                            // Removes by position, keeping the remaining helpers in order.
                            m_aEventSinkHelpers.RemoveAt(i);
                            // The stored cookie identifies this helper's connection to the source.
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            // Only when this was the single remaining helper is the connection
                            // point released.
                            if (cnt <= 1)
                            {
                                //it's our responsibilty to release the RCW
                                //since the SDK client did a GetConnectionPoint
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                // After this, the provider behaves as newly constructed except
                                // that it still holds the container.
                                m_ConnectionPoint = null;
                                //remove empty object
                                m_aEventSinkHelpers = null;
                            }
                            // One registration removed per call.
                            break;
                        }
                    }	// end of for (int i = 0; i < cnt; i++)
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Registers a change password handler through a new, separately advised sink helper.
        /// </summary>
        public void add_OnClientChangePassword(IESDKXEvents_OnClientChangePasswordEventHandler handler)
        {
            // Same provider-wide lock as all other registration methods.
            System.Threading.Monitor.Enter(this);
            try
            {
                //if our ConnectionPoint is invalid then initializ
                if (m_ConnectionPoint == null)
                {
                    // Runs when no connection point is held, building the connection point and an
                    // empty list.
                    this.Init();
                }

                //hook up
                IESDKXEvents_SinkHelper helperObject = new IESDKXEvents_SinkHelper();
                int cookie = 0;
                // Advise failure propagates to the caller and leaves the list unchanged.
                m_ConnectionPoint.Advise(helperObject, out cookie);
                helperObject.m_dwCookie = cookie;
                // The helper serves change password events only.
                helperObject.m_OnClientChangePasswordDelegate = handler;
                // Tracks the helper for later removal and for the all-events count.
                m_aEventSinkHelpers.Add(helperObject);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Removes the first change password registration equal to the handler and unadvises it.
        /// </summary>
        public void remove_OnClientChangePassword(IESDKXEvents_OnClientChangePasswordEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // Skips the search when there are no helpers.
                if (m_aEventSinkHelpers != null)
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < cnt; i++)
                    {
                        // Takes the helper at index i for inspection.
                        IESDKXEvents_SinkHelper helper = (IESDKXEvents_SinkHelper)m_aEventSinkHelpers[i];
                        // Only helpers registered for change password events can match here.
                        if (helper.m_OnClientChangePasswordDelegate != null && helper.m_OnClientChangePasswordDelegate.Equals(handler) == true)
                        {
                            // Removes it from the list before disconnecting.
                            m_aEventSinkHelpers.RemoveAt(i);
                            // Disconnects using the cookie recorded when it was advised.
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            // Last-helper test across all events, using the count taken before the
                            // removal.
                            if (cnt <= 1)
                            {
                                //it's our responsibilty to release the RCW
                                //since the SDK client did a GetConnectionPoint
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                // Nulled so the next registration reinitializes.
                                m_ConnectionPoint = null;
                                //remove empty object
                                m_aEventSinkHelpers = null;
                            }
                            // Stops after the first match.
                            break;
                        }
                    }	// end of for (int i = 0; i < cnt; i++)
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Registers a register-event handler: lazy Init, a new helper, Advise, then cookie,
        /// delegate and list entry.
        /// </summary>
        public void add_OnClientRegister(IESDKXEvents_OnClientRegisterEventHandler handler)
        {
            // Locks the provider for the whole registration sequence.
            System.Threading.Monitor.Enter(this);
            try
            {
                //if our ConnectionPoint is invalid then initializ
                if (m_ConnectionPoint == null)
                {
                    // Sets up the connection point and list on first use or after a full release.
                    this.Init();
                }

                //hook up
                IESDKXEvents_SinkHelper helperObject = new IESDKXEvents_SinkHelper();
                int cookie = 0;
                // Gives the new helper its own connection and cookie.
                m_ConnectionPoint.Advise(helperObject, out cookie);
                helperObject.m_dwCookie = cookie;
                // The register delegate is the only field set on this helper.
                helperObject.m_OnClientRegisterDelegate = handler;
                // Added so remove_OnClientRegister can find it.
                m_aEventSinkHelpers.Add(helperObject);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Unregisters the earliest matching register-event handler and unadvises it.
        /// </summary>
        public void remove_OnClientRegister(IESDKXEvents_OnClientRegisterEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // A null list means nothing to remove.
                if (m_aEventSinkHelpers != null)
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < cnt; i++)
                    {
                        // Reads the candidate helper at index i.
                        IESDKXEvents_SinkHelper helper = (IESDKXEvents_SinkHelper)m_aEventSinkHelpers[i];
                        // Helpers for other events have this field null and are skipped.
                        if (helper.m_OnClientRegisterDelegate != null && helper.m_OnClientRegisterDelegate.Equals(handler) == true)
                        {
                            // Removes the matched helper by index.
                            m_aEventSinkHelpers.RemoveAt(i);
                            // Disconnects it from the source by cookie.
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            // cnt of 1 means no other helper of any event remains.
                            if (cnt <= 1)
                            {
                                //it's our responsibilty to release the RCW
                                //since the SDK client did a GetConnectionPoint
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                // Cleared so the next add_ call runs Init.
                                m_ConnectionPoint = null;
                                //remove empty object
                                m_aEventSinkHelpers = null;
                            }
                            // One removal per call.
                            break;
                        }
                    }	// end of for (int i = 0; i < cnt; i++)
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Registers a query handler on its own helper and advise connection.
        /// </summary>
        public void add_OnClientQuery(IESDKXEvents_OnClientQueryEventHandler handler)
        {
            // Shares the provider-wide lock.
            System.Threading.Monitor.Enter(this);
            try
            {
                //if our ConnectionPoint is invalid then initializ
                if (m_ConnectionPoint == null)
                {
                    // Initializes the connection point and an empty list when none is held.
                    this.Init();
                }

                //hook up
                IESDKXEvents_SinkHelper helperObject = new IESDKXEvents_SinkHelper();
                int cookie = 0;
                // Separate advise connection for this handler, identified by the returned cookie.
                m_ConnectionPoint.Advise(helperObject, out cookie);
                helperObject.m_dwCookie = cookie;
                // Marks this helper as serving query events.
                helperObject.m_OnClientQueryDelegate = handler;
                // Recorded for removal and counting.
                m_aEventSinkHelpers.Add(helperObject);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Removes the first query registration equal to the handler.
        /// </summary>
        public void remove_OnClientQuery(IESDKXEvents_OnClientQueryEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // Does nothing when no helpers exist.
                if (m_aEventSinkHelpers != null)
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < cnt; i++)
                    {
                        // Candidate helper at position i.
                        IESDKXEvents_SinkHelper helper = (IESDKXEvents_SinkHelper)m_aEventSinkHelpers[i];
                        // Matches only helpers created by add_OnClientQuery with an equal
                        // delegate.
                        if (helper.m_OnClientQueryDelegate != null && helper.m_OnClientQueryDelegate.Equals(handler) == true)
                        {
                            // Drops the matched helper from the list.
                            m_aEventSinkHelpers.RemoveAt(i);
                            // Disconnects it with its stored cookie.
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            // Release happens only when this was the only helper left.
                            if (cnt <= 1)
                            {
                                //it's our responsibilty to release the RCW
                                //since the SDK client did a GetConnectionPoint
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                // Cleared so a later add_ call looks the connection point up
                                // again.
                                m_ConnectionPoint = null;
                                //remove empty object
                                m_aEventSinkHelpers = null;
                            }
                            // Stops after one match.
                            break;
                        }
                    }	// end of for (int i = 0; i < cnt; i++)
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Registers a server message handler with a fresh helper and its own cookie.
        /// </summary>
        public void add_OnServerMessage(IESDKXEvents_OnServerMessageEventHandler handler)
        {
            // Same lock as every other add_ and remove_ method.
            System.Threading.Monitor.Enter(this);
            try
            {
                //if our ConnectionPoint is invalid then initializ
                if (m_ConnectionPoint == null)
                {
                    // Lazy setup of the connection point and list.
                    this.Init();
                }

                //hook up
                IESDKXEvents_SinkHelper helperObject = new IESDKXEvents_SinkHelper();
                int cookie = 0;
                // Advises this helper separately from all others.
                m_ConnectionPoint.Advise(helperObject, out cookie);
                helperObject.m_dwCookie = cookie;
                // The server message field is the only delegate set here.
                helperObject.m_OnServerMessageDelegate = handler;
                // Kept in the list for later removal.
                m_aEventSinkHelpers.Add(helperObject);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Unregisters the earliest equal server message handler and unadvises it.
        /// </summary>
        public void remove_OnServerMessage(IESDKXEvents_OnServerMessageEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // Returns without action when the list is null.
                if (m_aEventSinkHelpers != null)
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < cnt; i++)
                    {
                        // Candidate helper at index i.
                        IESDKXEvents_SinkHelper helper = (IESDKXEvents_SinkHelper)m_aEventSinkHelpers[i];
                        // Other events' helpers have this field null and cannot match.
                        if (helper.m_OnServerMessageDelegate != null && helper.m_OnServerMessageDelegate.Equals(handler) == true)
                        {
                            // Removes the matched helper by index.
                            m_aEventSinkHelpers.RemoveAt(i);
                            // Disconnects it from the source.
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            // cnt counts helpers of all events before removal.
                            if (cnt <= 1)
                            {
                                //it's our responsibilty to release the RCW
                                //since the SDK client did a GetConnectionPoint
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                // Forces Init on the next registration.
                                m_ConnectionPoint = null;
                                //remove empty object
                                m_aEventSinkHelpers = null;
                            }
                            // Only the first match is removed.
                            break;
                        }
                    }	// end of for (int i = 0; i < cnt; i++)
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Registers a status handler on a new helper, advised separately.
        /// </summary>
        public void add_OnStatus(IESDKXEvents_OnStatusEventHandler handler)
        {
            // Provider-wide lock, same as the other methods.
            System.Threading.Monitor.Enter(this);
            try
            {
                //if our ConnectionPoint is invalid then initializ
                if (m_ConnectionPoint == null)
                {
                    // Initializes lazily when the connection point is null.
                    this.Init();
                }

                //hook up
                IESDKXEvents_SinkHelper helperObject = new IESDKXEvents_SinkHelper();
                int cookie = 0;
                // Each status handler gets its own advise cookie.
                m_ConnectionPoint.Advise(helperObject, out cookie);
                helperObject.m_dwCookie = cookie;
                // Only the status delegate is set on this helper.
                helperObject.m_OnStatusDelegate = handler;
                // Appended so remove_OnStatus can locate it.
                m_aEventSinkHelpers.Add(helperObject);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Removes the first status registration equal to the handler.
        /// </summary>
        public void remove_OnStatus(IESDKXEvents_OnStatusEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // Nothing to do when the list is null.
                if (m_aEventSinkHelpers != null)
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < cnt; i++)
                    {
                        // Candidate helper at index i.
                        IESDKXEvents_SinkHelper helper = (IESDKXEvents_SinkHelper)m_aEventSinkHelpers[i];
                        // Only status helpers with an equal delegate match.
                        if (helper.m_OnStatusDelegate != null && helper.m_OnStatusDelegate.Equals(handler) == true)
                        {
                            // Removes the helper from the list.
                            m_aEventSinkHelpers.RemoveAt(i);
                            // Disconnects it using its stored cookie.
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            // True only when this was the last helper of any event.
                            if (cnt <= 1)
                            {
                                //it's our responsibilty to release the RCW
                                //since the SDK client did a GetConnectionPoint
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                // Cleared so Init runs on the next add_ call.
                                m_ConnectionPoint = null;
                                //remove empty object
                                m_aEventSinkHelpers = null;
                            }
                            // One removal per call.
                            break;
                        }
                    }	// end of for (int i = 0; i < cnt; i++)
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Registers a message handler through its own advised helper.
        /// </summary>
        public void add_OnMessage(IESDKXEvents_OnMessageEventHandler handler)
        {
            // Locks the provider for the registration.
            System.Threading.Monitor.Enter(this);
            try
            {
                //if our ConnectionPoint is invalid then initializ
                if (m_ConnectionPoint == null)
                {
                    // Creates the connection point and list on demand.
                    this.Init();
                }

                //hook up
                IESDKXEvents_SinkHelper helperObject = new IESDKXEvents_SinkHelper();
                int cookie = 0;
                // A separate connection and cookie for this handler.
                m_ConnectionPoint.Advise(helperObject, out cookie);
                helperObject.m_dwCookie = cookie;
                // Marks the helper as a message-event helper.
                helperObject.m_OnMessageDelegate = handler;
                // Recorded for removal and counting.
                m_aEventSinkHelpers.Add(helperObject);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Unregisters the first equal message handler and unadvises it.
        /// </summary>
        public void remove_OnMessage(IESDKXEvents_OnMessageEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // Skips the search when no helpers exist.
                if (m_aEventSinkHelpers != null)
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < cnt; i++)
                    {
                        // Candidate helper at position i.
                        IESDKXEvents_SinkHelper helper = (IESDKXEvents_SinkHelper)m_aEventSinkHelpers[i];
                        // Helpers for other events fail this test because their message field is
                        // null.
                        if (helper.m_OnMessageDelegate != null && helper.m_OnMessageDelegate.Equals(handler) == true)
                        {
                            // Removes by index.
                            m_aEventSinkHelpers.RemoveAt(i);
                            // Disconnects by cookie.
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            // Last-helper check across all events.
                            if (cnt <= 1)
                            {
                                //it's our responsibilty to release the RCW
                                //since the SDK client did a GetConnectionPoint
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                // Nulled so the next registration reinitializes.
                                m_ConnectionPoint = null;
                                //remove empty object
                                m_aEventSinkHelpers = null;
                            }
                            // Stops after the first match.
                            break;
                        }
                    }	// end of for (int i = 0; i < cnt; i++)
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Registers a message delivered handler with its own helper and cookie.
        /// </summary>
        public void add_OnMessageDelivered(IESDKXEvents_OnMessageDeliveredEventHandler handler)
        {
            // Same provider-wide lock.
            System.Threading.Monitor.Enter(this);
            try
            {
                //if our ConnectionPoint is invalid then initializ
                if (m_ConnectionPoint == null)
                {
                    // Lazy initialization when no connection point is held.
                    this.Init();
                }

                //hook up
                IESDKXEvents_SinkHelper helperObject = new IESDKXEvents_SinkHelper();
                int cookie = 0;
                // Separate advise for this handler.
                m_ConnectionPoint.Advise(helperObject, out cookie);
                helperObject.m_dwCookie = cookie;
                // Only the message delivered field is set.
                helperObject.m_OnMessageDeliveredDelegate = handler;
                // Tracked for removal and the all-events count.
                m_aEventSinkHelpers.Add(helperObject);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Removes the earliest equal message delivered registration.
        /// </summary>
        public void remove_OnMessageDelivered(IESDKXEvents_OnMessageDeliveredEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // Nothing to remove while the list is null.
                if (m_aEventSinkHelpers != null)
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < cnt; i++)
                    {
                        // Candidate helper at index i.
                        IESDKXEvents_SinkHelper helper = (IESDKXEvents_SinkHelper)m_aEventSinkHelpers[i];
                        // Matches only message delivered helpers with an equal delegate.
                        if (helper.m_OnMessageDeliveredDelegate != null && helper.m_OnMessageDeliveredDelegate.Equals(handler) == true)
                        {
                            // Removes the matched helper.
                            m_aEventSinkHelpers.RemoveAt(i);
                            // Disconnects it from the source.
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            // Release only when no other helpers remain.
                            if (cnt <= 1)
                            {
                                //it's our responsibilty to release the RCW
                                //since the SDK client did a GetConnectionPoint
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                // Cleared for reinitialization on the next add_ call.
                                m_ConnectionPoint = null;
                                //remove empty object
                                m_aEventSinkHelpers = null;
                            }
                            // One removal per call.
                            break;
                        }
                    }	// end of for (int i = 0; i < cnt; i++)
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Registers a command handler via a new advised helper.
        /// </summary>
        public void add_OnCommand(IESDKXEvents_OnCommandEventHandler handler)
        {
            // Provider-wide lock for the registration sequence.
            System.Threading.Monitor.Enter(this);
            try
            {
                //if our ConnectionPoint is invalid then initializ
                if (m_ConnectionPoint == null)
                {
                    // Initializes the connection point and list when needed.
                    this.Init();
                }

                //hook up
                IESDKXEvents_SinkHelper helperObject = new IESDKXEvents_SinkHelper();
                int cookie = 0;
                // Own connection and cookie for this handler.
                m_ConnectionPoint.Advise(helperObject, out cookie);
                helperObject.m_dwCookie = cookie;
                // The helper serves command events only.
                helperObject.m_OnCommandDelegate = handler;
                // Kept for removal and counting.
                m_aEventSinkHelpers.Add(helperObject);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Unregisters the first equal command handler and unadvises it.
        /// </summary>
        public void remove_OnCommand(IESDKXEvents_OnCommandEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // Returns quietly when no helpers exist.
                if (m_aEventSinkHelpers != null)
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < cnt; i++)
                    {
                        // Candidate helper at index i.
                        IESDKXEvents_SinkHelper helper = (IESDKXEvents_SinkHelper)m_aEventSinkHelpers[i];
                        // Only command helpers with an equal delegate match.
                        if (helper.m_OnCommandDelegate != null && helper.m_OnCommandDelegate.Equals(handler) == true)
                        {
                            // Removes it from the list.
                            m_aEventSinkHelpers.RemoveAt(i);
                            // Disconnects by stored cookie.
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            // Last-helper test over all events.
                            if (cnt <= 1)
                            {
                                //it's our responsibilty to release the RCW
                                //since the SDK client did a GetConnectionPoint
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                // Nulled so a later add_ call runs Init.
                                m_ConnectionPoint = null;
                                //remove empty object
                                m_aEventSinkHelpers = null;
                            }
                            // Stops at the first match.
                            break;
                        }
                    }	// end of for (int i = 0; i < cnt; i++)
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Registers a chat user handler with its own helper and advise cookie.
        /// </summary>
        public void add_OnChatUser(IESDKXEvents_OnChatUserEventHandler handler)
        {
            // Same lock as all other registration methods.
            System.Threading.Monitor.Enter(this);
            try
            {
                //if our ConnectionPoint is invalid then initializ
                if (m_ConnectionPoint == null)
                {
                    // Lazy setup when the connection point is null.
                    this.Init();
                }

                //hook up
                IESDKXEvents_SinkHelper helperObject = new IESDKXEvents_SinkHelper();
                int cookie = 0;
                // Separate advise connection for this handler.
                m_ConnectionPoint.Advise(helperObject, out cookie);
                helperObject.m_dwCookie = cookie;
                // Only the chat user delegate is assigned.
                helperObject.m_OnChatUserDelegate = handler;
                // Appended for later lookup.
                m_aEventSinkHelpers.Add(helperObject);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Removes the first equal chat user registration.
        /// </summary>
        public void remove_OnChatUser(IESDKXEvents_OnChatUserEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // Does nothing while the list is null.
                if (m_aEventSinkHelpers != null)
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < cnt; i++)
                    {
                        // Candidate helper at index i.
                        IESDKXEvents_SinkHelper helper = (IESDKXEvents_SinkHelper)m_aEventSinkHelpers[i];
                        // Other events' helpers have a null chat user field and are skipped.
                        if (helper.m_OnChatUserDelegate != null && helper.m_OnChatUserDelegate.Equals(handler) == true)
                        {
                            // Removes the helper by position.
                            m_aEventSinkHelpers.RemoveAt(i);
                            // Disconnects it from the source.
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            // Release only when this was the sole helper.
                            if (cnt <= 1)
                            {
                                //it's our responsibilty to release the RCW
                                //since the SDK client did a GetConnectionPoint
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                // Forces Init on the next registration.
                                m_ConnectionPoint = null;
                                //remove empty object
                                m_aEventSinkHelpers = null;
                            }
                            // One removal per call.
                            break;
                        }
                    }	// end of for (int i = 0; i < cnt; i++)
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Registers a chat text handler on its own advised helper.
        /// </summary>
        public void add_OnChatText(IESDKXEvents_OnChatTextEventHandler handler)
        {
            // Provider-wide lock.
            System.Threading.Monitor.Enter(this);
            try
            {
                //if our ConnectionPoint is invalid then initializ
                if (m_ConnectionPoint == null)
                {
                    // Initializes on first use or after a full release.
                    this.Init();
                }

                //hook up
                IESDKXEvents_SinkHelper helperObject = new IESDKXEvents_SinkHelper();
                int cookie = 0;
                // Each chat text handler gets its own cookie.
                m_ConnectionPoint.Advise(helperObject, out cookie);
                helperObject.m_dwCookie = cookie;
                // Only the chat text field is set.
                helperObject.m_OnChatTextDelegate = handler;
                // Recorded for removal and counting.
                m_aEventSinkHelpers.Add(helperObject);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Unregisters the earliest equal chat text handler and unadvises it.
        /// </summary>
        public void remove_OnChatText(IESDKXEvents_OnChatTextEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // Skips work when no helpers exist.
                if (m_aEventSinkHelpers != null)
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < cnt; i++)
                    {
                        // Candidate helper at index i.
                        IESDKXEvents_SinkHelper helper = (IESDKXEvents_SinkHelper)m_aEventSinkHelpers[i];
                        // Only chat text helpers with an equal delegate match.
                        if (helper.m_OnChatTextDelegate != null && helper.m_OnChatTextDelegate.Equals(handler) == true)
                        {
                            // Removes it from the list.
                            m_aEventSinkHelpers.RemoveAt(i);
                            // Disconnects by cookie.
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            // Last-helper check across all events.
                            if (cnt <= 1)
                            {
                                //it's our responsibilty to release the RCW
                                //since the SDK client did a GetConnectionPoint
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                // Nulled so the next add_ call reinitializes.
                                m_ConnectionPoint = null;
                                //remove empty object
                                m_aEventSinkHelpers = null;
                            }
                            // Stops after one match.
                            break;
                        }
                    }	// end of for (int i = 0; i < cnt; i++)
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Registers a chat show handler through a new advised helper.
        /// </summary>
        public void add_OnChatShow(IESDKXEvents_OnChatShowEventHandler handler)
        {
            // Same provider-wide lock.
            System.Threading.Monitor.Enter(this);
            try
            {
                //if our ConnectionPoint is invalid then initializ
                if (m_ConnectionPoint == null)
                {
                    // Lazy creation of the connection point and list.
                    this.Init();
                }

                //hook up
                IESDKXEvents_SinkHelper helperObject = new IESDKXEvents_SinkHelper();
                int cookie = 0;
                // Separate advise and cookie for this handler.
                m_ConnectionPoint.Advise(helperObject, out cookie);
                helperObject.m_dwCookie = cookie;
                // The helper serves chat show events only.
                helperObject.m_OnChatShowDelegate = handler;
                // Kept for removal and counting.
                m_aEventSinkHelpers.Add(helperObject);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Removes the first equal chat show registration.
        /// </summary>
        public void remove_OnChatShow(IESDKXEvents_OnChatShowEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // Nothing to remove while the list is null.
                if (m_aEventSinkHelpers != null)
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < cnt; i++)
                    {
                        // Candidate helper at position i.
                        IESDKXEvents_SinkHelper helper = (IESDKXEvents_SinkHelper)m_aEventSinkHelpers[i];
                        // Helpers for other events cannot match because this field is null on
                        // them.
                        if (helper.m_OnChatShowDelegate != null && helper.m_OnChatShowDelegate.Equals(handler) == true)
                        {
                            // Removes the matched helper.
                            m_aEventSinkHelpers.RemoveAt(i);
                            // Disconnects it using its cookie.
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            // Release only when no other helpers remain.
                            if (cnt <= 1)
                            {
                                //it's our responsibilty to release the RCW
                                //since the SDK client did a GetConnectionPoint
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                // Cleared so Init runs again on the next registration.
                                m_ConnectionPoint = null;
                                //remove empty object
                                m_aEventSinkHelpers = null;
                            }
                            // One removal per call.
                            break;
                        }
                    }	// end of for (int i = 0; i < cnt; i++)
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Registers a chat room handler with its own helper and advise cookie.
        /// </summary>
        public void add_OnChatRoom(IESDKXEvents_OnChatRoomEventHandler handler)
        {
            // Provider-wide lock, as in every other registration method.
            System.Threading.Monitor.Enter(this);
            try
            {
                //if our ConnectionPoint is invalid then initializ
                if (m_ConnectionPoint == null)
                {
                    // Initializes when no connection point is held.
                    this.Init();
                }

                //hook up
                IESDKXEvents_SinkHelper helperObject = new IESDKXEvents_SinkHelper();
                int cookie = 0;
                // Own advise connection for this handler.
                m_ConnectionPoint.Advise(helperObject, out cookie);
                helperObject.m_dwCookie = cookie;
                // Only the chat room delegate is set.
                helperObject.m_OnChatRoomDelegate = handler;
                // Appended for removal lookup and the all-events count.
                m_aEventSinkHelpers.Add(helperObject);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Unregisters the earliest equal chat room handler and unadvises it.
        /// </summary>
        public void remove_OnChatRoom(IESDKXEvents_OnChatRoomEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // Returns quietly when the list is null.
                if (m_aEventSinkHelpers != null)
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < cnt; i++)
                    {
                        // Candidate helper at index i.
                        IESDKXEvents_SinkHelper helper = (IESDKXEvents_SinkHelper)m_aEventSinkHelpers[i];
                        // Only chat room helpers with an equal delegate match.
                        if (helper.m_OnChatRoomDelegate != null && helper.m_OnChatRoomDelegate.Equals(handler) == true)
                        {
                            // Removes it by index.
                            m_aEventSinkHelpers.RemoveAt(i);
                            // Disconnects it from the source.
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            // True only when this was the last helper of any event.
                            if (cnt <= 1)
                            {
                                //it's our responsibilty to release the RCW
                                //since the SDK client did a GetConnectionPoint
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                // Nulled so the next add_ call looks the connection point up
                                // again.
                                m_ConnectionPoint = null;
                                //remove empty object
                                m_aEventSinkHelpers = null;
                            }
                            // Stops after the first match.
                            break;
                        }
                    }	// end of for (int i = 0; i < cnt; i++)
                }
            }
            finally
            {
                // Releases the lock on every path, including when Unadvise or the RCW release
                // throws.
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Only stores the source as a connection point container; a source that does not implement
        /// that interface throws InvalidCastException here. No COM connection is made until the
        /// first add_ call.
        /// </summary>
        public IESDKXEvents_EventProvider(Object objSource)
        {
            // Kept for the provider's whole life so Init can look the connection point up again
            // after each full release.
            m_ConnectionPointContainer = (IConnectionPointContainer)objSource;
        }

        /// <summary>
        /// Called only from the add_ methods while m_ConnectionPoint is null. It asks the container
        /// for the connection point matching the interface GUID built from the byte array, then
        /// starts an empty helper list.
        /// </summary>
        private void Init()
        {
            IConnectionPoint tempConnectionPoint = null;
            Guid tmpGUID = new Guid(new byte[] { 0x38, 0xd2, 0x3a, 0xc0, 0x37, 0x82, 0xa3, 0x49, 0xa4, 0xeb, 0xa6, 0xde, 0x4a, 0x70, 0xf8, 0xa8 });
            // If the lookup throws, neither field below is assigned, so the connection point stays
            // null and the next add_ call tries Init again.
            m_ConnectionPointContainer.FindConnectionPoint(ref tmpGUID, out tempConnectionPoint);
            m_ConnectionPoint = (IConnectionPoint)tempConnectionPoint;
            // Replacing the list here is consistent because the remove_ methods null the list
            // whenever they null the connection point.
            m_aEventSinkHelpers = new ArrayList();
        }

        /// <summary>
        /// IDisposable::Dispose.
        /// </summary>
        public void Dispose()
        {
            // Runs the finalizer's cleanup now. GC.SuppressFinalize then tells the garbage collector
            // not to finalize this object a second time.
            this.Unadvise();
            //GC::SuppressFinalize
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Source of connection points, set once by the constructor and used only by Init.
        /// </summary>
        private IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Sink helpers for all events in registration order; null before the first add_ call and
        /// after the last remove_ call has released the connection point.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Shared connection point for every helper; null means uninitialized and makes the next
        /// add_ call run Init.
        /// </summary>
        private IConnectionPoint m_ConnectionPoint;
    }
}
