// Stand-in for the messenger program's conversation window, which InstantMessage opens: the
// conversation with one contact, titled with the contact's name. What the user types in the lower box
// is sent on Enter and shown in the conversation above it, after the user's own name.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MessengerAPI
{
	public class ConversationWindow : Form
	{
		private readonly ListBox conversation = new ListBox();
		private readonly TextBox entry = new TextBox();
		private readonly string me;

		public ConversationWindow(string me, IMessengerContact contact)
		{
			this.me = me;
			Text = contact.FriendlyName + " - Conversation";
			ClientSize = new Size(360, 260);
			conversation.IntegralHeight = false;
			conversation.Dock = DockStyle.Fill;
			entry.Dock = DockStyle.Bottom;
			entry.KeyDown += OnEntryKeyDown;
			Controls.Add(conversation);
			Controls.Add(entry);
			conversation.Items.Add("Conversation with " + contact.FriendlyName + " <" + contact.SigninName + ">");
		}

		private void OnEntryKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode != Keys.Enter || entry.Text.Length == 0)
				return;
			conversation.Items.Add(me + ": " + entry.Text);
			entry.Clear();
			e.SuppressKeyPress = true;
		}
	}
}
