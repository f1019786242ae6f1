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
	}
}
