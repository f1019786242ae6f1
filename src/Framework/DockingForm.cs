/*
 * Hosts dockable panels stacked vertically in one inner panel, and grows or shrinks its own height
 * as they dock, undock, show, hide or change size. Callers register dockables with Add; each
 * dockable then reports drags through DockableMoved, DockableAcquired and DockableReleased. These
 * open a gap with AddSpaceForDocking, shuffle panels with RepositionDockables and dock through
 * DoDocking. The preparedForDocking flag records whether height for a pending drop has already
 * been added, and LayoutDockables restacks docked panels and pins the form height through its
 * minimum and maximum sizes. Window bounds and the saved panel order go through StoreService in
 * SaveState and LoadState, and the order is applied on the first Show.
 */
namespace SyriFen.Framework
{
	using SyriFen.Application;
	using SyriFen.Library;
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	
	public class DockingForm : System.Windows.Forms.Form, IDockingManager
	{
		private readonly System.ComponentModel.Container components = null;
		/// <summary>
		/// Every registered dockable, docked or floating; list order is the stacking order that
		/// LayoutDockables uses, and drops re-sort it by Y location.
		/// </summary>
		protected ArrayList dockables = new ArrayList( 5 );
		/// <summary>
		/// True while the form already holds extra height for a dockable being dropped, so the
		/// space is not added twice.
		/// </summary>
		protected bool preparedForDocking = false;
		/// <summary>
		/// Slack below the dock panel in which a hot point still counts as inside the drop zone;
		/// DockableMoved resets it to half the dragged dockable's height, e.g. 60 for a 120 pixel
		/// dockable.
		/// </summary>
		protected int dockBufferY = 50;
		protected int dockBufferNegY = -10;
		protected Panel dockPanel;
		protected Form surrogateOwner;
		private bool hidden;
		private bool showFirstTime;
		/// <summary>
		/// Adjacent panels overlap by this many pixels, so every docked panel after the first is
		/// moved up and counted this much shorter.
		/// </summary>
		private static readonly int MagicSix = 2;  // apparently Panel class doesn't reserve space for a border...
		/// <summary>
		/// Orders dockables top to bottom by their content panel's Y, so a drop position decides
		/// the stacking order.
		/// </summary>
		protected IComparer dockingSiteComparer = new IDockablePanelYLocationComparer();
		/// <summary>
		/// Names of docked dockables, filled by SaveDockablesOrder or LoadState and applied to the
		/// list only by the first Show.
		/// </summary>
		private string[] dockablesOrder  = new string[ 0 ];
		private bool suspendDockableLayout;

		
		public DockingForm()
		{
			InitializeComponent();

			// The dock area starts empty; LayoutDockables and AddSpaceForDocking grow the form as
			// panels arrive.
			dockPanel.Height = 0;			

			showFirstTime = true;
		}
		
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
			
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.dockPanel = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// dockPanel
			// 
			this.dockPanel.Location = new System.Drawing.Point(0, 0);
			this.dockPanel.Name = "dockPanel";
			this.dockPanel.Size = new System.Drawing.Size(232, 144);
			this.dockPanel.TabIndex = 0;
			// 
			// DockingForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(264, 174);
			this.Controls.Add(this.dockPanel);
			this.Name = "DockingForm";
			this.Text = "Docking Manager";
			this.ResumeLayout(false);

		}
		#endregion
		
		
		public void DumpDebug()
		{
			Log.LogInfo( "DockingForm", "docking sites:" );
			foreach ( IDockable dockable in dockables )
			{
				Log.LogInfo( "DockingForm", dockable.Name + " has height: " + dockable.Content.Height + " at loc: " + dockable.Content.Location );
			}
		}
		
		
		public ArrayList Dockables
		{
			get { return dockables; }
		}
		
		
		/// <summary>
		/// Narrows the form's allowed width to the overlap of all dockables' ranges, e.g. existing
		/// 150..400 and new 200..500 give 200..400, then registers the dockable both ways. A
		/// dockable already present is ignored. If it asks to dock here and is visible, space is
		/// added and it docks at once; when the screen has no room it is told to undock instead.
		/// </summary>
		public void Add( IDockable aDockable )
		{
			if ( dockables.Contains( aDockable ) )
			{
				return;
			}
			
			// calc min and max width
			int maxWidth = aDockable.MaximumSize.Width;
			int minWidth = aDockable.MinimumSize.Width;
			foreach( IDockable dockable in dockables )
			{
				if ( dockable.MinimumSize.Width > minWidth )
					minWidth = dockable.MinimumSize.Width;
				if ( dockable.MaximumSize.Width < maxWidth )
					maxWidth = dockable.MaximumSize.Width;
			}
			// An empty or zero-width range throws before the dockable is added, so the list and
			// form sizes stay unchanged.
			if ( minWidth >= maxWidth )
			{
				throw new ApplicationException( "Dockable " + aDockable.Name + " cannot be added to the " + Name + " because has invalid minimum or maximum size." );
			}
			
			this.MinimumSize = new Size( minWidth, MinimumSize.Height );
			this.MaximumSize = new Size( maxWidth, MaximumSize.Height );
			
			// add it
			dockables.Add( aDockable );
			aDockable.Add( this );

			// is the dockable asking to dock in this particular one?
			if ( aDockable.Docked )
			{
				if ( aDockable.IsDockedIn( this ) && aDockable.Visible )
				{
					if ( ! preparedForDocking && AddSpaceForDocking( aDockable ) )
					{
						preparedForDocking = true;
					}
					
					if ( preparedForDocking )
					{
						DoDocking( aDockable, true );
					}
					else
					{
						aDockable.PrepareToUndock();
					}
				}
				else
				{
					// Docked but hidden, or docked elsewhere, the dockable is only told that this
					// form is its dock.
					aDockable.PrepareToDockIn( this );
				}
			}
			
			// The dockable's floating form becomes owned by this window, or by the surrogate owner
			// when one is set.
			AddOwnedForm( aDockable.OriginalOwnerForm );
			DockableAdded( aDockable );
		}
		
		
		 /// <summary>
		 /// Hook for subclasses, called last, after any docking has happened.
		 /// </summary>
		 protected virtual void DockableAdded( IDockable dockable )
		 {
		 }
		
		
		/// <summary>
		/// Decides whether the border overlap applies when space is added or removed.
		/// </summary>
		private bool atLeastOneDocked()
		{
			foreach( IDockable d in dockables )
			{
				if ( d.IsDockedIn( this ) && d.Visible )
				{
					return true;
				}
			}
			return false;
		}
		
		
		/// <summary>
		/// Looks the dockable up by reference, then recomputes the width range from the rest. With
		/// none left, width may run from zero to the screen width. If the remaining ranges do not
		/// overlap, the exception comes after the dockable is already removed.
		/// </summary>
		public void Remove( IDockable aDockable )
		{
			bool found = false;
			foreach( IDockable dockable in dockables )
			{
				// Any member is removed, whether visible or hidden.
				if ( dockable == aDockable )
				{
					found = true;
					break;
				}
			}
			if ( ! found )
			{
				return;
			}

			dockables.Remove( aDockable );
			aDockable.Remove( this );

			if ( dockables.Count == 0 )
			{
				MinimumSize = new Size( 0, MinimumSize.Height );
				MaximumSize = new Size( Screen.GetBounds( this ).Width, MaximumSize.Height );
				return;
			}

			// recalculate min and max width
			if ( dockables[ 0 ] is IDockable )
			{
				IDockable tmpDockable = dockables[ 0 ] as IDockable;
				int tmpMaxWidth = tmpDockable.MaximumSize.Width;
				int tmpMinWidth = tmpDockable.MinimumSize.Width;
				foreach( IDockable dockable in dockables )
				{
					if ( dockable.MinimumSize.Width > tmpMinWidth )
						tmpMinWidth = dockable.MinimumSize.Width;
					if ( dockable.MaximumSize.Width < tmpMaxWidth )
						tmpMaxWidth = dockable.MaximumSize.Width;
				}
				if ( tmpMinWidth >= tmpMaxWidth )
				{
					throw new ApplicationException( "Dockable " + aDockable.Name + " cannot be added to the " + Name + " because has invalid minimum or maximum size." );
				}
				MinimumSize = new Size( tmpMinWidth, MinimumSize.Height );
				MaximumSize = new Size( tmpMaxWidth, MaximumSize.Height );
			}
		}

		
		/// <summary>
		/// Called during a drag and ignored while the form is not visible. The hot point is tested
		/// against the drop zone: X within the panel width, Y from 10 pixels above the top to half
		/// the dockable's height below the bottom; a 300 pixel panel with a 120 pixel dockable
		/// accepts Y up to 360. Leaving the zone gives back the prepared space, and entering it
		/// creates the space and makes a gap.
		/// </summary>
		public virtual void DockableMoved( IDockable aDockable )
		{
			if ( dockables.Contains( aDockable ) )
			{
				if ( hidden )
				{
					return;
				}

				// The user has dragged the dockable around somehow
				Point panelLocation = dockPanel.PointToClient( aDockable.HotPoint );  // a client coords version of the hot point
				dockBufferY = aDockable.DockableHeight/2;
				
				// this should handle the case of when the whole ds is totally outside the window
				if ( panelLocation.X < 0 || panelLocation.Y < dockBufferNegY || panelLocation.X > dockPanel.Width || panelLocation.Y > dockPanel.Height+dockBufferY )
				{
					if ( preparedForDocking )
					{
						preparedForDocking = false;
						
						// stop creating space for docking space
						RemoveSpaceForDocking( aDockable );

						// move stuff out of the way for the new dockable
						RepositionDockables( aDockable, false );
						
						// keep the window onscreen, any time a panel is removed from the whole dockingform.
						// this isn't the correct place for this, but its some sort of short term fix
						if ( Bottom < 0 )
						{
							// Leaves 35 pixels of the window below the screen top when its bottom
							// edge has gone above it.
							Top = -Height + 35;
						}
					}
				}
				else
				{
					if ( ! preparedForDocking )
					{
						int oldHeight = dockPanel.Height;
						// No room on the screen: the drag continues with no drop gap and
						// preparedForDocking stays false.
						if ( ! AddSpaceForDocking( aDockable ) )
						{
							return;
						}
						
						// reset height
						aDockable.Content.Top = oldHeight;
						
						preparedForDocking = true;
					}
					
					RepositionDockables( aDockable, true );
				}
			}
		}
		
		
		/// <summary>
		/// The user has grabbed a docked panel: its floating form is put at the panel's screen
		/// position and the form's width, and the panel leaves the dock area. The flag is set
		/// because the vacated height is still there, so moving out of the zone later removes it.
		/// </summary>
		public virtual void DockableAcquired( IDockable aDockable )
		{
			if ( dockables.Contains( aDockable ) && aDockable.IsDockedIn( this ) )
			{
				SuspendLayout();
				// put it back where the user has it
				aDockable.OriginalOwnerForm.Location = dockPanel.PointToScreen( aDockable.Content.Location );
				aDockable.OriginalOwnerForm.Width = Width;
				// hide it, and remove it
				aDockable.PrepareToUndock();
				dockPanel.Controls.Remove( aDockable.Content );
				ResumeLayout();
				preparedForDocking = true;
			}
		}
		

