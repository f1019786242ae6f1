/*
 * Keeps a client connected to a remote distributed event source: it subscribes, unsubscribes and
 * signals events through DistributedEventSourceRemotingProxy, and delivers incoming events to
 * subscribers. Events arrive in a local sink queue, and a background thread dequeues them and
 * raises DistributedEventRecieved. A timer periodically calls IsAlive on the server. A failed
 * check marks the connection lost, stops the listener thread and raises LostServerConnection, and
 * a later successful check starts a new listener and raises ReEstablisedServerConnection. Start
 * must be called before events are delivered, and shared flags are guarded by lock(this).
 */
using System;
using System.Threading;
using System.Timers;

namespace SyriFen.DistributedEventService
{
	public class DistributedEventClient: IDisposable
	{
		private readonly string distributedServerIP;
		private readonly string distributedServerPort;
		private readonly IDistributedEventSink eventSink;
	
		/// <summary>
		/// Starts as true so that Start can assume a working connection until the first timer check
		/// shows otherwise.
		/// </summary>
		private bool connectedToServer = true;
		private bool ConnectedToServer
		{
			get
			{
				lock(this)
				{
					return connectedToServer;
				}
			}
			set
			{
				lock(this)
				{
					connectedToServer = value;
				}
			}
		}

		public event EventHandler LostServerConnection;
		public event EventHandler ReEstablisedServerConnection;
		public event DistributedEventHandler DistributedEventRecieved;

		private bool listeningForEvents;
		private bool ListeningForEvents
		{
			get
			{
				lock(this)
				{
					return listeningForEvents;
				}
			}
			set
			{
				lock(this)
				{
					listeningForEvents = value;
				}
			}
		}
		/// <summary>
		/// Name of a sentinel event that StopEventListener puts into the sink to end the listener
		/// thread.
		/// </summary>
		private static readonly string stopListeningEventName =
			typeof(DistributedEventClient).FullName + ".Stop";
		private Thread eventThread;

		private void EventThreadStart()
		{
			// The loop ends at the next flag check or when the sentinel is dequeued, whichever
			// comes first.
			while (ListeningForEvents)
			{
				// Dequeue event
				IDistributedEvent dEvent = eventSink.Dequeue();

				if (dEvent != null)
				{
					// Returns without raising the sentinel to subscribers; events queued behind it
					// stay in the sink for the next listener thread.
					if (dEvent.Name == stopListeningEventName)
						return;
					try
					{
						OnDistributedEventRecieved(new DistributedEventArgs(
							dEvent));
					}
					catch (Exception e)
					{
						// Handler exceptions are logged so that one failing subscriber cannot end
						// the listener thread.
						SyriFen.Application.Log.LogException("DistributedEventClient", e);
					}
				}
			}
		}

		private void StartEventListener()
		{
			eventThread = new Thread(EventThreadStart);
			// A background thread does not keep the process alive on shutdown.
			eventThread.IsBackground = true;
			eventThread.Start();
		}
		private void StopEventListener()
		{
			ListeningForEvents = false;
			eventSink.Enqueue(new DistributedEvent(stopListeningEventName));
		}

		#region Server Alive Detection
		private bool autoReconnect = true;
		/// <summary>
		/// Gets or sets whether or not to try and reconnect to the server when
		/// a connection is lost.
		/// </summary>
		public bool AutoReconnect
		{
			get
			{
				lock(this)
				{
					return autoReconnect;
				}
			}
			set
			{
				lock(this)
				{
					if (autoReconnect == value)
						return ;

					autoReconnect = value;

					// While connected, only the flag changes, because the timer is started or
					// stopped by the connection handlers.
					if (ConnectedToServer)
						return ;

					if (autoReconnect)
					{
						StartIsAliveMechanism();
					}
					else
					{
						StopIsAliveMechanism();
					}
				}
			}
		}

		/// <summary>
		/// Five seconds: the TimeSpan arguments are days, hours, minutes, seconds and milliseconds.
		/// </summary>
		private TimeSpan isAliveTimeSpan = new TimeSpan(0,0,0,5,0);
		/// <summary>
		/// Gets or sets the time span to wait before checking if the server is still alive.
		/// </summary>
		public TimeSpan IsAliveTimeSpan
		{
			get
			{
				lock(this)
				{
					return isAliveTimeSpan;
				}
			}
			set
			{
				lock(this)
				{
					isAliveTimeSpan = value;
					// The timer works in milliseconds, so 5 seconds becomes an Interval of 5000.
					isAliveTimer.Interval = isAliveTimeSpan.TotalMilliseconds;
				}
			}
		}


