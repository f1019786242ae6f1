using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using SyriFen.Application;
using SyriFen.Library;
using SyriFen.Framework;
using SyriFen.Controls;
using SyriFen.BootStrapper;
using SyriFen.MiSslTunnelLib;

namespace SyriFen.YA3
{
    /// <summary>
    /// This class is the frontend wrapper for the SyriFen SSL Tunnel API.
    /// Because this is a wrapper around unmanaged code, the work is simply to
    /// re-assemble the parameters in a pinvoke compliant format. In addition
    /// to this, instead of being signaled globally, the events are signaled 
    /// locally so that they can be picked up by multiple listeners.
    /// </summary>
    [Bootable(BootableType.Service)]
    [Prerequisite( "SyriFen.YA3.AppSettingsService" )]
    [Prerequisite( "SyriFen.Framework.StoreService" )]
    public class SslTunnelService : StandardService, IBootable
    {
        /// <summary>
        /// Matches DoShowMessageBox so it can be passed to Invoke.
        /// </summary>
        private delegate MessageBoxForm ShowMessageBoxDelegate(string caption, string title, string text, string details, bool model);
        
        private readonly object syncObj = new object();

        private bool tunnelInit = false;
        private static SslTunnelService instance;

        private MiSslTunnel tunnel = null;
        private string cfgFile = null;
        private Thread certThread = null;
        private bool terminate = false;
        private TeleworkerSettings settings = null;
        private MessageBoxForm mbf = null;
        private string lastError = string.Empty;

        private TunnelEventHandler tunnelEventHandler;

        private SslTunnelService()
        {

        }

        /// <summary>
        /// Obtains a singleton instance of this service.
        /// </summary>
        public static SslTunnelService Instance
        {
            get 
            {
                if( instance == null )
                    instance = new SslTunnelService();
                return instance;
            }
        }

        #region IBootable Members

        /// <summary>
        /// String identifier of this service.
        /// </summary>
        public string ID
        {
            get { return "SSL Tunnel Service"; }
        }

        /// <summary>
        /// Prepares the service for initiation.
        /// </summary>
        public void Initialize()
        {
            if( started ) return;

            // The config lives in the roaming user data directory, so it follows the user profile.
            cfgFile = Win32Utility.RoamableUserDataDirectory + "\\tunnel.ini";

            settings = StoreService.Instance["TeleworkerSettings"] as TeleworkerSettings;
            // On first run, default settings are created and saved. Any existing tunnel.ini is
            // deleted, and a failed delete is ignored.
            if( settings == null )
            {
                settings = new TeleworkerSettings();
                StoreService.Instance["TeleworkerSettings"] = settings;
                StoreService.Instance.Save();

                try
                {
                    // if the old config file exists, delete that.
                    if( !string.IsNullOrEmpty(cfgFile) && File.Exists( cfgFile ) )
                        File.Delete( cfgFile );
                }
                catch( System.UnauthorizedAccessException )
                {
                }
                catch( System.IO.PathTooLongException )
                {
                }
                catch( System.IO.IOException )
                {
                }
            }

            // Outside teleworker mode, a request left pending is resumed at startup.
            // PendingRetrieving initializes the tunnel itself if needed.
            if( !AppSettingsService.Instance.RunInTeleworkerMode
                && Instance.PendingRetrieving )
                Instance.RetrieveCertificate();

            // Subscribed once per start. Shutdown removes it and clears started, so a later
            // Initialize adds it back.
            OnTunnelEvent += new TunnelEventHandler(OnTunnelEventFired);

            started = true;
        }

        /// <summary>
        /// Shuts the service down.
        /// </summary>
        public void Shutdown()
        {
            if( !started ) return;

            // A new delegate for the same target and method compares equal, so this removes the
            // handler added in Initialize.
            OnTunnelEvent -= new TunnelEventHandler(OnTunnelEventFired);

            if (mbf != null)
                mbf.Close();
            mbf = null;

            // The retrieval thread is stopped before the tunnels, so it cannot issue more tunnel
            // calls once shutdown proceeds.
            CancelCertificateRequest();
            if( tunnel != null )
                tunnel.StopTunnels();
            started = false;
        }

        #endregion

        #region Settings And Events

