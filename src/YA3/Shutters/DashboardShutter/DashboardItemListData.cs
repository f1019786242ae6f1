/*
 * Adapts a dashboard item into a list view row whose label is that item's name.
 */
using SyriFen.Controls.ListViewControl;
using SyriFen.YA3.Services.DashboardService;

namespace SyriFen.YA3.Shutters.DashboardShutter
{
	public class DashboardItemListData : BasicRowData
	{
		public DashboardItem DashboardItem;
		
		public DashboardItemListData(DashboardItem dashboardItem)
		{
			DashboardItem = dashboardItem;
		}

		public override string Label
		{
			get
			{
				return DashboardItem.Name;
			}
			set
			{
				// Editing the row label writes straight into the wrapped item's name.
				DashboardItem.Name = value;
			}
		}
	}
}
