using System.Threading;
using System.Windows.Forms;
using SyriFen.Controls;
using SyriFen.Controls.ListViewControl;
using Xunit;

namespace YA.Tests
{
	public class ListViewTests
	{
		[Fact]
		public void TheIdleOfAnotherThreadsMessageLoopLeavesTheScrolledListAlone()
		{
			ArrayListViewController controller = new ArrayListViewController();
			for (int i = 0; i < 20; i++)
				controller.RowData.Add(new BasicRowData());
			ListViewContainer view = new ListViewContainer();
			controller.AddView(view);
			Assert.NotEqual(System.IntPtr.Zero, view.Handle);
			controller.UpdateView();
			// The user scrolls; the list moves at the next idle of its own thread.
			((VScrollBarControl)view.Controls[0]).ScrollPos = 3;

			// A second window thread (as the WM_COPYDATA window's) runs its message loop.
			Thread other = new Thread(delegate()
			{
				Form form = new Form();
				System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
				timer.Interval = 300;
				timer.Tick += delegate { timer.Stop(); form.Close(); };
				timer.Start();
				Application.Run(form);
			});
			other.Start();
			Assert.True(other.Join(10000));

			Assert.Equal(0, controller.TopRow);
			controller.Dispose();
		}

		[Fact]
		public void AListThatSetsNoSelectionModeSelectsTheClickedRow()
		{
			// As the quick conferences' list: the controller is given no SelectionMode.
			ArrayListViewController controller = new ArrayListViewController();
			for (int i = 0; i < 3; i++)
				controller.RowData.Add(new BasicRowData());
			ListViewContainer view = new ListViewContainer();
			view.Size = new System.Drawing.Size(200, 100);
			controller.AddView(view);
			controller.UpdateView();

			// A click on the second row (rows are 19 px high) reaches the list's mouse events.
			typeof(Control).GetMethod("OnMouseDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
				.Invoke(view, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 10, 25, 0) });

			Assert.Same(controller.RowData[1], Assert.Single(controller.GetSelectedRows()));
			controller.Dispose();
		}
	}
}
