using System;
using System.Collections;
using System.Threading;
using SyriFen.Research.MiTaiClassLib;
using Xunit;

namespace YA.Tests
{
	public class PhoneSystemTests
	{
		[Fact]
		public void ACallBetweenTwoMonitoredExtensionsIsReportedToBoth()
		{
			ArrayList events = new ArrayList();
			AutoResetEvent arrived = new AutoResetEvent(false);
			MiTai pbx = new MiTai();
			pbx.SetEventCallback(delegate(object sender, MiTaiEvent e) { lock (events) events.Add(e); arrived.Set(); });

			Assert.Equal(0, pbx.OpenPBX2("127.0.0.1", null));
			try
			{
				uint caller = 0, callee = 0;
				Assert.Equal(0, pbx.AddMonitorA("1001", ref caller));
				Assert.Equal(0, pbx.AddMonitorA("1002", ref callee));

				Assert.Equal(0, pbx.MakeCall((int)caller, "1002"));
				MiTaiEvent2 ringing = WaitFor(events, arrived, callee, MiTaiEvent.EvtTypeCallControlCallReceived);
				Assert.Equal("1001", ringing.CallingDevice2.DN);
				Assert.Equal("1002", ringing.CalledDevice2.DN);
				Assert.NotNull(WaitFor(events, arrived, caller, MiTaiEvent.EvtTypeCallControlCallOriginated));

				Assert.Equal(0, pbx.AnswerCall((int)callee));
				MiTaiEvent2 answered = WaitFor(events, arrived, caller, MiTaiEvent.EvtTypeCallControlCallEstablished);
				Assert.Equal(ringing.EventCallID, answered.EventCallID);
			}
			finally
			{
				pbx.ClosePBX();
			}
		}

		/// <summary>
		/// The telephony classes' event pump: a listener adds another for its monitor while an event is
		/// handled, and a monitor's listeners are moved onto one that has listeners already.
		/// </summary>
		[Fact]
		public void TheEventPumpKeepsEveryListenerOfAMonitor()
		{
			object pump = Activator.CreateInstance(typeof(SyriFen.Telephony.MitaiLine).Assembly.GetType("SyriFen.Telephony.MitaiEventPump"));
			Action<string, object[]> call = (name, args) => pump.GetType().GetMethod(name).Invoke(pump, args);
			int heard = 0;
			Action<MiTaiEvent2> listener = e => heard++;
			call("AddListener", new object[] { 1, (Action<MiTaiEvent2>)(e => call("AddListener", new object[] { 1, listener })) });
			call("Pump", new object[] { 1, new MiTaiEvent2() });
			call("AddListener", new object[] { 2, listener });

			call("TradeListeners", new object[] { 1, 2 });
			call("Pump", new object[] { 2, new MiTaiEvent2() });
			Assert.Equal(2, heard);
		}

		private static MiTaiEvent2 WaitFor(ArrayList events, AutoResetEvent arrived, uint monitor, int type)
		{
			do
			{
				lock (events)
					foreach (MiTaiEvent2 e in events)
						if (e.MonitorHandle == monitor && e.EventType == type)
							return e;
			}
			while (arrived.WaitOne(10000));
			return null;
		}
	}
}