        /// <summary>
        /// Fired when an event occurs in the tunnel service.
        /// </summary>
        public event TunnelEventHandler OnTunnelEvent
        {
            // declared as synchronized since both add and remove operate on a delegate storage.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { tunnelEventHandler += value; }
            // Synchronized on an instance method locks on this object, so add and remove cannot
            // interleave.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { tunnelEventHandler -= value; }
        }

        /// <summary>
        /// Access to the teleworker settings.
        /// </summary>
        public TeleworkerSettings Settings
        {
            get { return settings; }
            set { settings = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Generates the SSL Tunnel client config file that controls the state of that
        /// service. Without this config file the SSL Tunnel service is unable to initiate.
        /// </summary>
        /// <returns>True if the ini file is created successfully.</returns>
        public bool GenerateConfigFile()
        {
            StreamWriter sw = null;
            try
            {
                // CreateText replaces any existing file. Null settings or a write failure are
                // logged and give false.
                sw = System.IO.File.CreateText(cfgFile);
                sw.WriteLine("[general]");
                sw.WriteLine("version=0");
                sw.WriteLine("state=0");
                sw.WriteLine("log_verbosity=0");
                sw.WriteLine("");
                sw.WriteLine("[ca_settings]");
                sw.WriteLine("address=" + settings.GatewayIP);
                sw.WriteLine("ssl=0");
                sw.WriteLine("");

                sw.WriteLine("[tunnels]");
                // Must equal the number of tunnel.N entries and port sections written below.
                sw.WriteLine("count=4");

                sw.WriteLine("tunnel.0=" + settings.YAServerPort);
                sw.WriteLine("tunnel.1=" + settings.TelephonyServerPort);
                sw.WriteLine("tunnel.2=" + settings.PresenceServerPort);
                sw.WriteLine("tunnel.3=" + settings.CollabServerPort);

                // Sections are named by server port, so two equal ports would produce duplicate
                // section names.
                sw.WriteLine("[" + settings.YAServerPort + "]");
                // Fixed local endpoints. Plain traffic comes in on loopback and leaves over SSL
                // with the client certificate to the same port on the gateway.
                sw.WriteLine("listen=127.0.0.1:2114");
                sw.WriteLine("connect_to=" + settings.GatewayIP + ":" + settings.YAServerPort);
                sw.WriteLine("ssl_in=0");
                sw.WriteLine("ssl_out=1");
                sw.WriteLine("use_cert=1");

                sw.WriteLine("[" + settings.TelephonyServerPort + "]");
                sw.WriteLine("listen=127.0.0.1:2116");
                sw.WriteLine("connect_to=" + settings.GatewayIP + ":" + settings.TelephonyServerPort);
                sw.WriteLine("ssl_in=0");
                sw.WriteLine("ssl_out=1");
                sw.WriteLine("use_cert=1");

                sw.WriteLine("[" + settings.PresenceServerPort + "]");
                sw.WriteLine("listen=127.0.0.1:35000");
                sw.WriteLine("connect_to=" + settings.GatewayIP + ":" + settings.PresenceServerPort);
                sw.WriteLine("ssl_in=0");
                sw.WriteLine("ssl_out=1");
                sw.WriteLine("use_cert=1");

                sw.WriteLine("[" + settings.CollabServerPort + "]");
                sw.WriteLine("listen=127.0.0.1:37000");
                sw.WriteLine("connect_to=" + settings.GatewayIP + ":" + settings.CollabServerPort);
                sw.WriteLine("ssl_in=0");
                sw.WriteLine("ssl_out=1");
                sw.WriteLine("use_cert=1");

                sw.Flush();    // optional, close flushes.
            }
            catch( Exception e )
            {
                Log.LogError( "SslTunnelService", e.Message );
                return false;
            }
            finally
            {
                if( sw != null ) 
                    sw.Close();
            }
            return true;
        }

        /// <summary>
        /// Confirms that the config file exists and then Initialize the tunnel service.
        /// </summary>
        /// <param name="errorMsg">An error message if the function fails.</param>
        /// <returns>True if the tunnel service's initialization succeeds.</returns>
        public bool InitTunnel( ref string errorMsg )
        {
            lock( syncObj )
            {
                // Running tunnels are stopped and tunnelInit cleared first. Any failure below
                // therefore leaves the service uninitialized, and StartTunnel refuses to run.
                if( tunnel != null )
                    tunnel.StopTunnels();
                tunnelInit = false;

                if( !System.IO.File.Exists( cfgFile ) ) 
                {
                        errorMsg = "rs_sslmissingconfigfile";
                        return false;
                }

                // Every call replaces the previous MiSslTunnel instance.
                tunnel = new MiSslTunnel();

                TunnelOperationResults initRes = tunnel.Initialize( cfgFile );
                if (initRes != TunnelOperationResults.SUCCESS)
                {
                    errorMsg = "rs_sslinvalidconfigfile";
                    return false;
                }

                tunnelInit = true;
                return true;
            }
        }

        /// <summary>
        /// Starts to tunnel controlled connections between local client and remote SyriFen
        /// servers based on an existing valid certificate.
        /// </summary>
        /// <param name="errorMsg">An error message if the function fails.</param>
        /// <returns>True if it successfully starts to tunnel the connections.</returns>
        public bool StartTunnel( ref string errorMsg )
        {
            lock( syncObj )
            {
                // Requires a successful InitTunnel. In that case errorMsg is left unchanged.
                if( !tunnelInit )
                {
                    Log.LogError( "TunnelService", "Tunnel service has not been initialized." );
                    return false;
                }

                TunnelStatus tunnelStatus = tunnel.QueryTunnelStatus();
                if (tunnelStatus == TunnelStatus.READY_TO_GO)
                {
                    TunnelOperationResults res = tunnel.StartTunnels();
                    if( res == TunnelOperationResults.SUCCESS )
                        return true;
                    else
                        errorMsg = "rs_sslnetworkerror";   
                }
                else 
                {
                    // Tunnels already established count as started. Any status other than
                    // CertificateValid or Established is reported as a connection error.
                    if( tunnelStatus == TunnelStatus.TUNNELS_RUNNING )
                        return true;

                    errorMsg = "rs_sslconnectionerror";
                    return false;
                }
            }
            // Reached only when StartTunnels fails after a valid certificate.
            return false;
        }

        /// <summary>
        /// Stops all tunnels.
        /// </summary>
        public void StopTunnels()
        {
            lock( syncObj )
            {
                if( !tunnelInit )
                    return;

                tunnel.StopTunnels();
            }
        }

        /// <summary>
        /// Kicks off a thread that will attempt to retrieve a certificate from
        /// the (centralized) server. This method will set off a set of events
        /// that could be used by the UI to configure its status feedback.
        /// </summary>
        public void RetrieveCertificate()
        {
            // Cancelling first keeps at most one retrieval thread alive.
            CancelCertificateRequest();  // kill any existing instances

            // Must be reset before the new thread starts; otherwise the poll loop would exit at
            // once.
            terminate = false;
            certThread = new Thread(new ThreadStart(RetrieveCertThreadProc));
            certThread.IsBackground = true;
            certThread.Start();
        }

        /// <summary>
        /// Cancels any pending certificate request.
        /// </summary>
        public void CancelCertificateRequest()
        {
            if (certThread != null && certThread.IsAlive)
            {
                // Join waits until the aborted thread has finished, so no retrieval thread is
                // running when this method returns.
                certThread.Abort();
                certThread.Join();
                certThread = null;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Indicates whether the Tunneling service is in the 
        /// process of certificate retrieval.
        /// </summary>
        public bool Retrieving
        {
            get
            {
                return certThread != null && certThread.IsAlive; 
            }
        }

        /// <summary>
        /// Whether the Tele service has a pending certificate request.
        /// </summary>
        public bool PendingRetrieving
        {
            get
            {
                lock( syncObj )
                {
                    string err = string.Empty;
                    // This getter may create and initialize the tunnel as a side effect. Init
                    // errors are discarded and the result is false.
                    if( tunnel == null )
                        InitTunnel( ref err );

                    if( !tunnelInit ) return false;

                    TunnelStatus stat = tunnel.QueryTunnelStatus();
                    return (stat == TunnelStatus.CERT_REQUEST_NOT_SENT ||
                        stat == TunnelStatus.AWAITING_CERTIFICATE );
                }
            }
        }

        /// <summary>
        /// Whether the Tele service has a valid certificate.
        /// </summary>
        public bool IsCertificateReady
        {
            get
            {
                lock( syncObj )
                {
                    string err = string.Empty;
                    // Same lazy initialization as PendingRetrieving. A failed init reads as no
                    // certificate.
                    if( tunnel == null )
                        InitTunnel( ref err );

                    if( !tunnelInit ) return false;

                    TunnelStatus stat = tunnel.QueryTunnelStatus();
                    return (stat == TunnelStatus.READY_TO_GO ||
                        stat == TunnelStatus.TUNNELS_RUNNING );
                }
            }
        }

        /// <summary>
        /// Accesses the last tunnel operation error that occurred.
        /// </summary>
        public string LastError
        {
            get { return lastError; }
        }

        #endregion

        #region Utility Functions

        public void ShowMessage( string caption, string title, string text, string details )
        {
            try
            {
                // Always modal, so Invoke blocks the caller until the user closes the box. Errors
                // are logged and not passed on.
                Framework.App.MainUIThread.SynchronizingObject.Invoke( 
                    new ShowMessageBoxDelegate( DoShowMessageBox ), 
                    new object[] { caption, title, text, details, true} );
            }
            catch( Exception e )
            {
                Log.LogException( "SslTunnelService", e );
            }
        }

        /// <summary>
        /// Dispatches an event of a particular type.
        /// </summary>
        /// <param name="op">The operation code to dispatch.</param>
        /// <param name="success">Whether the operation was a success or a failure.</param>
        /// <param name="msgid">The message in this event.</param>
        private void HandleTunnelEvent( TunnelOperation op, bool success, string msgid )
        {
            Events.FireAsync( tunnelEventHandler, new Object[] { this, new TunnelEventArgs( op, success, msgid ) } );
        }

        /// <summary>
        /// Performs a full set of certificate retrieval
        /// operations.
        /// </summary>
        private void RetrieveCertThreadProc()
        {
            try
            {
                string error = string.Empty;

                if( settings == null )
                {
                    lastError = "rs_sslinvalidsettings";
                    HandleTunnelEvent( TunnelOperation.RetrieveCert, false, "rs_sslinvalidsettings" );
                    return;
                }

                lock( syncObj )
                {
                    TunnelStatus stat = tunnel == null ? TunnelStatus.UNINITIALIZED : tunnel.QueryTunnelStatus();
                    if( stat == TunnelStatus.UNINITIALIZED )
                    {
                        HandleTunnelEvent( TunnelOperation.InitTunnel, true, "rs_initializingtunnelservice" );
                        // InitTunnel takes syncObj again while this thread already holds it.
                        // Monitor locks are reentrant, so this does not block.
                        if( !InitTunnel( ref error ) )
                        {
                            HandleTunnelEvent( TunnelOperation.InitTunnel, false, error );
                            return;
                        }
                    }
                    else if( stat == TunnelStatus.TUNNELS_RUNNING )
                    {
                        tunnel.StopTunnels();
                    }
                }

                HandleTunnelEvent( TunnelOperation.QueryTunnelStatus, true, "rs_retrievingcert" );

                while( !terminate )
                {
                    TunnelOperationResults res;

                    // The status query and the action taken on it share one lock, so no other
                    // tunnel call can change the status between them.
                    lock( syncObj )
                    {
                        TunnelStatus stat = tunnel.QueryTunnelStatus();
                        switch( stat )
                        {
                            case TunnelStatus.CERT_REQUEST_NOT_CREATED:
                                HandleTunnelEvent( TunnelOperation.GenerateCertRequest, true, "rs_generatingcertrq" );
                                res = tunnel.GenerateCertRequest( settings.MAC );
                                if( res != TunnelOperationResults.SUCCESS )
                                {
                                    lastError = "rs_generatecertrqfails";
                                    HandleTunnelEvent( TunnelOperation.GenerateCertRequest, false, lastError );
                                    return;
                                }
                                break;
                            case TunnelStatus.CERT_REQUEST_NOT_SENT:
                                HandleTunnelEvent( TunnelOperation.SendCertRequest, true, "rs_sendingcertrq" );
                                res = tunnel.SendCertRequest( );
                                if( res != TunnelOperationResults.SUCCESS )
                                {
                                    lastError = "rs_sendcertrqfails";
                                    HandleTunnelEvent( TunnelOperation.SendCertRequest, false, lastError );
                                    return;
                                }
                                break;
                            case TunnelStatus.AWAITING_CERTIFICATE:
                                // A downloaded request is checked again on every pass. Pending or
                                // generating results only report progress and keep the loop
                                // polling.
                                res = tunnel.QueryCertificateStatus();
                                if( res == TunnelOperationResults.CERT_NO_MATCH || 
                                    res == TunnelOperationResults.STATUS_REJECTED )
                                {
                                    lastError = "rs_certrejected";
                                    HandleTunnelEvent( TunnelOperation.QueryCert, false, lastError );

                                    // A rejected or mismatched certificate removes tunnel.ini.
                                    // After that, InitTunnel fails with rs_sslmissingconfigfile
                                    // until GenerateConfigFile writes a new one.
                                    try
                                    {
                                        // if the old config file exists, delete that.
                                        if( !string.IsNullOrEmpty(cfgFile) && File.Exists( cfgFile ) )
                                            File.Delete( cfgFile );
                                    }
                                    catch( System.UnauthorizedAccessException )
                                    {
                                    }
                                    catch( System.IO.PathTooLongException )
                                    {
                                    }
                                    catch( System.IO.IOException )
                                    {
                                    }
                                    return;
                                }
                                else if( res == TunnelOperationResults.STATUS_PENDINGREQUEST ||
                                    res == TunnelOperationResults.STATUS_QUEUED )
                                    HandleTunnelEvent( TunnelOperation.QueryCert, true, "rs_waitingforcert" );
                                else if( res == TunnelOperationResults.SUCCESS )  // the SSL tunnel service retrieves it automatically.
                                    tunnel.RetrieveCertificate();
                                else
                                {
                                    lastError = "rs_retrievecertunexpectedfail";
                                    HandleTunnelEvent( TunnelOperation.RetrieveCert, false, lastError );
                                    return;
                                }
                                break;
                            case TunnelStatus.READY_TO_GO:
                                // The only successful RetrieveCert event. OnTunnelEventFired
                                // reacts to it by showing the certificate-ready message.
                                HandleTunnelEvent( TunnelOperation.RetrieveCert, true, "rs_certisready" );
                                return;
                            default:
                                lastError = "rs_retrievecertunexpectedfail";
                                HandleTunnelEvent( TunnelOperation.RetrieveCert, false, lastError );
                                return;
                        }
                    }

                    // The lock is released before sleeping, so InitTunnel, StartTunnel,
                    // StopTunnels and the status properties can run between polls. Each 3 second
                    // pass handles one status, and the loop only ends on CertificateValid, a
                    // failure, the terminate flag or an abort.
                    Thread.Sleep( 3000 );
                }
            }
            catch( ThreadAbortException )
            {
                // CancelCertificateRequest stops this thread with Abort. ResetAbort keeps the
                // ThreadAbortException from being raised again at the end of this catch block, so
                // the thread ends normally and the Join in CancelCertificateRequest returns.
                Thread.ResetAbort();
            }
        }

        /// <summary>
        /// A modal box returns null after it closes. A non-modal box is activated and returned to
        /// the caller.
        /// </summary>
        private static MessageBoxForm DoShowMessageBox( string caption, string title, string text, string details, bool model )
        {
            if( model )
            {
                MessageHelper.ShowModalMessage( caption, title, text, details, ResourceHelper.GetResourceManager() );
                return null;
            }
            else
            {
                MessageBoxForm mbf = MessageHelper.ShowMessage( caption, title, text, details, ResourceHelper.GetResourceManager() );
                mbf.Activate();
                return mbf;
            }
        }

        /// <summary>
        /// Handles tunnel events that are fired off in an asynchronous fashion.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="args">The event arguments.</param>
        private void OnTunnelEventFired( object sender, TunnelEventArgs args )
        {
            // Failure events and all other operations are ignored here. Only a successful
            // RetrieveCert shows the message.
            if (args.Operation != TunnelOperation.RetrieveCert || !args.Success)
                return;

            // close the existing message if we have one.
            if( mbf != null )
                mbf.Close();

            // Invoke runs DoShowMessageBox on the main UI thread and blocks until it returns. The
            // non-modal form is kept so the next event or Shutdown can close it.
            mbf = (MessageBoxForm)Framework.App.MainUIThread.SynchronizingObject.Invoke( 
                new ShowMessageBoxDelegate( DoShowMessageBox ),
                new object[] { "infolowercase", "infolowercase", "rs_certreadytext", "", false } );
        }

        #endregion
    }
}
