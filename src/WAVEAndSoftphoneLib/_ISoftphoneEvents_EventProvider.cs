/*
 * Connects .NET event handlers to a COM object's connection point for a softphone event interface.
 * The constructor stores the object's connection point container, and the first handler added
 * looks up the connection point and creates the list of sink helpers. Each add creates one new
 * sink helper, registers it with Advise and keeps its cookie. Each remove finds the first helper
 * holding an equal delegate, unregisters it with Unadvise, and releases the connection point once
 * the last helper is gone, so a later add starts again from Init. All add and remove calls lock on
 * this instance.
 */
namespace WAVEAndSoftphoneLib {
    internal sealed partial class _ISoftphoneEvents_EventProvider : _ISoftphoneEvents_Event, System.IDisposable {
        /// <summary>
        /// Set once by the constructor and never cleared here, so Init can run again after the
        /// connection point has been released.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Null until the first add, and set back to null with m_ConnectionPoint when the last
        /// helper is removed; the two fields are set and cleared together.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Null means no handler is registered; the add methods test this field to decide whether
        /// Init must run first.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// Must run before any Advise call; each add method calls it only when m_ConnectionPoint is
        /// null, and it replaces any earlier helper list with an empty one.
        /// </summary>
        private void Init() {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint tempConnectionPoint = null;
            // The sixteen bytes form the interface identifier that FindConnectionPoint uses to
            // pick this event interface from the container.
            System.Guid tmpEventGUID = new System.Guid(new byte[] { 28, 201, 223, 88, 56, 57, 175, 72, 183, 21, 116, 20, 163, 42, 197, 249 });
            // If the container does not support the identifier, FindConnectionPoint throws through
            // COM interop and the caller's finally still releases the lock.
            m_ConnectionPointContainer.FindConnectionPoint(ref tmpEventGUID, out tempConnectionPoint);
            m_ConnectionPoint = (System.Runtime.InteropServices.ComTypes.IConnectionPoint)tempConnectionPoint;
            // Created only after the lookup succeeds, so a failed lookup leaves both fields null
            // and the next add tries again.
            m_aEventSinkHelpers = new System.Collections.ArrayList();
        }

