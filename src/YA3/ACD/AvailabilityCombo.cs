using System;
using System.Windows.Forms;

using SyriFen.Controls;

namespace SyriFen.YA3.ACD
{
	/// <summary>
	/// The ACD shutter's availability combo. Its items are the agent's IReason entries: index 0 is
	/// the available entry, the others are busy reasons. Choosing an entry raises make-busy or
	/// cancel-busy; while the work timer runs (StartTimer), choosing the available entry cancels
	/// the timer instead. Opening and closing the list raise resized and restored.
	/// </summary>
	public class AvailabilityCombo : ComboBoxControl
	{
		public delegate void MakeBusyEvent( object sender, MakeBusyEventArgs args );
		public delegate void CancelBusyEvent( object sender );
		public delegate void CancelTimerEvent( object sender );
		public delegate void ResizedEvent( object sender );
		public delegate void RestoredEvent( object sender );

		public event MakeBusyEvent		OnMakeBusyEvent;
		public event CancelBusyEvent	OnCancelBusyEvent;
		public event CancelTimerEvent	OnCancelTimerEvent;
		public event ResizedEvent		OnResizedEvent;
		public event RestoredEvent		OnRestoredEvent;

		private bool m_TimerRunning = false;

		public class MakeBusyEventArgs : EventArgs
		{
			private readonly int m_Reason;

			public MakeBusyEventArgs( int reason )
			{
				m_Reason = reason;
			}

			public int Reason
			{
				get{return m_Reason;}
			}
		}

		public AvailabilityCombo()
		{
			this.SelectionChangeCommitted += new EventHandler( OnSelectionCommitted );
			this.DropDown += new EventHandler( OnListDropDown );
			this.DropDownHiding += new EventHandler( OnListDropDownHiding );
		}

		/// <summary>
		/// Removes every reason and the text shown.
		/// </summary>
		public void Clear()
		{
			Items.Clear();
			Text = string.Empty;
		}

		public void StartTimer()
		{
			m_TimerRunning = true;
		}

		public void StopTimer()
		{
			m_TimerRunning = false;
		}

		private void OnSelectionCommitted( object sender, EventArgs e )
		{
			IReason reason = SelectedItem as IReason;
			if ( reason == null )
			{
				return;
			}

			if ( SelectedIndex == 0 )
			{
				if ( m_TimerRunning )
				{
					if ( OnCancelTimerEvent != null )
					{
						OnCancelTimerEvent( this );
					}
				}
				else if ( OnCancelBusyEvent != null )
				{
					OnCancelBusyEvent( this );
				}
			}
			else if ( OnMakeBusyEvent != null )
			{
				int code;
				Int32.TryParse( reason.Code, out code );
				OnMakeBusyEvent( this, new MakeBusyEventArgs( code ) );
			}
		}

		private void OnListDropDown( object sender, EventArgs e )
		{
			if ( OnResizedEvent != null )
			{
				OnResizedEvent( this );
			}
		}

		private void OnListDropDownHiding( object sender, EventArgs e )
		{
			if ( OnRestoredEvent != null )
			{
				OnRestoredEvent( this );
			}
		}
	}
}
