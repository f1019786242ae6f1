using System.Windows.Forms;
using SyriFen.Controls;
using Xunit;

namespace YA.Tests
{
	public class ComboBoxTests
	{
		/// <summary>
		/// An entry chosen with the arrow keys and Return is committed, once (SyriFen.Controls' combo; the ACD
		/// availability acts on the commit).
		/// </summary>
		[Fact]
		public void AnEntryChosenWithTheArrowKeysAndReturnIsCommittedOnce()
		{
			KeyedCombo combo = new KeyedCombo();
			combo.Items.AddRange(new object[] { "Available", "Lunch", "Meeting" });
			combo.SelectedIndex = 0;
			Form form = new Form();
			form.Controls.Add(combo);
			form.Show();
			int commits = 0;
			object committed = null;
			combo.SelectionChangeCommitted += delegate { commits++; committed = combo.SelectedItem; };

			// Down opens the list, the next two move to "Meeting", Return chooses it.
			foreach (Keys key in new Keys[] { Keys.Down, Keys.Down, Keys.Down, Keys.Return })
				combo.Press(key);

			Assert.Equal(1, commits);
			Assert.Equal("Meeting", committed);
			form.Close();
		}

		private class KeyedCombo : ComboBoxControl
		{
			public void Press(Keys key)
			{
				OnKeyDown(new KeyEventArgs(key));
			}
		}
	}
}
