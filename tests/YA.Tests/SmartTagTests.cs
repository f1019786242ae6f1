using System.Collections.Generic;
using Add_inExpress.Microsoft_Word_XP.SmartTags;
using Elderix.YourAssistant.SmartTag;
using Xunit;

namespace YA.Tests
{
	public class SmartTagTests
	{
		// Word's side of the recognizer: it records each term the smart tag commits.
		private class Document : ISmartTagRecognizerSite
		{
			public readonly List<string> Terms = new List<string>();
			public string Text;

			public void CommitSmartTag(string SmartTagName, int Start, int Length)
			{
				Terms.Add(SmartTagName + " " + Text.Substring(Start - 1, Length));
			}
		}

		[Fact]
		public void TheRecognizerMarksAPhoneNumberInASentence()
		{
			Document word = new Document();
			word.Text = "Please call 555 1234 tomorrow.";
			new SmartTagRecognizerImpl().Recognize(word.Text, 1033, word);
			Assert.Equal(new[] { Tools.STName + "#MySmartTag1 555 1234" }, word.Terms);
		}
	}
}
