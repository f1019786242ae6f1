namespace WAVEAndSoftphoneLib {
    /// <summary>
    /// The events of _ISoftphoneEvents_Event, each routed to the add and remove methods beside
    /// it, and the release of every connection that Dispose calls.
    /// </summary>
    internal sealed partial class _ISoftphoneEvents_EventProvider {
        event _ISoftphoneEvents_OnPhoneStateEventHandler _ISoftphoneEvents_Event.OnPhoneState {
            add { add_OnPhoneState(value); }
            remove { remove_OnPhoneState(value); }
        }

        event _ISoftphoneEvents_OnPhoneDisplayEventHandler _ISoftphoneEvents_Event.OnPhoneDisplay {
            add { add_OnPhoneDisplay(value); }
            remove { remove_OnPhoneDisplay(value); }
        }

        event _ISoftphoneEvents_OnPhoneDTMFDigitEventHandler _ISoftphoneEvents_Event.OnPhoneDTMFDigit {
            add { add_OnPhoneDTMFDigit(value); }
            remove { remove_OnPhoneDTMFDigit(value); }
        }

        event _ISoftphoneEvents_OnMediaRXOpenEventHandler _ISoftphoneEvents_Event.OnMediaRXOpen {
            add { add_OnMediaRXOpen(value); }
            remove { remove_OnMediaRXOpen(value); }
        }

        event _ISoftphoneEvents_OnMediaRxCloseEventHandler _ISoftphoneEvents_Event.OnMediaRxClose {
            add { add_OnMediaRxClose(value); }
            remove { remove_OnMediaRxClose(value); }
        }

        event _ISoftphoneEvents_OnMediaTxOpenEventHandler _ISoftphoneEvents_Event.OnMediaTxOpen {
            add { add_OnMediaTxOpen(value); }
            remove { remove_OnMediaTxOpen(value); }
        }

        event _ISoftphoneEvents_OnMediaTxCloseEventHandler _ISoftphoneEvents_Event.OnMediaTxClose {
            add { add_OnMediaTxClose(value); }
            remove { remove_OnMediaTxClose(value); }
        }

        /// <summary>
        /// Unadvises every sink helper still connected and releases the connection point. A
        /// failure while releasing is ignored, as the component may already be gone.
        /// </summary>
#pragma warning disable 465
        public new void Finalize() {
#pragma warning restore 465
            System.Threading.Monitor.Enter(this);
            try {
                if (null != m_ConnectionPoint) {
                    int cnt = m_aEventSinkHelpers.Count;
                    for (int index = 0; index < cnt; index++) {
                        _ISoftphoneEvents_SinkHelper tmpSinkHelper = (_ISoftphoneEvents_SinkHelper)m_aEventSinkHelpers[index];
                        m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                    }
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                }
            } catch (System.Exception) {
            } finally {
                System.Threading.Monitor.Exit(this);
            }
        }
    }
}