		/// <summary>
		/// Uses the same zone test as DockableMoved, with the buffer from the last move, and docks
		/// only if space was prepared.
		/// </summary>
		public virtual void DockableReleased( IDockable aDockable )
		{
			Point panelLocation = dockPanel.PointToClient( aDockable.HotPoint );  // a client coords version of the hot point
			if ( panelLocation.X >= 0 && panelLocation.Y >= dockBufferNegY && panelLocation.X <= dockPanel.Width && panelLocation.Y <= dockPanel.Height+dockBufferY && dockables.Contains( aDockable ) && preparedForDocking )
			{
				DoDocking( aDockable, true );
			}
		}
		
		
		/// <summary>
		/// Docking uses up the prepared space, so the flag is cleared. Passing resort as false
		/// keeps the current list order, which DockableShown relies on.
		/// </summary>
		private void DoDocking( IDockable aDockable, bool resort )
		{
			// The panel is sized to the dock width before being added, once the window has laid out
			// its dock area. Sorting by Y lets the drop position decide the order.
			PerformLayout();
			aDockable.Content.Width = dockPanel.Width;
			aDockable.PrepareToDockIn( this );
			preparedForDocking = false;
			dockPanel.Controls.Add( aDockable.Content );
			if ( resort )
			{
				dockables.Sort( dockingSiteComparer );
			}
			LayoutDockables();
			// Brings this window to the front after a drop.
			Activate();
		}
		
		
		/// <summary>
		/// Skipped while layout is suspended. If growing by this dockable would pass the working
		/// area height, the heights of visible docked dockables are summed. When that sum plus the
		/// window frame is too tall and exceeds the current panel height, the dockable is undocked
		/// and its form floated 30 right and 70 down from this window, clamped inside the working
		/// area. A 1000 wide area with this window at X 980 and a 300 wide form gives min(1010,
		/// 700) = 700.
		/// </summary>
		public virtual void DockableSizeChanged( IDockable aDockable )
		{
			if ( dockables.Contains( aDockable ) && ! suspendDockableLayout && aDockable.IsDockedIn( this ) )
			{
				preparedForDocking = false;
				if ( this.Height + aDockable.DockableHeight > Screen.GetWorkingArea( this.Location ).Height )
				{
					int h = 0;
					foreach ( IDockable d in dockables )
					{
						if ( d.IsDockedIn( this ) && d.Visible )
						{
							h += d.DockableHeight;
						}
					}
					if ( h + (this.Height-dockPanel.Height)  > Screen.GetWorkingArea( this.Location ).Height && h > dockPanel.Height )
					{
						DockableAcquired( aDockable );
						// stop creating space for docking space
						preparedForDocking = false;

						// move stuff out of the way for the new dockable
						RepositionDockables( aDockable, false );

						int xp = Location.X + 30;
						xp = Math.Min( xp, Screen.GetWorkingArea( this.Location ).Width - aDockable.OriginalOwnerForm.Width );
						xp = Math.Max( xp, 0 );
						int yp =  this.Location.Y + 70;
						yp = Math.Min( yp, Screen.GetWorkingArea( this.Location ).Height - aDockable.OriginalOwnerForm.Height );
						yp = Math.Max( yp, 0 );
						aDockable.OriginalOwnerForm.Location = new Point( xp, yp );
					}
				}
				
				LayoutDockables();
			}
		}
		
		
		/// <summary>
		/// Docks in place without re-sorting, then runs the height check so a panel too tall for
		/// the screen floats again.
		/// </summary>
		public virtual void DockableShown( IDockable aDockable )
		{
			if ( dockables.Contains( aDockable ) && aDockable.IsDockedIn( this ) )
			{
				DoDocking(aDockable, false );
				DockableSizeChanged( aDockable );
			}
		}
		
		
		/// <summary>
		/// LayoutDockables then shrinks the form, since the hidden dockable is no longer counted.
		/// </summary>
		public virtual void DockableHide( IDockable aDockable )
		{
			if ( dockables.Contains( aDockable ) && aDockable.IsDockedIn( this ) )
			{
				dockPanel.Controls.Remove( aDockable.Content );
				LayoutDockables();
			}

		}
		
		
		/// <summary>
		/// Grows the form by the dockable's height, less the overlap when another panel is already
		/// docked: height 400, dockable 120 and one docked give 518. Returns false and changes
		/// nothing if the result would be taller than the working area. The maximum is raised first
		/// so the new Height is not clamped, then minimum and maximum are pinned so the user cannot
		/// resize vertically.
		/// </summary>
		protected virtual bool AddSpaceForDocking( IDockable aDockable )
		{
			int delta = aDockable.DockableHeight;
			if ( atLeastOneDocked() )
			{
				delta -= MagicSix;
			}
			
			if ( Height + delta > Screen.GetWorkingArea( this.Location ).Height )
			{
				return false;
			}
			
			MaximumSize = new Size( MaximumSize.Width, MaximumSize.Height + delta );

			Height = Height + delta;
			
			// stay there so it cant be user resized either
			MaximumSize = new Size( MaximumSize.Width, Height );
			MinimumSize = new Size( MinimumSize.Width, Height );
			
			return true;
		}
		
