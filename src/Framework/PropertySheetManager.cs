using System.Collections;
using System.Windows.Forms;

using SyriFen.BootStrapper;

namespace SyriFen.Framework
{
	/// <summary>
	/// A PropertySheetManager holds the property sheets of a settings window: it initializes,
	/// loads, validates, saves and resets them together, provides the bootable methods and
	/// follows the progress of the boot manager.
	/// </summary>
	public class PropertySheetManager : IPropertySheetManager
	{
		protected bool started;
		protected Form owner;
		protected ArrayList propSheets = new ArrayList();
		protected ActionListService actionListService;

		#region IPropertySheetManager Members

		public Form Owner
		{
			get { return owner; }
		}

		#endregion

		#region Methods

		public void Add(IPropertySheet propSheet)
		{
			propSheets.Add(propSheet);
			propSheet.Changed += new PropertySheetChangedEventHandler(OnPropertySheetChanged);
		}

		public void Remove(IPropertySheet propSheet)
		{
			propSheet.Changed -= new PropertySheetChangedEventHandler(OnPropertySheetChanged);
			propSheets.Remove(propSheet);
		}

		public void InitializePropertySheets()
		{
			foreach (IPropertySheet propSheet in propSheets)
			{
				propSheet.Initialize();
			}
		}

		public void Load()
		{
			foreach (IPropertySheet propSheet in propSheets)
			{
				propSheet.Load();
			}
		}

		/// <summary>
		/// Returns the first sheet that is not valid, or null when all are.
		/// </summary>
		public IPropertySheet Validate()
		{
			foreach (IPropertySheet propSheet in propSheets)
			{
				if (!propSheet.Validate())
				{
					return propSheet;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the first sheet that refuses to close, or null when all agree.
		/// </summary>
		public IPropertySheet QueryClose()
		{
			foreach (IPropertySheet propSheet in propSheets)
			{
				if (!propSheet.QueryClose())
				{
					return propSheet;
				}
			}
			return null;
		}

		/// <summary>
		/// Saves every sheet that has changes.
		/// </summary>
		public virtual bool Save()
		{
			foreach (IPropertySheet propSheet in propSheets)
			{
				if (propSheet.Dirty)
				{
					propSheet.Save();
				}
			}
			return true;
		}

		/// <summary>
		/// Drops the changes of every sheet.
		/// </summary>
		public virtual void Cancel()
		{
			foreach (IPropertySheet propSheet in propSheets)
			{
				propSheet.Reset();
			}
		}

		/// <summary>
		/// True when a sheet has changes not yet saved.
		/// </summary>
		public bool Dirty
		{
			get
			{
				foreach (IPropertySheet propSheet in propSheets)
				{
					if (propSheet.Dirty)
					{
						return true;
					}
				}
				return false;
			}
		}

		private void OnPropertySheetChanged(object sender, PropertySheetChangedEventArgs args)
		{
			OnPropertySheetChangedEvent(sender, args);
		}

		protected virtual void OnPropertySheetChangedEvent(object sender, PropertySheetChangedEventArgs args)
		{
		}

		#endregion

		#region IBootable Members
		public virtual void Soldering(FastBootManager mgr)
		{
			mgr.Progress += new FastBootManager.ProgressEventHandler(OnFastBootManagerProgress);
		}

		public virtual bool Powerup(FastBootManager mgr)
		{
			started = true;
			return started;
		}

		public virtual void Poweroff(FastBootManager mgr)
		{
			((IBootable)this).Shutdown();
			mgr.Progress -= new FastBootManager.ProgressEventHandler(OnFastBootManagerProgress);
		}

		private void OnFastBootManagerProgress(FastBootManager.ProgressEventArgs args)
		{
			HandleFastBootManagerProgress(args);
		}

		public virtual void HandleFastBootManagerProgress(FastBootManager.ProgressEventArgs args)
		{
		}
		#endregion
	}
}
