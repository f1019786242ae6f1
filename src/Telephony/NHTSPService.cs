/*
 * Runs a background service that, when its feature is enabled, serves a shared-memory channel and
 * dials numbers received over it. Initialize opens the server side, starts a thread that reads
 * requests from the receive queue, looks up the telephony and action-list services, and registers
 * this service. Each request is a length-prefixed ASCII text from which a number is extracted and
 * dialled. The dialled number is then passed to a display action. Shutdown closes the channel and
 * unregisters the service only if Initialize marked it started.
 */
using System;
using System.Data;
using SyriFen.Application;
using SyriFen.BootStrapper;
using SyriFen.Framework;
using SyriFen.Library;
using SyriFen.Telephony;
using SyriFen.Text;
using App = SyriFen.Framework.App;

using System.Text;
using System.Threading;

namespace SyriFen.Telephony
{
	[BootableAttribute(BootableType.Service)]
	[Prerequisite("SyriFen.Framework.ActionListService")]
	[Prerequisite("SyriFen.YA3.AppSettingsService")]
	[Prerequisite("SyriFen.Telephony.TelephonyControllerService")]
	public class NHTSPService : StandardService, IBootable
	{
		private ITelephonyService m_telephonyService;
		private ActionListService m_actionListService;

		/// <summary>
		/// Shared-memory channel named "NHTSP" with size 1024; Initialize opens its server side and
		/// Shutdown closes it.
		/// </summary>
		private readonly SharedMem m_shmem = new SharedMem("NHTSP", 1024);

		private NHTSPService()
		{

		}
		private static NHTSPService s_instance;
		/// <summary>
		/// The constructor is private, so this lazily created instance is the only one.
		/// </summary>
		public static NHTSPService Instance
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				if (s_instance == null)
					s_instance = new NHTSPService();

				return s_instance;
			}
		}
		public string ID
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return this.GetType().FullName;
			}
		}
		public void Initialize()
		{
			lock (this)
			{
				// With the feature off, nothing is opened or registered and started stays false,
				// so Shutdown does nothing.
				if (App.FeatureTable[(int)SyriFen.YA3.YAFeature.NHTSP].Enabled)
				{
					// A failure here is only logged, so the service still registers and marks
					// itself started.
					try
					{
						m_shmem.InitializeServer();
						new Thread(new ThreadStart(ServerThread)) { Name = "NHTSPSharedMemServer", IsBackground = true }.Start();
					}
					catch (Exception ex)
					{
						Log.LogException("NHTSPService", ex);
					}

					m_telephonyService = (ITelephonyService)App.ServiceRegistry.Lookup(typeof(TelephonyService).FullName);
					m_actionListService = (ActionListService)App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);

					App.ServiceRegistry.Add(ID, this);
					this.started = true;
				}
			}
		}
		public void Shutdown()
		{
			lock (this)
			{
				if (started)
				{
					if (m_shmem != null)
						m_shmem.Shutdown();

					App.ServiceRegistry.Remove(ID);
				}
			}
		}


		#region Methods

		void ServerThread()
		{
			while (true)
			{
				byte[] request = (byte[])m_shmem.ReceiveQueue.Dequeue();
				if (request == null || request.Length < 4)
				{
					Log.LogInfo("NHTSPService", "Ignoring malformed request");
					continue;
				}
				// The first 4 bytes hold the text length in machine byte order; for a 10-byte
				// request, len may be 0 to 6, which keeps GetString inside the array.
				int len = BitConverter.ToInt32(request, 0);
				if (len < 0 || len > request.Length - 4)
				{
					Log.LogInfo("NHTSPService", "Ignoring malformed request");
					continue;
				}
				string orig = Encoding.ASCII.GetString(request, 4, len);

				string extracted = StringTools.ExtractNumber(StringTools.NotNull(orig));

				try
				{
					// The user's own phone on the user's switch, as the client's other dialling takes it.
					SyriFen.YA3.AppSettingsService settings = SyriFen.YA3.AppSettingsService.Instance;
					ISwitch sw = m_telephonyService.GetSwitch(settings.SwitchIP);
					IDevice device = sw.GetDevice(settings.DefaultExtension);

					Log.LogInfo("NHTSPService", "Dialling " + extracted);
					ICall call;

					device.Dial(extracted, out call);

					// Passes the dialled number on to the "SetQuickConnectDisplay" action.
					m_actionListService.ExecuteAction("SetQuickConnectDisplay", this, extracted, null, true);
				}
				catch (Exception ex)
				{
					// A failed request is only logged, so the thread goes on to serve the next.
					Log.LogException("NHTSPService", ex);
				}
			}
		}
		#endregion
	}

}
