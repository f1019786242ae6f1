/*
 * Keeps a one-line status advisory for today, built from Outlook calendar appointments. Adding the
 * first AdvisoryUpdated handler starts a background BuildSchedule thread. That thread reads the
 * appointments that end after now and start before midnight, stores them as Schedule entries under
 * synchObject and computes currentAdvisory in GenerateAdvisory. A timer thread polls every second
 * and calls RebuildSchedule once statusChangeTime has passed; the Outlook item handlers and the
 * time-change handler call it as well. The building and started flags, guarded by synchObject,
 * coordinate these threads. Removing the last handler stops both threads and calls CleanOutlook.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Globalization;

using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;

namespace SyriFen.DesktopAssistant.PIM
{
	/// <summary>
	/// Manage advisory based on outlook scheduling
	/// </summary>
	public partial class OutlookAdvisoryManager
	{
		#region Schedule Mechanism
		/// <summary>
		/// The numeric order matters: GenerateAdvisory keeps the highest value, so Busy (3)
		/// outranks OutOfOffice, Tentative and Free.
		/// </summary>
		public enum BusyStatus
		{
			Free = 0,
			Tentative = 1,
			OutOfOffice = 2,
			Busy = 3
		}

		/// <summary>
		/// Holds one appointment's span and status; CompareTo orders by Start only, so List.Sort
		/// puts entries in chronological order.
		/// </summary>
		private  class Schedule : IComparable
		{
			public readonly DateTime Start;
			public readonly DateTime End;
			public readonly BusyStatus BusyStatus;

			public Schedule(DateTime start, DateTime end, OlBusyStatus status)
			{
				Start = start;
				End = end;

				// An OlBusyStatus not listed here leaves BusyStatus at its default, Free, so
				// GenerateAdvisory skips that appointment.
				switch (status)
				{
					case OlBusyStatus.olBusy:
						BusyStatus = BusyStatus.Busy;
						break;
					case OlBusyStatus.olFree:
						BusyStatus = BusyStatus.Free;
						break;
					case OlBusyStatus.olOutOfOffice:
						BusyStatus = BusyStatus.OutOfOffice;
						break;
					case OlBusyStatus.olTentative:
						BusyStatus = BusyStatus.Tentative;
						break;
				}
			}

			public int CompareTo(object obj)
			{
				Schedule schedule = obj as Schedule;

				return Start.CompareTo(schedule.Start);
			}
		}
		#endregion

		#region Instance & Event
		private static OutlookAdvisoryManager instance = null;
		private event EventHandler advisoryUpdated;
		#endregion

		#region Synch Objects
		private readonly object synchObject = new object();
		#endregion

		#region Member Variables
		/// <summary>
		/// started becomes true once a build has stored a schedule. building is true while a build
		/// is meant to run, and clearing it is the cancel signal that BuildSchedule checks.
		/// </summary>
		private bool started = false;
		private bool building = false;

		private string currentAdvisory = string.Empty;

		private List<Schedule> todaySchedule;

		/// <summary>
		/// The time the current advisory expires; MaxValue means nothing is pending, so
		/// AdvisoryTimer does not rebuild.
		/// </summary>
		private System.DateTime statusChangeTime = System.DateTime.MaxValue;

		private Thread buildingThread = null;
		private Thread advisoryTimerThread = null;
		#endregion

		#region outlook
		private Microsoft.Office.Interop.Outlook.Application outlookApp = null;
		private NameSpace outlookNS = null;
		private MAPIFolder theCalender = null;
		private Items theOutlookAppointments = null;
		#endregion

		/// <summary>
		/// Singleton Instance
		/// </summary>
		public static OutlookAdvisoryManager Instance
		{
			get
			{
				instance = instance ?? new OutlookAdvisoryManager();

				return instance;
			}
		}

		private OutlookAdvisoryManager()
		{
		}

		/// <summary>
		/// Advisory for the user
		/// </summary>
		public string CurrentAdvisory
		{
			// Once started, returns the computed advisory. Otherwise it returns the placeholder
			// key "retrieveadvisory" while the first build runs, or "calendarnotavailable".
			get
			{
				lock (synchObject)
				{
					if (started)
					{
						return currentAdvisory;
					}
					else if (building)
					{
						return "retrieveadvisory";
					}

					return "calendarnotavailable";
				}
			}
		}

		/// <summary>
		/// change notification
		/// </summary>
		public event EventHandler AdvisoryUpdated
		{
			add
			{
				lock (synchObject)
				{
					advisoryUpdated += value;

					// Every add calls Start, but Start returns at once if a build is running or
					// has finished, so only the first subscriber starts the work.
					Start();
				}
			}
			remove
			{
				bool lastRemoved;
				lock (synchObject)
				{
					advisoryUpdated -= value;

					lastRemoved = advisoryUpdated == null;
				}

				// Stop joins the building thread, whose finally block takes synchObject, so it
				// is called outside the lock.
				if (lastRemoved)
					Stop();
			}
		}

		/// <summary>
		/// Open outlook and start/restart building of under a different thread
		/// </summary>
		private void Start()
		{
			lock (synchObject)
			{
				if (started || building)
					return;

				// A build starts only if InitOutlook succeeds; otherwise both flags stay false and
				// readers see "calendarnotavailable".
				if (InitOutlook())
				{
                    if (advisoryTimerThread != null && advisoryTimerThread.IsAlive)
                        advisoryTimerThread.Join();
                    advisoryTimerThread = null;

                    if (buildingThread != null && buildingThread.IsAlive)
						buildingThread.Join();

					// building is set before the thread starts so that a second Start call is
					// rejected and CurrentAdvisory reports "retrieveadvisory".
					building = true;

					buildingThread = new Thread(new ThreadStart(BuildSchedule));
					buildingThread.Name = "OutlookAdvisory::Start::BuildingThread";
					buildingThread.IsBackground = true;
					buildingThread.Start();
				}
			}
		}

		/// <summary>
		/// Stop building and release outlook
		/// </summary>
		private void Stop()
		{
			lock (synchObject)
			{
				if (!building && !started)
					return;

				// Clearing building makes a running BuildSchedule leave its loop and discard its
				// result.
				building = false;
			}

			// The join happens outside the lock because BuildSchedule's finally block takes
			// synchObject.
			if (buildingThread != null && buildingThread.IsAlive)
				buildingThread.Join();
            buildingThread = null;

            lock (synchObject)
            {
                // started is cleared before the timer thread is joined, because AdvisoryTimer
                // loops while started and exits within about a second.
                started = false;
            }

            if (advisoryTimerThread != null && advisoryTimerThread.IsAlive)
                advisoryTimerThread.Join();
            advisoryTimerThread = null;

			lock (synchObject)
			{
				CleanOutlook();
			}
		}

		/// <summary>
		/// reschedule if there's different in events
		/// </summary>
		private void RebuildSchedule()
		{
			lock (synchObject)
			{
				// terminate current building
				if (building)
					building = false;
			}

			// Waits for the cancelled build so that two builds never write todaySchedule at once.
			if (buildingThread != null && buildingThread.IsAlive)
				buildingThread.Join();

			lock (synchObject)
			{
				// there's a possibility that other thread already start the building thread
				if (!building)
				{
					building = true;

					buildingThread = new Thread(new ThreadStart(BuildSchedule));
					buildingThread.Name = "OutlookAdvisory::RebuildSchedule::BuildingThread";
					buildingThread.IsBackground = true;
					buildingThread.Start();
				}
			}
		}

		/// <summary>
		/// Build the schedule for today
		/// </summary>
		private void BuildSchedule()
		{
			try
			{
				// Restrict filter using invariant "f" formatting. At 10:00 it matches an
				// appointment from 09:00 to 11:00, but not one from 08:00 to 09:30.
				string filter = "[End] > '" + DateTime.Now.ToString("f", CultureInfo.InvariantCulture) + "'" +
					" and [Start] < '" + DateTime.Today.AddDays(1).ToString("f", CultureInfo.InvariantCulture) + "'";

				// the sort is not working because of the recurrent
				Items todayAppt = theOutlookAppointments.Restrict(filter);
                AppointmentItem thisAppt = todayAppt.GetFirst() as AppointmentItem;
				List<Schedule> newSchedule = new List<Schedule>();

				while ((thisAppt != null))
				{
					// Each item is checked again against the window; items outside it are logged
					// and skipped.
					if (thisAppt.Start < DateTime.Today.AddDays(1) && thisAppt.End > DateTime.Now)
					{
						newSchedule.Add(new Schedule(thisAppt.Start, thisAppt.End, thisAppt.BusyStatus));
					}
					else
					{
						SyriFen.Application.Log.LogError("OutlookAdvisoryManager",
							"Outlook returned a passed/future appointment, start at" +
							thisAppt.Start.ToLongDateString()  + " " + thisAppt.Start.ToLongTimeString() + 
							" End at " + thisAppt.End.ToLongDateString() + " " + thisAppt.End.ToLongTimeString());
					}

					if (!building)
						break;

					// get the next item
                    thisAppt = todayAppt.GetNext() as AppointmentItem;
				}

				lock (synchObject)
				{
					// A build cancelled during enumeration discards newSchedule and leaves the
					// previous schedule and advisory in place.
					if (building)
					{
						todaySchedule = new List<Schedule>(newSchedule);

						GenerateAdvisory();

						started = true;

						// Only one timer thread exists per run; Stop sets it to null so the next
						// run creates a new one.
						if (advisoryTimerThread == null)
						{
							advisoryTimerThread = new Thread(new ThreadStart(AdvisoryTimer));
							advisoryTimerThread.Name = "OutlookAdvisory::AdvisoryTimer";
							advisoryTimerThread.IsBackground = true;
							advisoryTimerThread.Start();
						}
					}
				}
			}
			catch (Exception e)
			{
				SyriFen.Application.Log.LogException("OutlookAdvisoryManager", e);
			}
			finally
			{
				// Runs after success, cancellation or an exception alike, and raises the event
				// while synchObject is held.
				lock (synchObject)
				{
					building = false;

					// notify in any case of changes
					if (advisoryUpdated != null)
						advisoryUpdated(this, new EventArgs());
				}
			}
		}

		/// <summary>
		/// Generate the advisory
		/// </summary>
		private void GenerateAdvisory()
		{
			// First pass: startTime becomes the end of the busy block that contains now, extended
			// through future appointments that start by then, and overallStatus is the highest
			// status seen. Example at 10:00: Busy 09:00–10:30, Tentative 10:30–11:00, another at
			// 11:30 gives Busy with startTime 11:00. If nothing is current, startTime is the next
			// busy start and the status stays Free.
			todaySchedule.Sort();

			DateTime startTime = DateTime.MaxValue;
			DateTime endTime = DateTime.MaxValue;

			BusyStatus overallStatus = BusyStatus.Free;

			foreach (Schedule aSchedule in todaySchedule)
			{
				// ignore free time
				if (aSchedule.BusyStatus == BusyStatus.Free)
				{
					continue;
				}

				// chase the current status
				if (aSchedule.Start.CompareTo(DateTime.Now) <= 0)
				{
					if (aSchedule.BusyStatus >= overallStatus)
						overallStatus = aSchedule.BusyStatus;

					if (startTime == DateTime.MaxValue ||
						startTime.CompareTo(aSchedule.End) < 0)
						startTime = aSchedule.End;
				}

				// stretch from current to continues appt 
				else
				{
					// chained appointment, break
					if (aSchedule.Start.CompareTo(startTime) > 0)
						break;

					// no current appointment
					if (startTime == DateTime.MaxValue)
						startTime = aSchedule.Start;

					// current appointment, replace the end
					else if (aSchedule.End > startTime)
					{
						startTime = aSchedule.End;

						if (aSchedule.BusyStatus > overallStatus)
							overallStatus = aSchedule.BusyStatus;
					}
				}
			}

			// Second pass: endTime is the earliest end among current appointments or the first
			// future busy start before it. In the example above it is 10:30, because the 10:30
			// start is not before that end.
			foreach (Schedule aSchedule in todaySchedule)
			{
				// ignore free time
				if (aSchedule.BusyStatus == BusyStatus.Free)
				{
					continue;
				}

				// chase the current status
				if (aSchedule.Start.CompareTo(DateTime.Now) <= 0)
				{
					if (aSchedule.End.CompareTo(endTime) < 0)
						endTime = aSchedule.End;
				}

				// stretch from current to continues appt 
				else
				{
					// chained appointment, break
					if (aSchedule.Start.CompareTo(endTime) >= 0)
						break;

					endTime = aSchedule.Start;
				}
			}

			// Capped at the next midnight, so the timer rebuilds at day change even when endTime
			// is still MaxValue.
			statusChangeTime = endTime.CompareTo(DateTime.Today.AddDays(1)) < 0 ? endTime : DateTime.Today.AddDays(1);

			// With no busy appointments, startTime stays MaxValue and is shown as the next
			// midnight.
			startTime = startTime.CompareTo(DateTime.Today.AddDays(1)) >= 0 ? DateTime.Today.AddDays(1) : startTime;

			// Formats the status name followed by startTime converted to UTC in invariant "g"
			// format.
			currentAdvisory = overallStatus + " " +
				startTime.ToUniversalTime().ToString("g", CultureInfo.InvariantCulture);
		}

		private void AdvisoryTimer()
		{
			// statusChangeTime is read here without the lock; at worst a change is seen one poll
			// later.
			while (started)
			{
				System.Threading.Thread.Sleep(1000);

				if (statusChangeTime.CompareTo(DateTime.Now) <= 0)
				{
					lock (synchObject)
					{
						// Reset before rebuilding so that the same expiry does not trigger a new
						// rebuild on every poll while the build runs.
						statusChangeTime = DateTime.MaxValue;
					}

					RebuildSchedule();
				}
			}
		}

		#region Outlook Event Handler
		private void OnOutlookAppointmentsItemRemove()
		{
			RebuildSchedule();
		}
		private void OnOutlookAppointmentsChange(Object Item)
		{
			// Changes to items that are not appointments are ignored.
			AppointmentItem appt = Item as AppointmentItem;

			// update only if it's an appointment
			if (appt != null)
			{
				RebuildSchedule();
			}
		}
		private void OnOutlookAppointmentsItemAdd(Object Item)
		{
			AppointmentItem appt = Item as AppointmentItem;

			// update only if it's an appointment
			if (appt != null)
			{
				// only add appointments that effect today
				if (appt.Start.CompareTo(DateTime.Now.AddDays(1)) < 0 &&
					appt.End.CompareTo(DateTime.Now) > 0)
					RebuildSchedule();
			}
		}
		#endregion

		/// <summary>
		/// A clock change shifts the today window and the expiry time, so the schedule is rebuilt.
		/// </summary>
		private void SystemEvents_TimeChanged(object sender, EventArgs e)
		{
			RebuildSchedule();
		}
	}
}