		/// <summary>
		/// Mirror of AddSpaceForDocking; the minimum is lowered first so the smaller Height is not
		/// refused, then both limits are pinned again.
		/// </summary>
		protected virtual void RemoveSpaceForDocking( IDockable aDockable )
		{
			int delta = aDockable.DockableHeight;
			if ( atLeastOneDocked() )
			{
				delta -= MagicSix;
			}

			// we can better preserve the visible Top of the window by making it not shrink
			// so much.
			
			// make min height smaller than Height
			MinimumSize = new Size( MinimumSize.Width, Height - delta );
			
			// remove the extra space
			Height = Height - delta;

			// give it min height back
			MinimumSize = new Size( MinimumSize.Width, Height );
			
			// stay the same height
			MaximumSize = new Size( MaximumSize.Width, Height );
		}
		
		
		/// <summary>
		/// Does nothing while minimized. Stacks visible dockables docked here in list order; each
		/// after the first overlaps the one above, so heights 100 and 80 give tops 0 and 98 and a
		/// total of 178. Tab indexes run 0, 1, 2 over every panel inside the dock panel, hidden
		/// ones skipped.
		/// </summary>
		protected virtual void LayoutDockables()
		{
			if ( Minimized )
			{
				return;
			}
			
			IDockable previousDockable = null;
			int totalHeight = 0;

			int c = 0; // tab order
			foreach( IDockable dockable in dockables )
			{
				if ( dockable.IsDockedIn( this )  && dockable.Visible )
				{
					int dockableHeight = dockable.DockableHeight;
					
					// only the fist dockable gets to show borders
					if ( previousDockable == null )
					{
						dockable.Content.Top = 0;
					}
					else
					{
						dockable.Content.Top = previousDockable.Content.Bottom-MagicSix;
						dockableHeight -= MagicSix;
					}
					
					previousDockable = dockable;
					totalHeight += dockableHeight;
				}
				
				if ( dockPanel.Contains( dockable.Content ) )
				{
					dockable.Content.TabIndex = c; // want contiguous, could be non zero
					c++;
				}
			}
		
			// want to resize, not just scroll
			int verticalDiff = totalHeight-dockPanel.Height;
			// Raising the minimum above the current height makes the form grow by the difference,
			// and the maximum is then pinned to that new height.
			if ( verticalDiff > 0 )
			{
				MinimumSize = new Size( MinimumSize.Width, Height + verticalDiff );
				MaximumSize = new Size( MaximumSize.Width, Height );
			}
			else
			{
				// keep it the same size
				MaximumSize = new Size( MaximumSize.Width, Height + verticalDiff );
				// Mono does not shrink a form to a lower maximum by itself.
				Height = MaximumSize.Height;
				MinimumSize = new Size( MinimumSize.Width, Height );
			}
		}
		
		
		/// <summary>
		/// While true, DockableSizeChanged does nothing; setting it back to false runs one
		/// LayoutDockables.
		/// </summary>
		public virtual bool SuspendDockableLayout
		{
			get { return suspendDockableLayout; }
			set
			{
				suspendDockableLayout = value;
				if ( ! suspendDockableLayout )
				{
					LayoutDockables();
				}
			}
		}
		
		
		/// <summary>
		/// When adding, the first docked visible panel that the hot point is over decides the move.
		/// In its upper half with the dragged panel at or below it, the dragged panel moves one
		/// pixel above its top so the Y sort puts it first; in its lower half, one pixel below so
		/// it sorts after. A panel at 100 with height 80 and the hot point at 120 sends a dragged
		/// panel at 300 to 99. When removing, any visible docked dockable triggers the restack.
		/// </summary>
		protected virtual void RepositionDockables( IDockable userDockable, bool adding )
		{
			Point panelLocation = dockPanel.PointToClient( userDockable.HotPoint );  // a client coords version of the hot point
			
			Panel userDockablePanel = userDockable.Content;
			
			bool relocated = false;
			foreach( IDockable dockable in dockables )
			{
				if ( dockable.IsDockedIn( this )  && dockable.Visible )
				{
					Panel tmpPanel = dockable.Content;
					
					if ( adding )
					{
						// NOTES: hence: panels move down out of the way, without changing their top location over the user's control dockable
						if ( panelLocation.Y > tmpPanel.Top )
						{
							if ( panelLocation.Y <= tmpPanel.Location.Y+tmpPanel.Height/2 && userDockablePanel.Top >= tmpPanel.Top )
							{
								userDockablePanel.Top = tmpPanel.Top-1;
	
								relocated = true;
								break;
							}
						}
						if ( panelLocation.Y < tmpPanel.Top+tmpPanel.Height )
						{
							if ( panelLocation.Y > tmpPanel.Location.Y+tmpPanel.Height/2 && userDockablePanel.Top <= tmpPanel.Top )
							{
								userDockablePanel.Top = tmpPanel.Top+1;
	
								relocated = true;
								break;
							}
						}
					}
					else
					{
						relocated = true;
					}
				}
			}
			
			if ( relocated )
			{
				dockables.Sort( dockingSiteComparer );
				IDockable previousDockable = null;
				foreach( IDockable dockable in dockables )
				{
					if ( dockable.Visible )
					{
						// The dragged dockable is not docked yet, so it is stacked in explicitly
						// while adding.
						if ( dockable.IsDockedIn( this )  || ( adding && dockable == userDockable ) )
						{
							// only the fist dockable gets to show borders
							if ( previousDockable == null )
							{
								dockable.Content.Top = 0;
							}
							else
							{
								dockable.Content.Top = previousDockable.Content.Bottom-MagicSix;
							}
							previousDockable = dockable;
						}
					}
				}
			}
		}
		
		
		/// <summary>
		/// Calls made through this class go to the surrogate owner when one is set, otherwise to
		/// the form itself.
		/// </summary>
		public void AddOwnedForm( Form form )
		{
			if ( surrogateOwner != null )
			{
				surrogateOwner.AddOwnedForm( form );
				return;
			}
			
			base.AddOwnedForm( form );
		}
		

