/*
 * Loads this type's resource strings into an ErrorMessage and tags it with the
 * ApplicationNotResponding code.
 */
using System.Resources;

namespace SyriFen.DesktopAssistant.PIM.ErrorMessages
{
	internal class ApplicationNotRespondingErrorMessage : ErrorMessage
	{
		public ApplicationNotRespondingErrorMessage()
			: base()
		{
			this.InitializeComponent();
		}

		private void InitializeComponent()
		{
			ResourceManager resources = new ResourceManager(typeof(ApplicationNotRespondingErrorMessage));

			this.BodyText = resources.GetString("$this.BodyText");
			this.ButtonText = resources.GetString("$this.ButtonText");
			this.CaptionText = resources.GetString("$this.CaptionText");
			this.DefaultText = resources.GetString("$this.DefaultText");
			this.ErrorCode = PIM.ErrorCode.ApplicationNotResponding;
			this.TitleText = resources.GetString("$this.TitleText");
		}
	}
}
