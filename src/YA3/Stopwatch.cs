/*
 * Measures elapsed call or recording time from a millisecond tick counter and refreshes
 * ElapsedTime on each Elapsed event of a System.Timers.Timer left at its default interval. Start
 * records a start tick, or shifts it forward by the time spent stopped so that pauses are not
 * counted. Stop saves the tick at which it stopped. Changes to ElapsedTime and Enabled raise
 * PropertyChanged and the matching named change events for data binding.
 */
#region Namespace declarations

using System;
using System.ComponentModel;
using System.Timers;
using SyriFen.Library;

#endregion Namespace declarations

namespace SyriFen.YA3
{
    public class Stopwatch : INotifyPropertyChanged
    {
        /// <summary>
        /// Tick count when Stop last ran; Start uses it to measure how long the stopwatch was
        /// stopped.
        /// </summary>
        private uint savedStopwatchTicks;
        private uint stopwatchStartTicks;
        private TimeSpan elapsedTime = new TimeSpan(0);
        private Timer stopwatchTimer;

        internal Timer StopwatchTimer
        {
            get { return stopwatchTimer; }
            set { stopwatchTimer = value; }
        }

        internal uint StopwatchStartTicks
        {
            get { return stopwatchStartTicks; }
            set { stopwatchStartTicks = value; }
        }

        internal uint SavedStopwatchTicks
        {
            get { return savedStopwatchTicks; }
            set { savedStopwatchTicks = value; }
        }

        public Stopwatch()
        {
            stopwatchTimer = new Timer();
            stopwatchTimer.Elapsed += StopwatchTimerElapsed;
        }

        #region Timer related methods 

        private void StopwatchTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Multiplies by 10000 because a TimeSpan tick is 100 ns, so the counter is treated as
            // milliseconds: a start of 5000 and a current count of 8500 give 3500 ms, or 3.5 s.
            // The uint subtraction wraps, so the difference stays right when the counter rolls
            // over.
            ElapsedTime = TimeSpan.FromTicks(10000L * (Win32Utility.GetTickCount() - StopwatchStartTicks));
        }

        public TimeSpan ElapsedTime
        {
            get { return elapsedTime; }
            set
            {
                if (elapsedTime != value)
                {
                    elapsedTime = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("ElapsedTime"));
                }
            }
        }

        public bool Enabled
        {
            get { return stopwatchTimer.Enabled; }
        }

        public void Start(ISynchronizeInvoke syncObject)
        {
            stopwatchTimer.SynchronizingObject = syncObject;
            Start();
        }

        internal void Start()
        {
            // Callers set the synchronizing object through Start(syncObject), Recorder.Record or
            // CallAnnotation.SynchronizingObject.
            if (stopwatchTimer.SynchronizingObject == null)
            {
                throw new InvalidOperationException();
            }

            if (stopwatchTimer.Enabled)
            {
                return;
            }
            // Zero elapsed time, as after Reset, counts as a first start.
            if (ElapsedTime.Ticks == 0)
            {
                // Start for the first time
                StopwatchStartTicks = Win32Utility.GetTickCount();
            }
            else
            {
                // Example: started at 1000, stopped at 4000 after 3 s, restarted at 10000; the
                // start moves to 7000, so at 12000 the time reads 5 s, that is 3 s before the stop
                // plus 2 s after.
                uint ticksSinceStopwatchSave = Win32Utility.GetTickCount() - SavedStopwatchTicks;
                StopwatchStartTicks += ticksSinceStopwatchSave;
            }
            StopwatchTimer.Enabled = true;
            OnPropertyChanged(new PropertyChangedEventArgs("Enabled"));
        }

        public void Stop()
        {
            if (stopwatchTimer.Enabled)
            {
                StopwatchTimer.Enabled = false;
                SavedStopwatchTicks = Win32Utility.GetTickCount();
                if (stopwatchTimer.SynchronizingObject != null && stopwatchTimer.SynchronizingObject.InvokeRequired)
                {
                    // Stopping the clock from the Enabled changed will not update the 
                    // GUI correctly if we are running on a different thread (Call Window).
                    // Do the update on the UI thread.
                    stopwatchTimer.SynchronizingObject.BeginInvoke(new System.Windows.Forms.MethodInvoker(delegate()
                    {
                        OnPropertyChanged(new PropertyChangedEventArgs("Enabled"));
                    }), null);
                }
                else
                {
                    OnPropertyChanged(new PropertyChangedEventArgs("Enabled"));
                }
            }
        }

        #endregion Timer related methods

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised with PropertyChanged: a control bound to ElapsedTime or Enabled is updated by the
        /// source's &lt;Property&gt;Changed event, the only one Mono's binding listens for.
        /// </summary>
        public event EventHandler ElapsedTimeChanged;
        public event EventHandler EnabledChanged;

        private void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }

            // Any property name other than ElapsedTime is treated as Enabled.
            EventHandler changed = (e.PropertyName == "ElapsedTime") ? ElapsedTimeChanged : EnabledChanged;
            if (changed != null)
            {
                changed(this, EventArgs.Empty);
            }
        }

        #endregion INotifyPropertyChanged Members

        public void Reset()
        {
            // Does not stop the timer; if it is running, the next tick measures from the new
            // start.
            ElapsedTime = new TimeSpan(0);
            StopwatchStartTicks = Win32Utility.GetTickCount();
        }
    }
}