		public void RemoveOwnedForm( Form form )
		{
			if ( surrogateOwner != null )
			{
				surrogateOwner.RemoveOwnedForm( form );
				return;
			}
			
			base.RemoveOwnedForm( form );
		}
		


		protected override void OnSizeChanged( System.EventArgs e )
		{
			// Update repaints pending invalid areas before the new size is applied; the base
			// handler is skipped while minimized.
			Update(); // update the old stuff before resizing
			if ( ! Minimized )
			{
				base.OnSizeChanged( e );
			}
		}

		
		/// <summary>
		/// The first call moves dockables into the saved order: for each saved position i, the
		/// dockable with that name is swapped into slot i. Saved B, A against A, B, C finds B at 1
		/// and gives B, A, C; then A is already at 1. Saved names with no match leave that slot
		/// alone, and extra saved names past the list size are ignored. LoadState must run before
		/// this first call for its order to take effect.
		/// </summary>
		public void Show()
		{
			if ( showFirstTime )
			{
				// sort order according to loaded state:
				for ( int i=0; i<dockablesOrder.Length; i++ )
				{
					if ( i == dockables.Count )
					{
						break;
					}
					for ( int j=0; j<dockables.Count; j++ )
					{
						IDockable dockable = dockables[ j ] as IDockable;
						if ( dockable != null && dockablesOrder[ i ] == dockable.Name && j != i )
						{
							// swap:
							IDockable tmp = dockables[ i ] as IDockable;
							dockables[ i ] = dockables[ j ];
							dockables[ j ] = tmp;
						}
					}
				}
				
				LayoutDockables();
				
				showFirstTime = false;
			}
			
			// A minimized window that is already visible is not shown again.
			if ( WindowState != FormWindowState.Minimized || ! Visible )
			{
				base.Show();
			}
		}
		
		
		protected override void OnVisibleChanged(EventArgs e)
		{
			// DockableMoved reads this to ignore drags while the window is not visible.
			hidden = ! Visible;
			base.OnVisibleChanged (e);
		}
		
		
		/// <summary>
		/// Stored under the runtime type's full name, so each subclass keeps its own entry. A
		/// minimized window saves its restore bounds. The order saved is the last one captured by
		/// SaveDockablesOrder or LoadState, not the live list.
		/// </summary>
		public void SaveState()
		{			
			StoreService storeService = (StoreService)App.ServiceRegistry.Lookup( "SyriFen.Framework.StoreService" );
			if ( storeService != null )
			{
				State state = new State();
				
				if ( WindowState == FormWindowState.Minimized )
				{
					state.Size = RestoreBounds.Size;
					state.Location = RestoreBounds.Location;
				}
				else
				{
					state.Size = Size;
					state.Location = Location;
				}
				
				state.DockablesOrder = dockablesOrder;

				string key = GetType().FullName;
				storeService[ key ] = state;
			}
		}
		
		