		private readonly System.Timers.Timer isAliveTimer;
		// Whether the timer is meant to run; the timer itself is stopped while a check runs.
		private bool isAliveStarted;


		private void StopIsAliveMechanism()
		{
			// Cleared before the timer is stopped so that a check already running in
			// isAliveTimer_Elapsed does not restart it.
			isAliveStarted = false;
			if (!isAliveTimer.Enabled)
				return ;

			isAliveTimer.Stop();
		}
		private void StartIsAliveMechanism()
		{
			isAliveStarted = true;
			if (isAliveTimer.Enabled)
				return ;

			isAliveTimer.Start();
		}
		private void CheckIfServerAlive()
		{
			try
			{
				// A normal return means the server is reachable, and this may end a lost state.
				DistributedEventSourceRemotingProxy.IDistributedEventSource.IsAlive();

				if (!ConnectedToServer)
					HandleReEstablishedServerConnection();
			}
			catch (Exception e)
			{
				// Only socket, remoting and GenuineChannels operation errors count as a lost
				// connection; others propagate to isAliveTimer_Elapsed, which logs them.
				if (!(e is System.Net.Sockets.SocketException) &&
					!(e is System.Runtime.Remoting.RemotingException) &&
					!(e is Belikov.GenuineChannels.OperationException))
				{
					throw ;
				}

				// Could not connect to serever
				SyriFen.Application.Log.LogError("DistributedEventClient", "An error occurred while checking if the distributed event server " + distributedServerIP + ":" +
					distributedServerPort + " is alive: " + e.Message);

				// Acts only on the connected-to-lost transition, so repeated failed checks only
				// log.
				if (ConnectedToServer)
				{
					HandleLostServerConnection();
				}
			}
		}
		private void HandleLostServerConnection()
		{
			// Set first, so that the next successful check sees the lost state and reconnects.
			ConnectedToServer = false;

			StopEventListener();

			// Without auto-reconnect the timer stops, so no further checks run after a loss.
			if (!AutoReconnect)
			{
				StopIsAliveMechanism();
			}

			try
			{
				OnLostServerConnection(new EventArgs());
			}
			catch (Exception e)
			{
				SyriFen.Application.Log.LogError("DistributedEventClient", e.Message);
			}
		}
		private void HandleReEstablishedServerConnection()
		{
			ConnectedToServer = true;

			// The flag must be true before the new thread starts, or its loop would exit at once.
			ListeningForEvents = true;
			StartEventListener();

			if (!AutoReconnect)
			{
				StartIsAliveMechanism();
			}

			try
			{
				OnReEstablishedServerConnection(new EventArgs());
			}
			catch (Exception e)
			{
				SyriFen.Application.Log.LogError("DistributedEventClient", e.Message);
			}
		}

		/// <summary>
		/// If this is a connection exception, then the server connection will be marked as lost
		/// (the state will be changed accordingly) and an ApplicationException is thrown.
		/// If this exception is not a connection exception, then it will be re-thrown.
		/// </summary>
		private void HandleExceptionOnRemoteCall(Exception e)
		{
			// Always ends by throwing, either the original exception or an ApplicationException
			// after marking the connection lost.
			if(!(e is System.Net.Sockets.SocketException) &&
				!(e is System.Runtime.Remoting.RemotingException) &&
				!(e is Belikov.GenuineChannels.OperationException))
			{
				throw e;
			}
	
			SyriFen.Application.Log.LogError("DistributedEventClient", "An error occurred while connecting to the Distributed Event Service " + distributedServerIP + ":" +
				distributedServerPort + ":" + e.Message);

			if (ConnectedToServer)
				HandleLostServerConnection();

			throw new ApplicationException("An error occurred while connecting to the Distributed Event Service: " +
				e.Message);
		}

		#endregion

