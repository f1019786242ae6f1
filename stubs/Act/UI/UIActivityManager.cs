// Stand-in for the ACT! SDK: Act.UI.UIActivityManager, opens activities for editing.
using System.Windows.Forms;
using Act.Framework.Activities;

namespace Act.UI
{
	public class UIActivityManager
	{
		/// <summary>
		/// Shows the activity's name, time and details; OK keeps it.
		/// </summary>
		public DialogResult EditActivity(Activity activity, bool showDetails)
		{
			string text = activity.EventName + "\n" + activity.StartTime + " - " + activity.EndTime;
			if (showDetails)
				text += "\n" + activity.Details;
			return MessageBox.Show(text, activity.EventName, MessageBoxButtons.OKCancel);
		}
	}
}
