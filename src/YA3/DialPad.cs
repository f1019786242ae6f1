/*
 * A hidden, borderless dial pad form turns mouse presses on its twelve button controls and
 * keyboard keys into ButtonValues, plays a tone for each press, and raises ButtonDown and ButtonUp
 * events to subscribers. Mouse down plays the tone and raises ButtonDown, and the later Click
 * raises ButtonUp. Key down looks the key up, marks the matching button pressed and records the
 * value in keysDown, so that key up releases that same button. Tones go through DTMFTonePlayer,
 * which queues wav file paths for a background thread that plays them one at a time with a 200 ms
 * pause after each. Visibility and position are set through the IAttachable members.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Runtime.Remoting;
using System.Windows.Forms;

using System.Collections;

using SyriFen.Controls;
using SyriFen.Controls.Services;
using SyriFen.Controls.Library;

using SyriFen.Framework;
using SyriFen.ElderixSoftphone;
using SyriFen.Library;
using SyriFen.Telephony;
using SyriFen.YA3;


namespace SyriFen.YA3
{
	/// <summary>
	/// This class is the Form that contains the actual dialpad buttons.
	/// This is a Shared Service 
	/// </summary>
	public class DialPad : System.Windows.Forms.Form, IAttachable
	{
		/// <summary>
		/// This is some event args passed with the appropriate events.
		/// We want to be able to tell what keys are pressed.
		/// </summary>
		public class DialPadEventArgs : EventArgs 
		{
			DialPad.ButtonValues bv;
			/// <summary>
			/// Left at its default of Keys.None when the one-argument constructor is used; only the
			/// DPInvalid events from OnKeyDown and OnKeyUp carry the real key code.
			/// </summary>
			Keys keyCode;

			public DialPad.ButtonValues ButtonValue 
			{
				get{return this.bv;}
			}	

			public Keys KeyCode
			{
				get {return this.keyCode;}
			}

			public DialPadEventArgs(DialPad.ButtonValues bv) 
			{
				this.bv = bv;
			}

			public DialPadEventArgs(DialPad.ButtonValues bv, Keys keyCode)
			{
				this.bv = bv;
				this.keyCode = keyCode;
			}
		}
		
		/// <summary>
		/// DP0 to DP9 take the integer values 0 to 9 from their declaration order, and PlayTone's
		/// default case builds the file name from that value, so these ten must stay first and in
		/// order.
		/// </summary>
		public enum ButtonValues 
		{
			DP0,
			DP1,
			DP2,
			DP3,
			DP4,
			DP5,
			DP6,
			DP7,
			DP8,
			DP9,
			DPHash,
			DPStar,
			DPInvalid				
		};
		
	
		public delegate void DialPadEventHandler(object sender, DialPadEventArgs args);
        /// <summary>
        /// Holds the combined handler list that OnButtonUp invokes; the accessors combine and
        /// remove delegates, so removing a handler that was never added leaves the list unchanged.
        /// </summary>
        private DialPadEventHandler buttonUpHandler;
		public event DialPadEventHandler ButtonUp 
		{
			add	
            {
                buttonUpHandler = (DialPadEventHandler)System.Delegate.Combine(buttonUpHandler, value);
            }
			remove
            {
                buttonUpHandler = (DialPadEventHandler)System.Delegate.Remove(buttonUpHandler, value);
            }
		}
		
		private DialPadEventHandler buttonDownHandler;
		public event DialPadEventHandler ButtonDown 
		{
			add	
            {
                buttonDownHandler = (DialPadEventHandler)System.Delegate.Combine(buttonDownHandler, value);
            }
			remove
            {
                buttonDownHandler = (DialPadEventHandler)System.Delegate.Remove(buttonDownHandler, value);
            }
		}
			
		/// <summary>
		/// Set once by Dispose; the input handlers check it and ignore events after disposal.
		/// </summary>
		private bool disposed;

		/// <summary>
		/// Maps each button control to its value and is filled in the constructor;
		/// getButtonfromButtonValue scans it in reverse to find a button from a value.
		/// </summary>
		Hashtable buttonsToValues = new Hashtable();
		/// <summary>
		/// Maps key codes to values; Hashtable.Add throws on a repeated key, so each key may be
		/// added only once.
		/// </summary>
		Hashtable keyValues = new Hashtable();
		/// <summary>
		/// Holds, for each key currently down, the value worked out at key down; entries are
		/// removed at key up.
		/// </summary>
		Hashtable keysDown = new Hashtable();


		private System.Windows.Forms.Label label;
		private SyriFen.Controls.DialPadButtonControl dialPadButtonControl1;
		private SyriFen.Controls.DialPadButtonControl dialPadButtonControl2;
		private SyriFen.Controls.DialPadButtonControl dialPadButtonControl3;
		private SyriFen.Controls.DialPadButtonControl dialPadButtonControl4;
		private SyriFen.Controls.DialPadButtonControl dialPadButtonControl5;
		private SyriFen.Controls.DialPadButtonControl dialPadButtonControl6;
		private SyriFen.Controls.DialPadButtonControl dialPadButtonControl7;
		private SyriFen.Controls.DialPadButtonControl dialPadButtonControl8;
		private SyriFen.Controls.DialPadButtonControl dialPadButtonControl9;
		private SyriFen.Controls.DialPadButtonControl dialPadButtonControl10;
		private SyriFen.Controls.DialPadButtonControl dialPadButtonControl11;
		private SyriFen.Controls.DialPadButtonControl dialPadButtonControl12;
		private SyriFen.Controls.GradientPanel background;
		private System.ComponentModel.Container components;

		DTMFTonePlayer player;

		/// <summary>
		/// Muting only stops tones from being queued; ButtonDown and ButtonUp are still raised.
		/// </summary>
		public bool Mute
		{
			get{ return player.Mute; }
			set{ player.Mute = value; }
		}
	
		public DialPad()
		{
			InitializeComponent();
			this.Icon = SyriFen.Framework.App.AppIcon;
			// The form starts hidden and off-screen; a host places and shows it through the
			// IAttachable members.
			this.Visible = false;
			this.Location = new System.Drawing.Point(-1000, -1000);
			this.disposed = false;
			// Copied after InitializeComponent so the caption takes the label text applied from
			// resources.
			this.Text = this.label.Text;
			label.ForeColor = SyriFen.Controls.Library.AppColors.DialPad.Text.Color;
			// Removed again in Dispose(true); without that, the service would keep a reference to
			// this form.
			AppearanceService.Instance.Change += new AppearanceService.AppearanceChanged(this.OnAppColorsChanged);
			
			buttonsToValues.Add(dialPadButtonControl1, DialPad.ButtonValues.DP1);
			buttonsToValues.Add(dialPadButtonControl2, DialPad.ButtonValues.DP2);
			buttonsToValues.Add(dialPadButtonControl3, DialPad.ButtonValues.DP3);
			buttonsToValues.Add(dialPadButtonControl4, DialPad.ButtonValues.DP4);
			buttonsToValues.Add(dialPadButtonControl5, DialPad.ButtonValues.DP5);
			buttonsToValues.Add(dialPadButtonControl6, DialPad.ButtonValues.DP6);
			buttonsToValues.Add(dialPadButtonControl7, DialPad.ButtonValues.DP7);
			buttonsToValues.Add(dialPadButtonControl8, DialPad.ButtonValues.DP8);
			buttonsToValues.Add(dialPadButtonControl9, DialPad.ButtonValues.DP9);
			// Controls 10 to 12 map to star, 0 and hash, not to numbers 10 to 12.
			buttonsToValues.Add(dialPadButtonControl10, DialPad.ButtonValues.DPStar);
			buttonsToValues.Add(dialPadButtonControl11, DialPad.ButtonValues.DP0);
			buttonsToValues.Add(dialPadButtonControl12, DialPad.ButtonValues.DPHash);
			
			keyValues.Add(Keys.D0, DialPad.ButtonValues.DP0);
			keyValues.Add(Keys.D1, DialPad.ButtonValues.DP1);
			keyValues.Add(Keys.D2, DialPad.ButtonValues.DP2);
			keyValues.Add(Keys.D3, DialPad.ButtonValues.DP3);
			keyValues.Add(Keys.D4, DialPad.ButtonValues.DP4);
			keyValues.Add(Keys.D5, DialPad.ButtonValues.DP5);
			keyValues.Add(Keys.D6, DialPad.ButtonValues.DP6);
			keyValues.Add(Keys.D7, DialPad.ButtonValues.DP7);
			keyValues.Add(Keys.D8, DialPad.ButtonValues.DP8);
			keyValues.Add(Keys.D9, DialPad.ButtonValues.DP9);
			
			keyValues.Add(Keys.NumPad0, DialPad.ButtonValues.DP0);
			keyValues.Add(Keys.NumPad1, DialPad.ButtonValues.DP1);
			keyValues.Add(Keys.NumPad2, DialPad.ButtonValues.DP2);
			keyValues.Add(Keys.NumPad3, DialPad.ButtonValues.DP3);
			keyValues.Add(Keys.NumPad4, DialPad.ButtonValues.DP4);
			keyValues.Add(Keys.NumPad5, DialPad.ButtonValues.DP5);
			keyValues.Add(Keys.NumPad6, DialPad.ButtonValues.DP6);
			keyValues.Add(Keys.NumPad7, DialPad.ButtonValues.DP7);
			keyValues.Add(Keys.NumPad8, DialPad.ButtonValues.DP8);
			keyValues.Add(Keys.NumPad9, DialPad.ButtonValues.DP9);
			
			// Numeric keypad Multiply gives star and OemQuotes gives hash; Shift+3 and Shift+8
			// share key codes with 3 and 8, so getButtonValueFromKeyPress handles them.
			keyValues.Add(Keys.Multiply, DialPad.ButtonValues.DPStar);
			keyValues.Add(Keys.OemQuotes, DialPad.ButtonValues.DPHash);
			
			// Letters follow the phone keypad grouping, with P to S on 7 and W to Z on 9.
			keyValues.Add(Keys.A, DialPad.ButtonValues.DP2);
			keyValues.Add(Keys.B, DialPad.ButtonValues.DP2);
			keyValues.Add(Keys.C, DialPad.ButtonValues.DP2);

			keyValues.Add(Keys.D, DialPad.ButtonValues.DP3);
			keyValues.Add(Keys.E, DialPad.ButtonValues.DP3);
			keyValues.Add(Keys.F, DialPad.ButtonValues.DP3);

			keyValues.Add(Keys.G, DialPad.ButtonValues.DP4);
			keyValues.Add(Keys.H, DialPad.ButtonValues.DP4);
			keyValues.Add(Keys.I, DialPad.ButtonValues.DP4);

			keyValues.Add(Keys.J, DialPad.ButtonValues.DP5);
			keyValues.Add(Keys.K, DialPad.ButtonValues.DP5);
			keyValues.Add(Keys.L, DialPad.ButtonValues.DP5);

			keyValues.Add(Keys.M, DialPad.ButtonValues.DP6);
			keyValues.Add(Keys.N, DialPad.ButtonValues.DP6);
			keyValues.Add(Keys.O, DialPad.ButtonValues.DP6);

			keyValues.Add(Keys.P, DialPad.ButtonValues.DP7);
			keyValues.Add(Keys.Q, DialPad.ButtonValues.DP7);
			keyValues.Add(Keys.R, DialPad.ButtonValues.DP7);
			keyValues.Add(Keys.S, DialPad.ButtonValues.DP7);

			keyValues.Add(Keys.T, DialPad.ButtonValues.DP8);
			keyValues.Add(Keys.U, DialPad.ButtonValues.DP8);
			keyValues.Add(Keys.V, DialPad.ButtonValues.DP8);

			keyValues.Add(Keys.W, DialPad.ButtonValues.DP9);
			keyValues.Add(Keys.X, DialPad.ButtonValues.DP9);
			keyValues.Add(Keys.Y, DialPad.ButtonValues.DP9);
			keyValues.Add(Keys.Z, DialPad.ButtonValues.DP9);

			// The player's constructor throws ApplicationException when the settings service is
			// not registered.
			player = new DTMFTonePlayer();

		}

		private void OnAppColorsChanged() 
		{
			label.ForeColor = SyriFen.Controls.Library.AppColors.DialPad.Text.Color;
			// Passing true also invalidates the child controls, so the buttons repaint in the new
			// colours.
			this.Invalidate(true);
		}

		~DialPad()
		{
			// A finalizer call passes false, so only the player is marked disposed; components and
			// the appearance subscription are left alone.
			this.Dispose(false);
		}

		#region Windows Forms Designer generated code

		// Required method for Designer support - do not modify
		// the contents of this method with the code editor.
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DialPad));
			this.label = new SyriFen.Controls.FlatLabel();
			this.dialPadButtonControl1 = new SyriFen.Controls.DialPadButtonControl();
			this.dialPadButtonControl2 = new SyriFen.Controls.DialPadButtonControl();
			this.dialPadButtonControl3 = new SyriFen.Controls.DialPadButtonControl();
			this.dialPadButtonControl4 = new SyriFen.Controls.DialPadButtonControl();
			this.dialPadButtonControl5 = new SyriFen.Controls.DialPadButtonControl();
			this.dialPadButtonControl6 = new SyriFen.Controls.DialPadButtonControl();
			this.dialPadButtonControl7 = new SyriFen.Controls.DialPadButtonControl();
			this.dialPadButtonControl8 = new SyriFen.Controls.DialPadButtonControl();
			this.dialPadButtonControl9 = new SyriFen.Controls.DialPadButtonControl();
			this.dialPadButtonControl10 = new SyriFen.Controls.DialPadButtonControl();
			this.dialPadButtonControl11 = new SyriFen.Controls.DialPadButtonControl();
			this.dialPadButtonControl12 = new SyriFen.Controls.DialPadButtonControl();
			this.background = new SyriFen.Controls.GradientPanel();
			this.background.SuspendLayout();
			this.SuspendLayout();
			// 
			// label
			// 
			this.label.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.label, "label");
			this.label.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(204)), ((System.Byte)(204)), ((System.Byte)(204)));
			this.label.Name = "label";
			// 
			// dialPadButtonControl1
			// 
			resources.ApplyResources(this.dialPadButtonControl1, "dialPadButtonControl1");
			this.dialPadButtonControl1.Name = "dialPadButtonControl1";
			this.dialPadButtonControl1.Click += new System.EventHandler(this.OnButtonClick);
			this.dialPadButtonControl1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnButtonMouseDown);
			// 
			// dialPadButtonControl2
			// 
			resources.ApplyResources(this.dialPadButtonControl2, "dialPadButtonControl2");
			this.dialPadButtonControl2.Name = "dialPadButtonControl2";
			this.dialPadButtonControl2.Click += new System.EventHandler(this.OnButtonClick);
			this.dialPadButtonControl2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnButtonMouseDown);
			// 
			// dialPadButtonControl3
			// 
			resources.ApplyResources(this.dialPadButtonControl3, "dialPadButtonControl3");
			this.dialPadButtonControl3.Name = "dialPadButtonControl3";
			this.dialPadButtonControl3.Click += new System.EventHandler(this.OnButtonClick);
			this.dialPadButtonControl3.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnButtonMouseDown);
			// 
			// dialPadButtonControl4
			// 
			resources.ApplyResources(this.dialPadButtonControl4, "dialPadButtonControl4");
			this.dialPadButtonControl4.Name = "dialPadButtonControl4";
			this.dialPadButtonControl4.Click += new System.EventHandler(this.OnButtonClick);
			this.dialPadButtonControl4.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnButtonMouseDown);
			// 
			// dialPadButtonControl5
			// 
			resources.ApplyResources(this.dialPadButtonControl5, "dialPadButtonControl5");
			this.dialPadButtonControl5.Name = "dialPadButtonControl5";
			this.dialPadButtonControl5.Click += new System.EventHandler(this.OnButtonClick);
			this.dialPadButtonControl5.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnButtonMouseDown);
			// 
			// dialPadButtonControl6
			// 
			resources.ApplyResources(this.dialPadButtonControl6, "dialPadButtonControl6");
			this.dialPadButtonControl6.Name = "dialPadButtonControl6";
			this.dialPadButtonControl6.Click += new System.EventHandler(this.OnButtonClick);
			this.dialPadButtonControl6.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnButtonMouseDown);
			// 
			// dialPadButtonControl7
			// 
			resources.ApplyResources(this.dialPadButtonControl7, "dialPadButtonControl7");
			this.dialPadButtonControl7.Name = "dialPadButtonControl7";
			this.dialPadButtonControl7.Click += new System.EventHandler(this.OnButtonClick);
			this.dialPadButtonControl7.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnButtonMouseDown);
			// 
			// dialPadButtonControl8
			// 
			resources.ApplyResources(this.dialPadButtonControl8, "dialPadButtonControl8");
			this.dialPadButtonControl8.Name = "dialPadButtonControl8";
			this.dialPadButtonControl8.Click += new System.EventHandler(this.OnButtonClick);
			this.dialPadButtonControl8.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnButtonMouseDown);
			// 
			// dialPadButtonControl9
			// 
			resources.ApplyResources(this.dialPadButtonControl9, "dialPadButtonControl9");
			this.dialPadButtonControl9.Name = "dialPadButtonControl9";
			this.dialPadButtonControl9.Click += new System.EventHandler(this.OnButtonClick);
			this.dialPadButtonControl9.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnButtonMouseDown);
			// 
			// dialPadButtonControl10
			// 
			resources.ApplyResources(this.dialPadButtonControl10, "dialPadButtonControl10");
			this.dialPadButtonControl10.Name = "dialPadButtonControl10";
			this.dialPadButtonControl10.Click += new System.EventHandler(this.OnButtonClick);
			this.dialPadButtonControl10.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnButtonMouseDown);
			// 
			// dialPadButtonControl11
			// 
			resources.ApplyResources(this.dialPadButtonControl11, "dialPadButtonControl11");
			this.dialPadButtonControl11.Name = "dialPadButtonControl11";
			this.dialPadButtonControl11.Click += new System.EventHandler(this.OnButtonClick);
			this.dialPadButtonControl11.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnButtonMouseDown);
			// 
			// dialPadButtonControl12
			// 
			resources.ApplyResources(this.dialPadButtonControl12, "dialPadButtonControl12");
			this.dialPadButtonControl12.Name = "dialPadButtonControl12";
			this.dialPadButtonControl12.Click += new System.EventHandler(this.OnButtonClick);
			this.dialPadButtonControl12.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnButtonMouseDown);
			// 
			// background
			// 
			this.background.Controls.Add(this.label);
			this.background.Controls.Add(this.dialPadButtonControl12);
			this.background.Controls.Add(this.dialPadButtonControl11);
			this.background.Controls.Add(this.dialPadButtonControl10);
			this.background.Controls.Add(this.dialPadButtonControl9);
			this.background.Controls.Add(this.dialPadButtonControl8);
			this.background.Controls.Add(this.dialPadButtonControl7);
			this.background.Controls.Add(this.dialPadButtonControl6);
			this.background.Controls.Add(this.dialPadButtonControl5);
			this.background.Controls.Add(this.dialPadButtonControl4);
			this.background.Controls.Add(this.dialPadButtonControl3);
			this.background.Controls.Add(this.dialPadButtonControl2);
			this.background.Controls.Add(this.dialPadButtonControl1);
			resources.ApplyResources(this.background, "background");
			this.background.Name = "background";
			this.background.PanelBorderStyle.Bottom = true;
			this.background.PanelBorderStyle.Dark = true;
			this.background.PanelBorderStyle.Left = true;
			this.background.PanelBorderStyle.Right = true;
			this.background.PanelBorderStyle.Top = true;
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.background);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.KeyPreview = true;
			this.Name = "DialPad";
			this.ShowInTaskbar = false;
			this.background.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		// Helper function
		// Given a button value, find the button associated with that value
		private DialPadButtonControl getButtonfromButtonValue(ButtonValues bv)
		{
			// A linear scan over the twelve entries; DPInvalid has no button, so it returns null,
			// and callers pass only valid values.
			foreach( DialPadButtonControl b in buttonsToValues.Keys ) 
			{
				if(buttonsToValues[b].Equals(bv)) 
				{
					return b;
				}
			}

			return null;
		}


		// Given a key event, this function will return the ButtonValue
		//  associated with the key event.  This will return
		//  ButtonValues.DPInvalid if the key was not recognized
		// isShifted will specify whether the shift key was pressed
		//  during the key event. This is needed to determine
		//  a * button press when the 8 key is pressed
		//  and a # button press when the 3 key is pressed
		private ButtonValues getButtonValueFromKeyPress(Keys k, bool isShifted)
		{
			// The Hashtable indexer gives null for a key that was never added, which is how
			// unmapped keys are detected.
			if(keyValues[k]!=null)
			{
				// Shift only matters for the top-row 3 and 8: Shift+3 gives hash and Shift+8 gives
				// star, while Shift+NumPad3 or Shift+A still give DP3 and DP2.
				if(k.Equals(Keys.D3))
					if(isShifted)
						return ButtonValues.DPHash;
				if(k.Equals(Keys.D8))
					if(isShifted)
						return ButtonValues.DPStar;
				return (ButtonValues)keyValues[k];
			}
			else
			{
				// Any unmapped key, such as F1, is logged and reported as DPInvalid.
				Application.Log.LogWarning("DialPad", "keypress " + k + " received but not processed");
				return ButtonValues.DPInvalid;
			}
		}

		/// <summary>
		/// Button click handler for the generic DialButtons.  Translates a
		/// button to a key press value.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnButtonClick(object sender, EventArgs e)
		{
			// No tone is played here; the tone was already played on mouse down.
			if(this.disposed) return;
			DialPadButtonControl c = sender as DialPadButtonControl;
			ButtonValues bv = (ButtonValues)buttonsToValues[c];

			// Lets pending window messages, such as the button repaint, run before the subscribers
			// are called.
			System.Windows.Forms.Application.DoEvents();
			this.OnButtonUp(new DialPadEventArgs(bv));
		}
		
		/// <summary>
		/// Button mouse down handler for generic DialButtons.  Translates a
		/// button press to a key press value.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnButtonMouseDown(object sender, MouseEventArgs e)
		{
			if(this.disposed) return;
			DialPadButtonControl c = sender as DialPadButtonControl;
			// The cast unboxes the stored value; only the twelve buttons are wired to this
			// handler, so the lookup finds an entry.
			ButtonValues bv = (ButtonValues)buttonsToValues[c];

			// Play the DTMF Tone
			PlayTone(bv);

			System.Windows.Forms.Application.DoEvents();
			this.OnButtonDown(new DialPadEventArgs(bv));
		}

		// Helper function
		// Given a ButtonValue, this function will play the DTMF tone
		//  associated with the button pressed.
		private void PlayTone(ButtonValues buttonValue)
		{
			// Hash maps to "11" and star to "10", the reverse of their enum values 10 and 11, so
			// both need explicit cases. DPInvalid adds no digits to the name.
			string tonesToPlay = "";
			switch(buttonValue)
			{
				case ButtonValues.DPHash:
					tonesToPlay = "11";
					break;
				case ButtonValues.DPStar:
					tonesToPlay = "10";
					break;
				case ButtonValues.DPInvalid:
					break;
				default:
					// For example, DP7 gives "7", and the player queues SoundRoot + "tone7.wav".
					tonesToPlay = ((int)buttonValue).ToString();
					break;
			}

			player.PlayTone(tonesToPlay);
		}

		private void OnButtonDown(DialPadEventArgs args) 
		{
			// Handlers run synchronously on the calling thread; with no subscribers the event is
			// dropped.
			if(buttonDownHandler != null) 
			{
                buttonDownHandler(this, args);
            }
		}
		
		private void OnButtonUp(DialPadEventArgs args) 
		{
			if(buttonUpHandler != null) 
			{
                buttonUpHandler(this, args);
            }
		}

		protected override void Dispose( bool disposing )
		{
			// The guard makes a second Dispose call, or a finalizer after Dispose, leave the
			// player alone.
			if(!this.disposed) 
			{
				this.player.Dispose();
			}
			
			this.disposed = true;

			// Components and the service subscription are released only on an explicit Dispose,
			// not from the finalizer.
			if( disposing )
			{
				if(components != null) 
				{
					components.Dispose();
				}
				AppearanceService.Instance.Change -= new AppearanceService.AppearanceChanged(this.OnAppColorsChanged);
			}

            base.Dispose(disposing);
		}

		protected override void WndProc(ref System.Windows.Forms.Message m) 
		{
			if(m.Msg == 0x10)
			{	/* We can not close from pressing Alt+F4 */ 
			}
			else
			{
				// Every other message goes to the normal form processing; hiding is done through
				// IAttachable.Visible instead of closing.
				base.WndProc(ref m);
			}
		}

		protected override void OnHelpRequested(HelpEventArgs hevent) 
		{
			if(this.disposed) return;
			// The service is looked up by its full type name; if it is absent, no help is shown,
			// but the base handler still runs.
			ActionListService actionListSvc = (ActionListService)App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
			if(actionListSvc != null) 
			{
				actionListSvc.ExecuteAction("ShowHelp", this, new object[]{"CallDial.html"});
			}	

			base.OnHelpRequested (hevent);
		}

		protected override void OnKeyDown(KeyEventArgs e) 
		{
			if(this.disposed) return;

			// Shift pressed on its own is passed through so it is not logged or reported as a
			// DPInvalid press.
			if(e.KeyCode == Keys.ShiftKey)
			{
				base.OnKeyDown (e);
				return;
			}

			ButtonValues valPressed = getButtonValueFromKeyPress(e.KeyCode, e.Shift);

			if(valPressed.Equals(ButtonValues.DPInvalid))
			{
				// Unrecognised keys still raise ButtonDown, carrying the key code so subscribers
				// can act on other keys.
				this.OnButtonDown(new DialPadEventArgs(valPressed, e.KeyCode));
			}
			else
			{
				DialPadButtonControl c = getButtonfromButtonValue(valPressed);
				// Every valid value has a button, so c is not null here; with key auto-repeat,
				// each repeat plays a tone and raises ButtonDown again.
				c.Pressed = true;
				// For example, Shift+3 records DPHash, and a later key up of 3 without Shift still
				// releases the hash button.
				keysDown[e.KeyCode] = valPressed;

				// Play the DTMF Tone
				PlayTone(valPressed);

				System.Windows.Forms.Application.DoEvents();
				this.OnButtonDown(new DialPadEventArgs(valPressed));
			}

			base.OnKeyDown (e);
		}
		
		protected override void OnKeyUp(KeyEventArgs e) 
		{
			if(this.disposed) return;

			if(e.KeyCode == Keys.ShiftKey)
			{
				base.OnKeyUp (e);
				return;
			}

			// The value on key-up is the one worked out when the key went down, so a change of the
			// Shift state in between does not change it.
			ButtonValues valPressed = getButtonValueFromKeyPress(e.KeyCode, e.Shift);
			// A key with no record, such as one pressed before the form received it, falls back to
			// the fresh lookup above.
			if(keysDown[e.KeyCode] != null)
			{
				valPressed = (ButtonValues)keysDown[e.KeyCode];
				keysDown.Remove(e.KeyCode);
			}

			if(valPressed.Equals(ButtonValues.DPInvalid))
			{
				this.OnButtonUp(new DialPadEventArgs(valPressed, e.KeyCode));
			}
			else
			{
				DialPadButtonControl c = getButtonfromButtonValue(valPressed);
				// Releasing the button drawn as pressed at key down.
				c.Pressed = false;

				System.Windows.Forms.Application.DoEvents();
				this.OnButtonUp(new DialPadEventArgs(valPressed));
			}

			base.OnKeyUp (e);
		}

		#region IAttachable Members

		/// <summary>
		/// Explicit interface members let a host show, hide and move the form; Width and Height are
		/// read-only here.
		/// </summary>
		bool SyriFen.Framework.IAttachable.Visible
		{
			set{ this.Visible = value; }
			get{ return this.Visible; }
		}

		int SyriFen.Framework.IAttachable.Width
		{
			get{ return this.Width; }
		}

		int SyriFen.Framework.IAttachable.Height
		{
			get{ return this.Height; }
		}

		System.Drawing.Point SyriFen.Framework.IAttachable.Location
		{
			set{ this.Location = value; }
			get{ return this.Location; }
		}

		#endregion

		protected override void OnRightToLeftChanged(EventArgs e) 
		{
			// Right-to-left layout aligns the label to the top left, and left-to-right aligns it
			// to the top right.
			if(this.RightToLeft == RightToLeft.Yes) 
			{
				this.label.TextAlign = ContentAlignment.TopLeft;
			} 
			else 
			{
				this.label.TextAlign = ContentAlignment.TopRight;
			}
			base.OnRightToLeftChanged (e);
		}
	} //DialPad class

    //  This class plays the DTMF tone for a particular key and waits at least 200ms
    //  after each tone.  Tones queued after the player is disposed are not played.

    public class DTMFTonePlayer : System.IDisposable
	{
        private bool disposed;
        System.Threading.Thread playSoundThread;
        /// <summary>
        /// Filled on the UI thread by PlayTone and emptied by playSoundFN on the playback thread.
        /// </summary>
        private SyriFen.Library.SharedQueue playSoundQueue;	// path to sound to play for dial button
        private AppSettingsService appSettingsSvc;
        private SyriFen.ElderixSoftphone.ISound sound;
        private bool mute;
        public bool Mute
        {
            get { return mute; }
            set { mute = value; }
        }

        // Constructor : ensure that the object is not disposed (add appSettingsSvc)
        //				 instantiate SoundInstance, instantiate queue and 
        //				 create a new thread for playing sound
        public DTMFTonePlayer()
        {
            disposed = false;

            // Obtain AppSettings Service
            appSettingsSvc = (AppSettingsService)App.ServiceRegistry.Lookup("SyriFen.YA3.AppSettingsService");

            if (appSettingsSvc == null)
            {
                throw new ApplicationException("Cannot find SyriFen.YA3.AppSettingsService service.");
            }

            // Obtain the Sound Instance
            sound = SoundFactory.SoundInstance;

            // Declare and initialize the the Sound Queue
            playSoundQueue = new SharedQueue();

            // Start a new thread that watches the play sound Queue
            playSoundThread = new System.Threading.Thread(new System.Threading.ThreadStart(playSoundFN));
            // A background thread does not keep the process alive when the application exits.
            playSoundThread.IsBackground = true;
            playSoundThread.Start();
        }

        // PlayTone function : this function  enqueues the path of sound to play
        public void PlayTone(string digits)
        {
            // Tones already queued before Mute was set still play.
            if (mute == true)
            {
                return;
            }
            // No separator is added, so SoundRoot supplies its own trailing one; star, for
            // example, becomes SoundRoot + "tone10.wav".
            this.playSoundQueue.Enqueue((appSettingsSvc.SoundRoot + "tone" + digits + ".wav"));
        }

        // PlaySound thread function : dequeue path of sound to play and play it
        private void playSoundFN()
        {
            // The loop never exits; after Dispose, paths are still dequeued but dropped without
            // playing.
            while (true)
            {
                string url = (string)this.playSoundQueue.Dequeue();

                // New check added, so that the sound files are
                //  not played if the object has been diposed.
                if (!this.disposed)
                {
                    // With the softphone as the default device, tones are played on its phone sound device.
                    // Any other setting uses the normal sound output.
                    if (appSettingsSvc.DefaultDevice == DeviceType.SoftPhone)
                    {
                        sound.WavePlaySound(SoundDevice.Phone, url, false);
                    }
                    else
                    {
                        sound.PlaySound(url, false);
                    }
                    // Rapid presses queue up and play in order; five queued tones take at least
                    // one second.
                    System.Threading.Thread.Sleep(200);
                }
            }
        }

        // Dispose function : set disposed to true
        public void Dispose()
        {
            // Only the flag is set; the thread keeps running and discards anything it dequeues
            // from then on.
            disposed = true;
        }

    } // DTMFTonePlayer class
}//SyriFen namespace
