/*
 * Loads this type's resource strings into an ErrorMessage and tags it with the UnusableProfile
 * code.
 */
using System.Resources;

namespace SyriFen.DesktopAssistant.PIM.ErrorMessages
{
	internal class UnusableProfileErrorMessage : ErrorMessage
	{
		public UnusableProfileErrorMessage()
			: base()
		{
			this.InitializeComponent();
		}

		private void InitializeComponent()
		{
			ResourceManager resources = new ResourceManager(typeof(UnusableProfileErrorMessage));

			this.BodyText = resources.GetString("$this.BodyText");
			this.ButtonText = resources.GetString("$this.ButtonText");
			this.CaptionText = resources.GetString("$this.CaptionText");
			this.DefaultText = resources.GetString("$this.DefaultText");
			this.ErrorCode = PIM.ErrorCode.UnusableProfile;
			this.TitleText = resources.GetString("$this.TitleText");
		}
	}
}
