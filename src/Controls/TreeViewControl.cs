using System.Windows.Forms;

namespace SyriFen.Controls
{
	/// <summary>
	/// Tree view that also reports a left click on a node's image, which check trees use as the
	/// node's check box.
	/// </summary>
	public class TreeViewControl : TreeView
	{
		/// <summary>
		/// Raised when the left button goes down on a node's image.
		/// </summary>
		public event TreeViewEventHandler IconClicked;

		protected virtual void OnIconClicked(TreeViewEventArgs e)
		{
			if (IconClicked != null)
				IconClicked(this, e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// A click expands or collapses inside an update, so Mono repaints the tree instead of
			// scrolling its window, which waits for an X event another thread's message loop takes.
			BeginUpdate();
			base.OnMouseDown(e);
			EndUpdate();
			if (e.Button != MouseButtons.Left)
				return;

			TreeViewHitTestInfo info = HitTest(e.X, e.Y);
			if (info.Node != null && info.Location == TreeViewHitTestLocations.Image)
				OnIconClicked(new TreeViewEventArgs(info.Node, TreeViewAction.ByMouse));
		}
	}
}