		/// <summary>
		/// A missing entry leaves size, location and order as they are; otherwise the bounds are
		/// applied and the window is pulled back onto the screen.
		/// </summary>
		public void LoadState()
		{
			StoreService storeService = (StoreService)App.ServiceRegistry.Lookup( "SyriFen.Framework.StoreService" );
			if ( storeService != null )
			{
				string key = GetType().FullName;
				object mayBeState = storeService[ key ];
				State state = (State)mayBeState;
				if ( state != null )
				{					
					Size = state.Size;
					Location = state.Location;
					
					dockablesOrder = state.DockablesOrder;
					
					Gfx.ForceLocationOnScreen( this, 40 );
				}
			}
		}
		
		
		public Form SurrogateOwner
		{
			get { return surrogateOwner; }
			set { surrogateOwner = value; }
		}
		
		
		protected bool Minimized
		{
			get { return WindowState == FormWindowState.Minimized; }
		}
		
		/// <summary>
		/// Captures, in list order, the names of dockables docked here, hidden or not; floating
		/// dockables are left out.
		/// </summary>
		public void SaveDockablesOrder()
		{
			ArrayList dockableOrderArray = new ArrayList( dockables.Count );
			foreach ( IDockable dockable in dockables )
			{
				if ( dockable.IsDockedIn( this ) )
				{
					dockableOrderArray.Add( dockable.Name );
				}
			}
			
			dockablesOrder = (string[])dockableOrderArray.ToArray( typeof( string ) );
		}
		
		
		/// <summary>
		/// Sorts the given list tallest first; the form itself is not changed.
		/// </summary>
		public void SortDockablesByHeight( ArrayList aDockables )
		{
			IComparer h = new IDockablePanelHeightComparer();
			aDockables.Sort( h );
		}
		
		
		/// <summary>
		/// Equal tops compare as 0, and ArrayList.Sort is not stable, so panels at the same Y may
		/// swap places.
		/// </summary>
		private class IDockablePanelYLocationComparer : IComparer
		{
			public int Compare( object p1, object p2 )
			{
				if ( p1 == p2 )
				{
					return 0;
				}
				if ( ((IDockable)p1).Content.Location.Y < ((IDockable)p2).Content.Location.Y )
				{
					return -1;
				}
				if ( ((IDockable)p1).Content.Location.Y > ((IDockable)p2).Content.Location.Y )
				{
					return 1;
				}

				return 0;
			}
		}
		
