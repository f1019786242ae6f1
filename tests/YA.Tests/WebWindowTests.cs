using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using SyriFen.YA3.WebWindow;
using Xunit;

namespace YA.Tests
{
	public class WebWindowTests
	{
		[Fact]
		public void ALinkOnThePageIsFollowedAndBackReturnsToThePageItWasOn()
		{
			string folder = Path.Combine(Path.GetTempPath(), "ya-web-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "one.html"), "<body><p>One</p><a href=\"two.html\">Two</a></body>");
			File.WriteAllText(Path.Combine(folder, "two.html"), "<body><p>Two</p></body>");
			using (Form form = new Form())
			{
				WebBrowserPanel panel = new WebBrowserPanel();
				form.Controls.Add(panel);
				panel.Navigate(new Uri(Path.Combine(folder, "one.html")).ToString());
				LinkLabel page = Find<LinkLabel>(form);
				typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance)
					.Invoke(page, new object[] { new LinkLabelLinkClickedEventArgs(page.Links[0]) });
				Assert.EndsWith("two.html", panel.Url);
				panel.Back();
				Assert.EndsWith("one.html", panel.Url);
			}
			Directory.Delete(folder, true);
		}

		static T Find<T>(Control control) where T : Control
		{
			foreach (Control child in control.Controls)
			{
				T found = child as T ?? Find<T>(child);
				if (found != null)
					return found;
			}
			return null;
		}
	}
}
