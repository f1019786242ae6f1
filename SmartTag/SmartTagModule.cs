/*
 * Recognizes dialable names and numbers in document text and, when the action is clicked, asks the
 * installed assistant to dial them through MailslotClientTool. The constructor builds the tag and
 * its single action, then replaces their designer captions with strings from the Messages
 * resources and records once whether the assistant is installed. The recognize handler commits
 * each valid word, or run of words joined while the text stays a partial token, at its offset in
 * the text.
 */
using Elderix.YourAssistant.SmartTag;
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Resources;

using Microsoft.Win32;
using AddinExpress.SmartTag;

using SyriFen.YA3.Services.MailslotClientService;

namespace Elderix.YourAssistant.SmartTag
{
	/// <summary>
	/// Summary description for SmartTagModule.
	/// </summary>
	[ProgId("Elderix.YourAssistant.SmartTag.SmartTagModule")]
	[Guid("4C8F7865-9677-4D96-B861-A0E010D4F2CA")]
	[RunInstaller(true)]
	public class SmartTagModule: ADXSmartTagModule
	{
		private AddinExpress.SmartTag.ADXSmartTagAction adxSmartTagAction1;
		private System.ComponentModel.IContainer components;
		private readonly bool isYAInstalled;
		private readonly ResourceManager rm;
		private ADXSmartTag adxSmartTag1;

		private readonly string dialTag;
		public SmartTagModule(System.ComponentModel.IContainer container) : this()
		{
			//
			// Required for Windows.Forms Class Composition Designer support
			//
			container.Add(this);
		}
		public SmartTagModule()
		{
			InitializeComponent();
			// Checked only once; the click handler shows a warning and sends nothing when this was
			// false.
			isYAInstalled = MailslotClientTool.IsYAInstalled();
			rm=new ResourceManager("Elderix.YourAssistant.SmartTag.Messages", Assembly.GetExecutingAssembly());
			// These overwrite the defaults set in InitializeComponent, which must therefore run
			// first.
			adxSmartTag1.Caption[0] = rm.GetString("tagactioncaption");
			adxSmartTagAction1.ADXTag = rm.GetString("tagactionname");
			Description[0] = rm.GetString("tagrecognizerdesc");
			dialTag=rm.GetString("tagdial");
			adxSmartTagAction1.Caption[0] = dialTag;
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.adxSmartTag1 = new AddinExpress.SmartTag.ADXSmartTag(this.components);
			this.adxSmartTagAction1 = new AddinExpress.SmartTag.ADXSmartTagAction(this.components);
			// 
			// adxSmartTag1
			// 
			this.adxSmartTag1.Actions.Add(this.adxSmartTagAction1);
			this.adxSmartTag1.ADXTag = "MySmartTag1";
			this.adxSmartTag1.Kind = AddinExpress.SmartTag.ADXSmartTagKindType.adxstkCustom;
			this.adxSmartTag1.Recognize += new AddinExpress.SmartTag.ADXSmartTagRecognize_EventHandler(this.OnAdxSmartTag1Recognize);
			this.adxSmartTag1.Caption = new AddinExpress.SmartTag.ADXLocalizedList();
            this.adxSmartTag1.Caption.Add(0,"Elderix Your Assistant");
			// 
			// adxSmartTagAction1
			// 
			this.adxSmartTagAction1.ADXTag = "Support";
			this.adxSmartTagAction1.Click += new AddinExpress.SmartTag.ADXSmartTagAction_EventHandler(this.OnAdxSmartTagAction1Click);
			this.adxSmartTagAction1.Caption = new AddinExpress.SmartTag.ADXLocalizedList();
            this.adxSmartTagAction1.Caption.Add(0,"Dial");
			// 
			// SmartTagModule
			// 
			this.NamespaceURI = "schema-syrifen-com/ya#smarttagtdial";
			this.LibraryName = new AddinExpress.SmartTag.ADXLocalizedList();
            this.LibraryName.Add(0,"Your Assistant Smart Tag");
			this.Description = new AddinExpress.SmartTag.ADXLocalizedList();
            this.Description.Add(0,"Smart tag to recognize and dial names and numbers.");
		}

		public override IContainer GetContainer()
		{
			return this.components;
		}
		#endregion

		#region ADX generated registration code

		#region Registration / Unregistration
		[ComRegisterFunction()]
		public static void SmartTagRegister(Type t)
		{
			ADXSmartTagRegister(t, typeof(SmartTagRecognizerImpl), typeof(SmartTagActionImpl));
		}

		[ComUnregisterFunction()]
		public static void SmartTagUnregister(Type t) 
		{
			ADXSmartTagUnregister(t, typeof(SmartTagRecognizerImpl), typeof(SmartTagActionImpl));
		}
		#endregion

		#endregion

		#region ADX Smart Tag and Action generated code
		private void OnAdxSmartTag1Recognize(
			object sender, 
			AddinExpress.SmartTag.ADXSmartTagRecognizeEventArgs e)
		{
			// First get the text the user selected:
			string[] texts=e.Text.Split();
			
			// Offset of texts[i] in e.Text, starting at 1; the loop's ++pos adds the one separator
			// after each word, so in "call 555 1234" pos is 1 for "call" and 6 for "555".
			int pos=1;
			for(int i=0; i<texts.Length; ++i, ++pos)
			{
				string text=texts[i];

				// Compressed spaces causes empty string which not needs to be processed
				if(text.Length==0) continue; 

				// Check whether it is a not splitted token
				string token;
				if(Tools.IsValidToken(text, out token))
				{
					e.CommitProc(pos+text.IndexOf(token), token.Length);	
					pos+=text.Length;
					continue;
				}  
				
				int cnt=i+1;
				string last=String.Empty;
				// Appends following words while the joined text is still a partial token, stopping
				// at the end or at an empty entry left by repeated whitespace; last holds the join
				// before the newest word.
				while(Tools.IsPartialToken(text) && cnt<texts.Length && texts[cnt]!=String.Empty)
				{
					last=text;
					text=text+' '+texts[cnt];
					++cnt;
				}
				if(Tools.IsValidToken(text, out token))
				{
					e.CommitProc(pos+text.IndexOf(token), token.Length);	
					// Skips the joined words; after the loop's ++i, scanning resumes at the first
					// word not joined.
					i=cnt-1; 
					pos+=text.Length;
					continue;
				}
				// Falls back to the join minus its final word, and i is set so that this word is
				// scanned again next.
				if(Tools.IsValidToken(last, out token))
				{
					e.CommitProc(pos+text.IndexOf(token), token.Length);	
					i=cnt-2; 
					pos+=last.Length;
					continue;
				}

				pos+=texts[i].Length;
			}
		}
		#endregion

		#region Add-in Express SmartTagAction event handler generated code
		private void OnAdxSmartTagAction1Click(object sender, ADXSmartTagActionEventArgs e)
		{
			if (!this.isYAInstalled)
			{
				MessageBox.Show(rm.GetString("tagwarningyaremoved"), rm.GetString("warning")); 
				return;
			}
			// A word that stands for a known person is sent as the full name it was recognised for.
			string name;
			if(!MailslotClientTool.SendCommand(MailslotClientTool.Command.Dial, Tools.names.TryGetValue(e.Text, out name) ? name : e.Text))
				MessageBox.Show(rm.GetString("tagwarningyanotrunning"), rm.GetString("warning")); 
		}
		#endregion
	}
}
