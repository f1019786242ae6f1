namespace ESDK
{
    using System;
    using System.Runtime.InteropServices;

    internal sealed partial class IESDKXEvents_EventProvider
    {
        /// <summary>
        /// Unadvises every sink helper still advised and releases the connection point.
        /// Exceptions are swallowed, as the provider may be finalized after the source is gone.
        /// </summary>
        ~IESDKXEvents_EventProvider()
        {
            this.Unadvise();
        }

        private void Unadvise()
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint != null)
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < cnt; i++)
                    {
                        IESDKXEvents_SinkHelper helper = (IESDKXEvents_SinkHelper)m_aEventSinkHelpers[i];
                        m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                    }
                    Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
    }
}
