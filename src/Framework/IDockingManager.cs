namespace SyriFen.Framework
{
	/// <summary>
	/// A window that docks IDockables; the dockables report their moves, drops, size and
	/// visibility changes to every manager they were added to.
	/// </summary>
	public interface IDockingManager
	{
		string Name { get; set; }

		void Add( IDockable aDockable );

		void Remove( IDockable aDockable );

		void DockableMoved( IDockable aDockable );

		void DockableAcquired( IDockable aDockable );

		void DockableReleased( IDockable aDockable );

		void DockableSizeChanged( IDockable aDockable );

		void DockableShown( IDockable aDockable );

		void DockableHide( IDockable aDockable );
	}
}
