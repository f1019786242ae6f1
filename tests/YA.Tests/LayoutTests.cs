using System.Collections;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SyriFen.Controls;
using SyriFen.Framework;
using SyriFen.YA3.ConfigurationWindow;
using Xunit;

namespace YA.Tests
{
	public class LayoutTests
	{
		[Fact]
		public void ConfigurationWindowShowsOkApplyCancelAtTheBottomRightAndTheSheetBesideItsList()
		{
			using (ConfigurationWindow window = new ConfigurationWindow(new ConfigurationWindowController(), new ArrayList()))
			{
				LayOut(window);
				Size client = window.ClientSize;
				Rectangle ok = BoundsIn(window, "okButton");
				Rectangle apply = BoundsIn(window, "applyButton");
				Rectangle cancel = BoundsIn(window, "cancelButton");
				Rectangle list = BoundsIn(window, "configurationWindowList1");
				Rectangle sheet = BoundsIn(window, "propertySheetPanel");

				foreach (Rectangle button in new Rectangle[] { ok, apply, cancel })
				{
					Assert.True(button.Width >= 75 && button.Height >= 23, "button " + button);
					Assert.True(button.Top > client.Height / 2 && button.Bottom <= client.Height, "button " + button);
				}
				Assert.True(ok.Right <= apply.Left && apply.Right <= cancel.Left && cancel.Right <= client.Width);
				Assert.True(list.Right <= sheet.Left && sheet.Right <= client.Width && sheet.Bottom <= ok.Top);
				Assert.True(list.Height > 200 && sheet.Width > 300 && sheet.Height > 300, "list " + list + " sheet " + sheet);
			}
		}

		/// <summary>
		/// Cancel with changes asks once: a second Cancel brings back the box the first opened, a
		/// window of Configuration (kept above it), and Discard closes Configuration and the box.
		/// </summary>
		[Fact]
		public void ASecondCancelKeepsOneChangesBoxAboveConfigurationAndDiscardClosesBoth()
		{
			ConfigurationWindowController controller = new ConfigurationWindowController();
			controller.Add(new ChangedSheet());
			using (ConfigurationWindow window = new ConfigurationWindow(controller, new ArrayList()))
			{
				window.Show();
				ButtonControl cancel = (ButtonControl)window.Controls.Find("cancelButton", true)[0];
				cancel.PerformClick();
				cancel.PerformClick();

				MessageBoxForm[] boxes = Application.OpenForms.OfType<MessageBoxForm>().Where(box => box.Visible).ToArray();
				Assert.Single(boxes);
				Assert.Same(window, boxes[0].Owner);
				boxes[0].RightButton.PerformClick();
				Assert.False(window.Visible);
				Assert.Empty(Application.OpenForms.OfType<MessageBoxForm>().Where(box => box.Visible));
			}
		}

		/// <summary>
		/// The pointer passing over a title bar leaves its window where it is; a drag moves the
		/// window by the distance dragged.
		/// </summary>
		[Fact]
		public void ATitleBarMovesItsWindowOnlyWhileDragged()
		{
			using (Form form = new Form())
			{
				TitlebarControl titlebar = new TitlebarControl();
				form.Controls.Add(titlebar);
				form.StartPosition = FormStartPosition.Manual;
				form.Location = new Point(100, 100);
				form.Show();

				Cursor.Position = new Point(150, 110);
				Raise(titlebar, "OnMouseMove", MouseButtons.None);
				Assert.Equal(new Point(100, 100), form.Location);

				Raise(titlebar, "OnMouseDown", MouseButtons.Left);
				Cursor.Position = new Point(160, 115);
				Raise(titlebar, "OnMouseMove", MouseButtons.Left);
				Raise(titlebar, "OnMouseUp", MouseButtons.Left);
				Cursor.Position = new Point(200, 200);
				Raise(titlebar, "OnMouseMove", MouseButtons.None);
				Assert.Equal(new Point(110, 105), form.Location);
			}
		}

		/// <summary>A mouse event on the control, as its window gets it from the pointer.</summary>
		static void Raise(Control control, string handler, MouseButtons button)
		{
			typeof(Control).GetMethod(handler, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
				.Invoke(control, new object[] { new MouseEventArgs(button, button == MouseButtons.None ? 0 : 1, 10, 10, 0) });
		}

		/// <summary>A page with changes not yet saved.</summary>
		class ChangedSheet : IPropertySheet
		{
			public void Initialize() { }
			public void Load() { }
			public void Save() { }
			public bool Validate() { return true; }
			public void Reset() { }
			public bool QueryClose() { return true; }
			public string Name { get { return "Changed"; } }
			public string SortName { get { return Name; } }
			public Panel Content { get { return null; } }
			public bool Dirty { get { return true; } }
			public event PropertySheetChangedEventHandler Changed { add { } remove { } }
		}

		/// <summary>Docks and anchors take effect as when the window is shown.</summary>
		static void LayOut(Control control)
		{
			control.PerformLayout();
			foreach (Control child in control.Controls)
			{
				LayOut(child);
			}
		}

		/// <summary>Bounds of the named control in the window's client coordinates.</summary>
		static Rectangle BoundsIn(Form window, string name)
		{
			Control control = window.Controls.Find(name, true)[0];
			Rectangle bounds = control.Bounds;
			for (Control parent = control.Parent; parent != window; parent = parent.Parent)
			{
				bounds.Offset(parent.Location);
			}
			return bounds;
		}
	}
}