        /// <summary>
        /// Each call registers a new sink with the COM source, even for a handler that is already
        /// registered, so adding the same handler twice gives two helpers, two cookies, and two
        /// calls per event.
        /// </summary>
        public void add_OnPhoneState(_ISoftphoneEvents_OnPhoneStateEventHandler handler) {
            // The same lock guards every add and remove, so the null test, Init, Advise and the
            // list update happen as one step against other threads.
            System.Threading.Monitor.Enter(this);
            try {
                // Covers both the first add and the first add after the last remove has released
                // the connection point.
                if (null == m_ConnectionPoint) Init();
                _ISoftphoneEvents_SinkHelper tmpSinkHelper = new _ISoftphoneEvents_SinkHelper();
                int dwCookie = 0;
                // Advise hands the helper to the COM source as the event sink and returns the
                // cookie that Unadvise needs later; if it throws, the helper is never added to the
                // list.
                m_ConnectionPoint.Advise(tmpSinkHelper, out dwCookie);
                // The cookie is the only handle for this registration; removal passes this stored
                // value to Unadvise.
                tmpSinkHelper.m_dwCookie = dwCookie;
                tmpSinkHelper.m_OnPhoneStateDelegate = handler;
                // The list holds helpers in add order, so removal finds the earliest matching
                // registration first.
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            } finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Does nothing when no handler was ever added or all have been removed, since the helper
        /// list is then null.
        /// </summary>
        public void remove_OnPhoneState(_ISoftphoneEvents_OnPhoneStateEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                // m_ConnectionPoint is non-null whenever this list is non-null, so the Unadvise
                // below has a connection point to call.
                if (null != m_aEventSinkHelpers) {
                    // The count is taken before any removal; the loop ends at the first match, so
                    // the shrinking list is never indexed past its end.
                    int cnt = m_aEventSinkHelpers.Count;
                    for (int index = 0; index < cnt; index++) {
                        _ISoftphoneEvents_SinkHelper tmpSinkHelper = (_ISoftphoneEvents_SinkHelper)m_aEventSinkHelpers[index];
                        // Helpers made for other event kinds have a null field here and are
                        // skipped; delegate Equals matches on the same target and method, so an
                        // equal handler created separately also matches.
                        if (null != tmpSinkHelper.m_OnPhoneStateDelegate && tmpSinkHelper.m_OnPhoneStateDelegate.Equals(handler)) {
                            // Only this one helper is removed; with a handler added twice, two
                            // removes are needed to drop both registrations.
                            m_aEventSinkHelpers.RemoveAt(index);
                            // Stops the COM source from calling this helper; the cookie comes from
                            // the matching Advise in the add method.
                            m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                            // cnt is the count before removal, so 1 means the list is now empty;
                            // for example, two adds then two removes reach this branch only on the
                            // second remove.
                            if (cnt == 1) {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            // Stops after the first match, which also keeps the loop from reading
                            // shifted or missing indexes after RemoveAt.
                            break;
                        }
                    }
                }
            } finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Works like add_OnPhoneState, but the new helper carries the handler in its phone display
        /// delegate field.
        /// </summary>
        public void add_OnPhoneDisplay(_ISoftphoneEvents_OnPhoneDisplayEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                if (null == m_ConnectionPoint) Init();
                _ISoftphoneEvents_SinkHelper tmpSinkHelper = new _ISoftphoneEvents_SinkHelper();
                int dwCookie = 0;
                m_ConnectionPoint.Advise(tmpSinkHelper, out dwCookie);
                tmpSinkHelper.m_dwCookie = dwCookie;
                tmpSinkHelper.m_OnPhoneDisplayDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            } finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Same search and release steps as remove_OnPhoneState, matching only helpers whose phone
        /// display delegate field is set.
        /// </summary>
        public void remove_OnPhoneDisplay(_ISoftphoneEvents_OnPhoneDisplayEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                if (null != m_aEventSinkHelpers) {
                    int cnt = m_aEventSinkHelpers.Count;
                    for (int index = 0; index < cnt; index++) {
                        _ISoftphoneEvents_SinkHelper tmpSinkHelper = (_ISoftphoneEvents_SinkHelper)m_aEventSinkHelpers[index];
                        if (null != tmpSinkHelper.m_OnPhoneDisplayDelegate && tmpSinkHelper.m_OnPhoneDisplayDelegate.Equals(handler)) {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                            if (cnt == 1) {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            } finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Works like add_OnPhoneState, storing the handler in the helper's DTMF digit delegate
        /// field.
        /// </summary>
        public void add_OnPhoneDTMFDigit(_ISoftphoneEvents_OnPhoneDTMFDigitEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                if (null == m_ConnectionPoint) Init();
                _ISoftphoneEvents_SinkHelper tmpSinkHelper = new _ISoftphoneEvents_SinkHelper();
                int dwCookie = 0;
                m_ConnectionPoint.Advise(tmpSinkHelper, out dwCookie);
                tmpSinkHelper.m_dwCookie = dwCookie;
                tmpSinkHelper.m_OnPhoneDTMFDigitDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            } finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Matches only helpers with a DTMF digit delegate; removing the last helper of any kind
        /// releases the shared connection point.
        /// </summary>
        public void remove_OnPhoneDTMFDigit(_ISoftphoneEvents_OnPhoneDTMFDigitEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                if (null != m_aEventSinkHelpers) {
                    int cnt = m_aEventSinkHelpers.Count;
                    for (int index = 0; index < cnt; index++) {
                        _ISoftphoneEvents_SinkHelper tmpSinkHelper = (_ISoftphoneEvents_SinkHelper)m_aEventSinkHelpers[index];
                        if (null != tmpSinkHelper.m_OnPhoneDTMFDigitDelegate && tmpSinkHelper.m_OnPhoneDTMFDigitDelegate.Equals(handler)) {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                            if (cnt == 1) {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            } finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Works like add_OnPhoneState, storing the handler in the helper's media RX open delegate
        /// field.
        /// </summary>
        public void add_OnMediaRXOpen(_ISoftphoneEvents_OnMediaRXOpenEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                if (null == m_ConnectionPoint) Init();
                _ISoftphoneEvents_SinkHelper tmpSinkHelper = new _ISoftphoneEvents_SinkHelper();
                int dwCookie = 0;
                m_ConnectionPoint.Advise(tmpSinkHelper, out dwCookie);
                tmpSinkHelper.m_dwCookie = dwCookie;
                tmpSinkHelper.m_OnMediaRXOpenDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            } finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Same steps as the other remove methods, matching the media RX open delegate field.
        /// </summary>
        public void remove_OnMediaRXOpen(_ISoftphoneEvents_OnMediaRXOpenEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                if (null != m_aEventSinkHelpers) {
                    int cnt = m_aEventSinkHelpers.Count;
                    for (int index = 0; index < cnt; index++) {
                        _ISoftphoneEvents_SinkHelper tmpSinkHelper = (_ISoftphoneEvents_SinkHelper)m_aEventSinkHelpers[index];
                        if (null != tmpSinkHelper.m_OnMediaRXOpenDelegate && tmpSinkHelper.m_OnMediaRXOpenDelegate.Equals(handler)) {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                            if (cnt == 1) {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            } finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Works like add_OnPhoneState, storing the handler in the helper's media Rx close delegate
        /// field.
        /// </summary>
        public void add_OnMediaRxClose(_ISoftphoneEvents_OnMediaRxCloseEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                if (null == m_ConnectionPoint) Init();
                _ISoftphoneEvents_SinkHelper tmpSinkHelper = new _ISoftphoneEvents_SinkHelper();
                int dwCookie = 0;
                m_ConnectionPoint.Advise(tmpSinkHelper, out dwCookie);
                tmpSinkHelper.m_dwCookie = dwCookie;
                tmpSinkHelper.m_OnMediaRxCloseDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            } finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Same steps as the other remove methods, matching the media Rx close delegate field.
        /// </summary>
        public void remove_OnMediaRxClose(_ISoftphoneEvents_OnMediaRxCloseEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                if (null != m_aEventSinkHelpers) {
                    int cnt = m_aEventSinkHelpers.Count;
                    for (int index = 0; index < cnt; index++) {
                        _ISoftphoneEvents_SinkHelper tmpSinkHelper = (_ISoftphoneEvents_SinkHelper)m_aEventSinkHelpers[index];
                        if (null != tmpSinkHelper.m_OnMediaRxCloseDelegate && tmpSinkHelper.m_OnMediaRxCloseDelegate.Equals(handler)) {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                            if (cnt == 1) {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            } finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Works like add_OnPhoneState, storing the handler in the helper's media Tx open delegate
        /// field.
        /// </summary>
        public void add_OnMediaTxOpen(_ISoftphoneEvents_OnMediaTxOpenEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                if (null == m_ConnectionPoint) Init();
                _ISoftphoneEvents_SinkHelper tmpSinkHelper = new _ISoftphoneEvents_SinkHelper();
                int dwCookie = 0;
                m_ConnectionPoint.Advise(tmpSinkHelper, out dwCookie);
                tmpSinkHelper.m_dwCookie = dwCookie;
                tmpSinkHelper.m_OnMediaTxOpenDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            } finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Same steps as the other remove methods, matching the media Tx open delegate field.
        /// </summary>
        public void remove_OnMediaTxOpen(_ISoftphoneEvents_OnMediaTxOpenEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                if (null != m_aEventSinkHelpers) {
                    int cnt = m_aEventSinkHelpers.Count;
                    for (int index = 0; index < cnt; index++) {
                        _ISoftphoneEvents_SinkHelper tmpSinkHelper = (_ISoftphoneEvents_SinkHelper)m_aEventSinkHelpers[index];
                        if (null != tmpSinkHelper.m_OnMediaTxOpenDelegate && tmpSinkHelper.m_OnMediaTxOpenDelegate.Equals(handler)) {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                            if (cnt == 1) {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            } finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Works like add_OnPhoneState, storing the handler in the helper's media Tx close delegate
        /// field.
        /// </summary>
        public void add_OnMediaTxClose(_ISoftphoneEvents_OnMediaTxCloseEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                if (null == m_ConnectionPoint) Init();
                _ISoftphoneEvents_SinkHelper tmpSinkHelper = new _ISoftphoneEvents_SinkHelper();
                int dwCookie = 0;
                m_ConnectionPoint.Advise(tmpSinkHelper, out dwCookie);
                tmpSinkHelper.m_dwCookie = dwCookie;
                tmpSinkHelper.m_OnMediaTxCloseDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            } finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Same steps as the other remove methods, matching the media Tx close delegate field.
        /// </summary>
        public void remove_OnMediaTxClose(_ISoftphoneEvents_OnMediaTxCloseEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                if (null != m_aEventSinkHelpers) {
                    int cnt = m_aEventSinkHelpers.Count;
                    for (int index = 0; index < cnt; index++) {
                        _ISoftphoneEvents_SinkHelper tmpSinkHelper = (_ISoftphoneEvents_SinkHelper)m_aEventSinkHelpers[index];
                        if (null != tmpSinkHelper.m_OnMediaTxCloseDelegate && tmpSinkHelper.m_OnMediaTxCloseDelegate.Equals(handler)) {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                            if (cnt == 1) {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            } finally {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Performs no COM lookup, so building a provider is cheap; the connection point is only
        /// looked up when the first handler is added.
        /// </summary>
        public _ISoftphoneEvents_EventProvider(object container) {
            // The cast throws InvalidCastException at construction if the object does not
            // implement IConnectionPointContainer.
            m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)container;
        }

        /// <summary>
        /// Calling Dispose runs the finalization logic right away instead of waiting for the
        /// garbage collector.
        /// </summary>
        public void Dispose() {
            Finalize();
            // Keeps the garbage collector from running the finalizer a second time after Dispose
            // has already run it.
            System.GC.SuppressFinalize(this);
        }
    }
}
