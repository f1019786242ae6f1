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
			base.OnMouseDown(e);
			if (e.Button != MouseButtons.Left)
				return;

			TreeViewHitTestInfo info = HitTest(e.X, e.Y);
			if (info.Node != null && info.Location == TreeViewHitTestLocations.Image)
				OnIconClicked(new TreeViewEventArgs(info.Node, TreeViewAction.ByMouse));
		}
	}
}
