// Stand-in for AddinExpress.SmartTag.ADXSmartTagAction (Add-in Express smart tag framework). An action (verb) of a smart tag.
using System.ComponentModel;

namespace AddinExpress.SmartTag
{
	public delegate void ADXSmartTagAction_EventHandler(object sender, ADXSmartTagActionEventArgs e);

	public class ADXSmartTagAction : Component
	{
		public event ADXSmartTagAction_EventHandler Click;

		public ADXSmartTagAction(IContainer container)
		{
			container.Add(this);
			Caption = new ADXLocalizedList();
		}

		public string ADXTag { get; set; }

		public ADXLocalizedList Caption { get; set; }

		internal void OnClick(ADXSmartTagActionEventArgs e)
		{
			ADXSmartTagAction_EventHandler handler = Click;
			if (handler != null)
				handler(this, e);
		}
	}
}