		private class IDockablePanelHeightComparer : IComparer
		{
			public int Compare( object p1, object p2 )
			{
				if ( p1 == p2 )
				{
					return 0;
				}
				if ( ((IDockable)p1).Content.Height > ((IDockable)p2).Content.Height )
				{
					return -1;
				}
				if ( ((IDockable)p1).Content.Height < ((IDockable)p2).Content.Height )
				{
					return 1;
				}

				return 0;
			}
		}

		/// <summary>
		/// Size and location are written as separate integers so each can be read back on its own.
		/// </summary>
		[ Serializable ]
		private class State : System.Runtime.Serialization.ISerializable
		{
			public Size Size;
			public Point Location;
			public string[] DockablesOrder  = new string[ 0 ];

			
			public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			{
				info.AddValue( "SizeWidth", Size.Width );
				info.AddValue( "SizeHeight", Size.Height );
				info.AddValue( "LocationX", Location.X );
				info.AddValue( "LocationY", Location.Y );
				info.AddValue( "DockablesOrder", DockablesOrder );
			}

			internal State() {}

			/// <summary>
			/// Each group is read on its own, so a missing entry leaves its default: an empty size,
			/// the origin, or an empty order.
			/// </summary>
			protected State( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context )
			{
				// allow nulls because our store service might let users remove keys.
				try
				{
					int x = info.GetInt32( "LocationX" );
					int y = info.GetInt32( "LocationY" );
					Location = new Point( x, y );
				}
				catch( System.Runtime.Serialization.SerializationException ) {}

				try
				{
					int w = info.GetInt32( "SizeWidth" );
					int h = info.GetInt32( "SizeHeight" );
					Size = new Size( w, h );
				}
				catch( System.Runtime.Serialization.SerializationException ) {}

				try
				{
					DockablesOrder = (string[])info.GetValue( "DockablesOrder", typeof( string[] ) );
				}
				catch( System.Runtime.Serialization.SerializationException ) {}
			}
		}
		
		#region IDockingManager Members

		/// <summary>
		/// Maps the interface's Name to the form's own Name.
		/// </summary>
		string IDockingManager.Name
		{
			get
			{
				return Name;
			}
			set
			{
				Name = value;
			}
		}

		#endregion
	}
}
