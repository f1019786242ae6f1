/*
 * Designable template for an error dialog. Its caption, title and body texts may hold [KEY]
 * placeholders, which are filled from a StringDictionary when CreateForm builds a MessageBoxForm.
 * Placeholders with no value become DefaultText.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using System.Collections.Specialized;
using System.Runtime.Remoting.Contexts;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using SyriFen.Controls;
using SyriFen.Library;

namespace SyriFen.DesktopAssistant.PIM
{
    /// <summary>
    /// Routes design-time editing to MessageBoxFactoryDesigner, which adds localization support for
    /// the Localizable texts.
    /// </summary>
    [Designer(typeof(MessageBoxFactoryDesigner), typeof(IRootDesigner))]
    internal class ErrorMessage : Component
    {
		private string captionText = "Integration";
        private string titleText = string.Empty;
        private string bodyText = string.Empty;
        private string buttonText = "OK";
        private string defaultText = "UNSPECIFIED";
        private ErrorCode errorCode;


        /// <summary>
        /// Formats some source text with information from the specified
        /// StringDictionary.  The text should contain NAME in text like
        /// [NAME] and an item in the dictionary with key Name will be
        /// substituted.
        /// </summary>

        private class Formatter
        {
            private readonly StringDictionary info;
			private readonly string defaultText;


            public Formatter(StringDictionary info, string defaultText)
            {
                this.info = info;
				this.defaultText = defaultText;
            }


            /// <summary>
            /// Group 1 is the text between the brackets. A null dictionary or an absent key yields
            /// defaultText rather than leaving the placeholder in place.
            /// </summary>
            public string OnMatch(Match m)
            {
                if (info != null)
				{
					string key = m.Groups[1].Value;
					string val = info[key];
					if (val != null)
						return val;
				}
				return defaultText;
            }
        }


		protected virtual string Format(string text, StringDictionary info)
		{
			Formatter cb = new Formatter(info, defaultText);
			// The lazy pattern stops at the first closing bracket, so each pair is replaced on its
			// own. Example: "Cannot open [Folder] in [Store]" with Folder="Contacts" and no Store
			// gives "Cannot open Contacts in UNSPECIFIED" under the default DefaultText.
			// StringDictionary keys ignore case, so [folder] matches too.
			return Regex.Replace(text, @"\[(.*?)\]", new MatchEvaluator(cb.OnMatch));
		}


        [Localizable(false)]
        public ErrorCode ErrorCode
        {
            get { return errorCode; }
            set { errorCode = value; }
        }


        [Localizable(true)]
        public string CaptionText
        {
            get { return captionText; }
            set { captionText = value; }
        }


        [Localizable(true)]
        public string TitleText
        {
            get { return titleText; }
            set { titleText = value; }
        }


        [Localizable(true)]
        public string BodyText
        {
            get { return bodyText; }
            set { bodyText = value; }
        }


        [Localizable(true)]
        public string ButtonText
        {
            get { return buttonText; }
            set { buttonText = value; }
        }


        [Localizable(true)]
        public string DefaultText
        {
            get { return defaultText; }
            set { defaultText = value; }
        }


        public Form CreateForm(StringDictionary info)
        {
            // Details, HelpString and ButtonText are used as stored, with no placeholder
            // substitution. info must not be null here because it is indexed directly.
            string details = info["Details"];
            MessageBoxForm form = new MessageBoxForm(
                Format(captionText, info),
                Format(titleText, info),
                Format(bodyText, info),
                details,
				null,
				null,
				1);

            new Context();
            form.RightButton.Text = buttonText;
            // The right button is also made the accept button, so Enter presses it.
            form.AcceptButton = form.RightButton;
            form.HelpString = info["HelpString"];

            return form;
        }
    }
}
