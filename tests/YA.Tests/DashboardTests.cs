using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SyriFen.Controls;
using SyriFen.Text;
using SyriFen.YA3.Services.DashboardService;
using SyriFen.YA3.Shutters.DashboardShutter;
using Xunit;

namespace YA.Tests
{
	public class DashboardTests
	{
		[Fact]
		public void AnItemThatDialsASipAddressNeedsItsHost()
		{
			Assert.False(AddressValidator.IsValidSipAddress("abc"));
			Assert.True(AddressValidator.IsValidSipAddress("sip:bob@example.com"));
		}

		[Fact]
		public void MovingTheDashboardsScrollBarBringsALowerGroupIntoView()
		{
			using (Form form = new Form())
			{
				DashboardPanel panel = new DashboardPanel();
				panel.Size = new Size(339, 80);
				form.Controls.Add(panel);
				form.Show();
				List<DashboardGroup> groups = new List<DashboardGroup>();
				for (int i = 0; i < 20; i++)
					groups.Add(new DashboardGroup("g" + i, "Group " + i));
				panel.PopulateDashboardGroups(groups);
				Control last = panel.Controls.Find("flowLayoutPanel", true)[0].Controls[19];
				Func<Rectangle> shown = () => panel.RectangleToClient(last.RectangleToScreen(last.ClientRectangle));
				Assert.True(shown().Top >= panel.Height, "last group at " + shown());

				// The user drags the thumb to the end of the dashboard's scroll bar.
				VScrollBarControl bar = (VScrollBarControl)panel.Controls.Find("scrollBarControl", true)[0];
				bar.ScrollPos = bar.ItemCount;
				Assert.True(shown().Top >= 0 && shown().Bottom <= panel.Height, "last group at " + shown());
			}
		}
	}
}
