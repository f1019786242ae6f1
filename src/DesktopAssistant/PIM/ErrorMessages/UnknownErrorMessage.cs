/*
 * Loads this type's resource strings into an ErrorMessage and never sets ErrorCode, so the base
 * value stays.
 */
using System.Resources;

namespace SyriFen.DesktopAssistant.PIM.ErrorMessages
{
	internal class UnknownErrorMessage : ErrorMessage
	{
		public UnknownErrorMessage()
			: base()
		{
			this.InitializeComponent();
		}

		private void InitializeComponent()
		{
			ResourceManager resources = new ResourceManager(typeof(UnknownErrorMessage));

			this.BodyText = resources.GetString("$this.BodyText");
			this.ButtonText = resources.GetString("$this.ButtonText");
			this.CaptionText = resources.GetString("$this.CaptionText");
			this.DefaultText = resources.GetString("$this.DefaultText");
			this.TitleText = resources.GetString("$this.TitleText");
		}
	}
}
