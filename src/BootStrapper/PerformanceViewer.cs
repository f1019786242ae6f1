using System;
using System.Windows.Forms;

using SyriFen.Library;

namespace SyriFen.BootStrapper
{
	/// <summary>
	/// A window that lists the boot manager's progress as it boots, each line with the seconds
	/// since the window was opened.
	/// </summary>
	public class PerformanceViewer : Form
	{
		private readonly ListBox list = new ListBox();
		private readonly HiPerfTimer timer = new HiPerfTimer();
		private readonly UIThread uiThread;

		public PerformanceViewer(UIThread uiThread)
		{
			this.uiThread = uiThread;
			Text = "Boot performance";
			list.Dock = DockStyle.Fill;
			Controls.Add(list);
			timer.Start();
			FastBootManager.Instance.Progress += new FastBootManager.ProgressEventHandler(OnProgress);
		}

		private void OnProgress(FastBootManager.ProgressEventArgs args)
		{
			timer.Stop();
			string line = timer.Duration.ToString("0.000") + " " + args.BootAction + " " + args.BootPhase + " " + args.BootableID;
			uiThread.Execute(new MethodInvoker(delegate { list.Items.Add(line); }));
		}

		protected override void OnClosed(EventArgs e)
		{
			FastBootManager.Instance.Progress -= new FastBootManager.ProgressEventHandler(OnProgress);
			base.OnClosed(e);
		}
	}
}
