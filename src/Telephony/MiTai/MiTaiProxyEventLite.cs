/*
 * Wraps a MiTaiEvent2 as a serializable IDistributedEvent, together with a name, a line monitor
 * handle and a settable time. The wrapped event is exposed through the untyped Data property.
 */
using System;
using SyriFen.Research.MiTaiClassLib;
using SyriFen.DistributedEventService;

namespace SyriFen.Telephony.MiTai
{
	[Serializable]
	public class MiTaiProxyEventLite: IDistributedEvent
	{
		private MiTaiEvent2 miTaiEvent2;
		private int lineMonitor;
		private string eventName;
		/// <summary>
		/// The constructor does not set this, so EventTime reads DateTime.MinValue until a caller
		/// assigns it.
		/// </summary>
		private DateTime eventTime;
		public MiTaiProxyEventLite(string name, MiTaiEvent2 miTaiEvent2, int lineMonitor)
		{
			this.eventName = name;
			this.miTaiEvent2 = miTaiEvent2;
			this.lineMonitor = lineMonitor;
		}
		public int LineMonitor
		{
			get	{return lineMonitor;}
		}
		public DateTime EventTime
		{
			get{ return eventTime;} set{ eventTime = value;}
		}
		public object Data
		{
			get {return miTaiEvent2;}
			set
			{
				// A null value also fails this type test and throws, although the constructor
				// accepts a null MiTaiEvent2.
				if(!(value is MiTaiEvent2))
				{
					throw new ArgumentException("value is not of type MiTaiEvent2");
				}
				miTaiEvent2 = value as MiTaiEvent2;
			}
		}
		public string Name
		{
			get {return eventName;}
			set {eventName = value;}
		}
	}
}
