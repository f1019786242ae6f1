/*
 * Loads this type's resource strings into an ErrorMessage tagged NoApplicationsInstalled, and
 * makes the body text also list the display names of all PIMViewSource entries.
 */
using System.Collections.Specialized;
using System.Resources;
using System.Text;

using SyriFen.PIM;

namespace SyriFen.DesktopAssistant.PIM.ErrorMessages
{
	internal class NoApplicationsInstalledErrorMessage : ErrorMessage
	{
		public NoApplicationsInstalledErrorMessage()
			: base()
		{
			this.InitializeComponent();
		}

		private void InitializeComponent()
		{
			ResourceManager resources = new ResourceManager(typeof(NoApplicationsInstalledErrorMessage));

			this.BodyText = resources.GetString("$this.BodyText");
			this.ButtonText = resources.GetString("$this.ButtonText");
			this.CaptionText = resources.GetString("$this.CaptionText");
			this.DefaultText = resources.GetString("$this.DefaultText");
			this.ErrorCode = PIM.ErrorCode.NoApplicationsInstalled;
			this.TitleText = resources.GetString("$this.TitleText");
		}

		protected override string Format(string text, StringDictionary info)
		{
			// String == compares by value, so any text equal to BodyText is extended. With sources
			// A and B, the result is the base body, a blank line, then "A\nB\n".
			if (text == this.BodyText)
			{
				StringBuilder sources = new StringBuilder();

				foreach(PIMViewSource source in PIMViewSource.All)
				{
					sources.Append(source.DisplayName);
					sources.Append("\n");
				}

				return base.Format(text, info) + "\n\n" + sources.ToString();
			}

			return base.Format(text, info);
		}
	}
}