		#region Event Invokers
		private void OnDistributedEventRecieved(DistributedEventArgs e)
		{
			if (DistributedEventRecieved != null)
				DistributedEventRecieved(this, e);
		}
		private void OnLostServerConnection(EventArgs e)
		{
			if (LostServerConnection != null)
				LostServerConnection(this, e);
		}
		private void OnReEstablishedServerConnection(EventArgs e)
		{
			if (ReEstablisedServerConnection != null)
				ReEstablisedServerConnection(this, e);
		}
		#endregion

		/// <summary>
		/// Writes the server address into the proxy's RemotingConfigurations before any remote call
		/// is made.
		/// </summary>
		public DistributedEventClient(string distributedServerIP, string distributedServerPort)
		{
			this.distributedServerIP = distributedServerIP;
			this.distributedServerPort = distributedServerPort;

			// Setup remoting configurations
			DistributedEventSourceRemotingProxy.RemotingConfigurations.DistributedSeverIP = this.distributedServerIP;
			DistributedEventSourceRemotingProxy.RemotingConfigurations.DistributedServerPort = this.distributedServerPort;


			// The sink is named after the current user's full name and is handed to the server on
			// Subscribe and Unsubscribe.
			eventSink = new DistributedEventSink(SyriFen.Licensing.UserInfo.CurrentUserFullName);
			isAliveTimer = new System.Timers.Timer();
			isAliveTimer.Interval = IsAliveTimeSpan.TotalMilliseconds;
			isAliveTimer.Elapsed += new ElapsedEventHandler(isAliveTimer_Elapsed);
		}

		/// <summary>
		/// Starts the listening threads, and connects to the server.
		/// </summary>
		public void Start()
		{
			// Start cannot be called twice while the listener flag is set.
			if (this.ListeningForEvents)
				throw new ApplicationException("The listener is already listening.");

			ListeningForEvents = true;
			ConnectedToServer = true;

			// Only the first check, one interval later, confirms the connection.
			StartIsAliveMechanism();

			StartEventListener();
		}

		public void Stop()
		{
			// Cleared first, so that HandleLostServerConnection is not raised for a deliberate
			// stop.
			ConnectedToServer = false;

			StopEventListener();
			StopIsAliveMechanism();
		}


		public bool Subscribe(string eventName)
		{
			// Holding lock(this) keeps remote calls from running at the same time as each other
			// and as the locked property accessors.
			lock(this)
			{
				try
				{
					DistributedEventSourceRemotingProxy.IDistributedEventSource.Subscribe(
						eventName, eventSink);
					return true;
				}
				catch(Exception e)
				{
					// For connection failures, callers get an ApplicationException rather than a
					// false result.
					HandleExceptionOnRemoteCall(e);
					return false;
				}
			}
		}

		public bool Unsubscribe(string eventName)
		{
			lock(this)
			{
				try
				{
					DistributedEventSourceRemotingProxy.IDistributedEventSource.UnSubscribe(
						eventName, eventSink);
					return true;
				}
				catch(Exception e)
				{
					HandleExceptionOnRemoteCall(e);
					return false;
				}
			}
		}

		public bool Signal(IDistributedEvent dEvent)
		{
			lock(this)
			{
				try
				{
					DistributedEventSourceRemotingProxy.IDistributedEventSource.Signal(
						dEvent);
					return true;
				}
				catch(Exception e)
				{
					HandleExceptionOnRemoteCall(e);
					return false;
				}
			}
		}

		public virtual void Dispose()
		{
			// Detached first so that no new tick runs a check during disposal.
			isAliveTimer.Elapsed -= new ElapsedEventHandler(isAliveTimer_Elapsed);

			// Stop Alive timer
			StopIsAliveMechanism();
			isAliveTimer.Close();

		}


		#region Timer Events
		private void isAliveTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			try
			{
				try
				{
					// Stopping the timer for the check means checks never overlap: with a 5 s
					// interval and an 8 s check, the next check starts 5 s after this one ends.
					isAliveTimer.Stop();

					CheckIfServerAlive();
				}
				catch (Exception ex)
				{
					SyriFen.Application.Log.LogException("DistributedEventClient", ex);
				}
			}
			finally
			{
				// Restarted only if no stop came during the check.
				if (isAliveStarted)
					isAliveTimer.Start();
			}
		}
		#endregion
	}
}
