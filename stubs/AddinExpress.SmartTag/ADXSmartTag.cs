// Stand-in for AddinExpress.SmartTag.ADXSmartTag (Add-in Express smart tag framework). A smart tag of a module: its Recognize handler finds terms, its actions act on them.
using System.Collections.Generic;
using System.ComponentModel;

namespace AddinExpress.SmartTag
{
	public delegate void ADXSmartTagRecognize_EventHandler(object sender, ADXSmartTagRecognizeEventArgs e);

	public class ADXSmartTag : Component
	{
		private readonly List<ADXSmartTagAction> actions = new List<ADXSmartTagAction>();

		public event ADXSmartTagRecognize_EventHandler Recognize;

		public ADXSmartTag(IContainer container)
		{
			container.Add(this);
			Caption = new ADXLocalizedList();
		}

		public string ADXTag { get; set; }

		public ADXSmartTagKindType Kind { get; set; }

		public ADXLocalizedList Caption { get; set; }

		public List<ADXSmartTagAction> Actions
		{
			get { return actions; }
		}

		internal void OnRecognize(ADXSmartTagRecognizeEventArgs e)
		{
			ADXSmartTagRecognize_EventHandler handler = Recognize;
			if (handler != null)
				handler(this, e);
		}
	}
}
