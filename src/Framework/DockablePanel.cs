namespace SyriFen.Framework
{
	using System;
	using System.Collections;
	using System.Drawing;
	using System.Windows.Forms;

	using SyriFen.Library;

	/// <summary>
	/// A panel that floats in its OriginalOwnerForm or sits docked in one of the docking managers
	/// it was added to. Dragging it by a grab area (the Grabbable* handlers) pops a docked panel
	/// out and lets the managers offer a drop zone; releasing over one docks it there.
	/// </summary>
	public class DockablePanel : System.Windows.Forms.Panel, IDockable
	{
		private readonly ArrayList managers = new ArrayList( 1 );
		private Form originalOwnerForm;
		private string helpString;
		// The program's layout has its panels docked in the main window: a panel asks to dock in
		// the first manager it is added to until a saved state says otherwise.
		private bool docked = true;
		private string dockedInName;
		private bool shown = true;
		private bool dragging;
		private Point hotPoint;

		/// <summary>
		/// Constructor
		/// </summary>
		public DockablePanel()
		{
		}

		#region Properties

		/// <summary>
		/// Gets or sets the help topic of this panel.
		/// </summary>
		public string HelpString
		{
			get { return helpString; }
			set { helpString = value; }
		}

		/// <summary>
		/// Gets or sets the form the panel floats in when it is not docked.
		/// </summary>
		public Form OriginalOwnerForm
		{
			get { return originalOwnerForm; }
			set { originalOwnerForm = value; }
		}

		/// <summary>
		/// True while the panel is docked (or asks to be docked) in a docking manager.
		/// </summary>
		public bool Docked
		{
			get { return docked; }
		}

		public Panel Content
		{
			get { return this; }
		}

		public int DockableHeight
		{
			get { return Height; }
		}

		/// <summary>
		/// The size limits the docking manager fits the panel to are those of the form it floats in
		/// (the shutter windows set them on themselves); a panel without a form gives its own.
		/// </summary>
		Size IDockable.MinimumSize
		{
			get { return originalOwnerForm != null ? originalOwnerForm.MinimumSize : MinimumSize; }
		}

		Size IDockable.MaximumSize
		{
			get { return originalOwnerForm != null ? originalOwnerForm.MaximumSize : MaximumSize; }
		}

		public Point HotPoint
		{
			get { return hotPoint; }
		}

		/// <summary>
		/// The shown state the user chose; the control's own Visible also turns false while its
		/// form is hidden.
		/// </summary>
		bool IDockable.Visible
		{
			get { return shown; }
			set
			{
				if ( value )
					Show();
				else
					Hide();
			}
		}

		#endregion

		#region IDockable

		public bool IsDockedIn( IDockingManager manager )
		{
			return docked && manager != null && manager.Name == dockedInName;
		}

		public void PrepareToDockIn( IDockingManager manager )
		{
			docked = true;
			dockedInName = manager.Name;
			// Docked, the panel keeps its height while the dock area grows for the next one.
			Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			// The manager moves the panel into its dock area; the floating form goes away.
			if ( originalOwnerForm != null )
			{
				originalOwnerForm.Hide();
			}
		}

		public void PrepareToUndock()
		{
			docked = false;
			dockedInName = null;
			Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			if ( originalOwnerForm != null )
			{
				// Back into the floating form, at its top left corner.
				originalOwnerForm.Controls.Add( this );
				Location = new Point( 0, 0 );
				if ( shown )
				{
					originalOwnerForm.Show();
				}
			}
		}

		public void Add( IDockingManager manager )
		{
			if ( ! managers.Contains( manager ) )
			{
				managers.Add( manager );
			}
		}

		public void Remove( IDockingManager manager )
		{
			managers.Remove( manager );
		}

		#endregion

		#region Grab handlers

		/// <summary>
		/// Mouse down on the grab area of this panel.
		/// </summary>
		public void GrabbableMouseDown( object sender, MouseEventArgs e )
		{
			if ( e.Button == MouseButtons.Left )
			{
				dragging = true;
				hotPoint = Cursor.Position;
			}
		}

		/// <summary>
		/// The grab area was dragged by dx, dy: a docked panel is popped out of its manager, a
		/// floating one is offered to every manager.
		/// </summary>
		public void GrabbableMouseMove( object sender, MouseEventArgs e, int dx, int dy )
		{
			if ( ! dragging )
			{
				return;
			}

			hotPoint = Cursor.Position;
			foreach ( IDockingManager manager in (ArrayList)managers.Clone() )
			{
				if ( IsDockedIn( manager ) )
				{
					manager.DockableAcquired( this );
				}
				else
				{
					manager.DockableMoved( this );
				}
			}
		}

		/// <summary>
		/// The drag ended: the managers dock the panel if it was dropped on their dock area.
		/// </summary>
		public void GrabbableMouseUp( object sender, MouseEventArgs e )
		{
			if ( ! dragging )
			{
				return;
			}

			dragging = false;
			hotPoint = Cursor.Position;
			foreach ( IDockingManager manager in (ArrayList)managers.Clone() )
			{
				if ( ! docked )
				{
					manager.DockableReleased( this );
				}
			}
			// A manager moves the panel to its slot while the pointer is over its dock area;
			// dropped elsewhere, the panel goes back to its form's top left corner.
			if ( ! docked )
			{
				Location = new Point( 0, 0 );
			}
		}

		#endregion

		#region Control Code

		/// <summary>
		/// Mono's Visible setter calls SetVisibleCore only when the control's own flag changes, and
		/// a panel in a hidden form keeps its flag true: Show and Hide go to SetVisibleCore
		/// themselves, so the panel docks or its form shows.
		/// </summary>
		public new void Show()
		{
			SetVisibleCore( true );
		}

		public new void Hide()
		{
			SetVisibleCore( false );
		}

		protected override void SetVisibleCore( bool value )
		{
			shown = value;

			if ( docked )
			{
				base.SetVisibleCore( value );
				foreach ( IDockingManager manager in (ArrayList)managers.Clone() )
				{
					if ( IsDockedIn( manager ) )
					{
						if ( value )
							manager.DockableShown( this );
						else
							manager.DockableHide( this );
					}
				}
			}
			else
			{
				base.SetVisibleCore( value );
				// A floating panel shows and hides with its form.
				if ( originalOwnerForm != null && originalOwnerForm.Visible != value )
				{
					originalOwnerForm.Visible = value;
				}
			}
		}

		protected override void OnSizeChanged( EventArgs e )
		{
			base.OnSizeChanged( e );
			foreach ( IDockingManager manager in (ArrayList)managers.Clone() )
			{
				if ( IsDockedIn( manager ) )
				{
					manager.DockableSizeChanged( this );
				}
			}
		}

		#endregion

		#region State

		/// <summary>
		/// Stores whether the panel is docked, where, and where its floating form stands, under a
		/// key made of the form's type and the panel's name.
		/// </summary>
		public void SaveState()
		{
			StoreService storeService = (StoreService)App.ServiceRegistry.Lookup( "SyriFen.Framework.StoreService" );
			if ( storeService != null )
			{
				State state = new State();
				state.Docked = docked;
				state.DockingManagerName = dockedInName;
				state.Visible = shown;
				if ( originalOwnerForm != null )
				{
					state.Location = originalOwnerForm.Location;
				}
				storeService[ StateKey ] = state;
			}
		}

		/// <summary>
		/// Restores what SaveState stored; call it before the panel is added to a docking
		/// manager, which then docks it if it was docked there.
		/// </summary>
		public void LoadState()
		{
			StoreService storeService = (StoreService)App.ServiceRegistry.Lookup( "SyriFen.Framework.StoreService" );
			if ( storeService != null )
			{
				State state = storeService[ StateKey ] as State;
				if ( state != null )
				{
					docked = state.Docked;
					dockedInName = state.DockingManagerName;
					shown = state.Visible;
					if ( originalOwnerForm != null )
					{
						originalOwnerForm.Location = state.Location;
						Gfx.ForceLocationOnScreen( originalOwnerForm, 40 );
					}
				}
			}
		}

		private string StateKey
		{
			get
			{
				string owner = originalOwnerForm != null ? originalOwnerForm.GetType().FullName : GetType().FullName;
				return owner + "." + Name;
			}
		}

		[ Serializable ]
		private class State : System.Runtime.Serialization.ISerializable
		{
			public bool Docked;
			public string DockingManagerName;
			public bool Visible = true;
			public Point Location;

			public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			{
				info.AddValue( "Docked", Docked );
				info.AddValue( "DockingManagerName", DockingManagerName );
				info.AddValue( "Visible", Visible );
				info.AddValue( "LocationX", Location.X );
				info.AddValue( "LocationY", Location.Y );
			}

			internal State() {}

			protected State( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context )
			{
				// allow nulls because our store service might let users remove keys.
				try
				{
					Docked = info.GetBoolean( "Docked" );
					DockingManagerName = info.GetString( "DockingManagerName" );
				}
				catch( System.Runtime.Serialization.SerializationException ) {}

				try
				{
					Visible = info.GetBoolean( "Visible" );
				}
				catch( System.Runtime.Serialization.SerializationException ) {}

				try
				{
					Location = new Point( info.GetInt32( "LocationX" ), info.GetInt32( "LocationY" ) );
				}
				catch( System.Runtime.Serialization.SerializationException ) {}
			}
		}

		#endregion
	}
}
