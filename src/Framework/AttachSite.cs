using System;
using System.Diagnostics;
using System.Collections;

namespace SyriFen.Framework
{
	//Handle a group of IAttachable object within or around the border of an attach form
	//
	public class AttachSite:
		IAttachSite,
		IDisposable
	{
		private IList   items;
		private System.Windows.Forms.Form container;
		//Offset of the position of all attaching objects to the top of the container
		private int offsetY;
		private int attachableMaxWidth;
		private System.Drawing.Rectangle screenWorkingArea;
		private bool disposed;

		/// <summary>
		/// Hidden zero-size top-level window whose only job is to receive WM_SETTINGCHANGE, for
		/// example when the taskbar moves and the working area changes.
		/// </summary>
		private class ScreenSettingsChangedListener : System.Windows.Forms.Form
		{
			private const int WM_SETTINGCHANGE = 0x001A;

			private AttachSite attachSite;

			public ScreenSettingsChangedListener(AttachSite s)
			{
				Visible         = false;
				StartPosition   = System.Windows.Forms.FormStartPosition.Manual;
				Location        = new System.Drawing.Point(-100, -100);
				Width           = 0;
				Height          = 0;
				ShowInTaskbar   = false;
				TopLevel        = true;
				Visible         = false;

				attachSite = s;
			}

			override protected void WndProc(ref System.Windows.Forms.Message m)
			{
				int msg = m.Msg;
				if(WM_SETTINGCHANGE == msg)
				{
					attachSite.OnScreenWorkingAreaChanged();
				}
				base.WndProc(ref m);
			}
		}

		private ScreenSettingsChangedListener screenSettingsChangedListener;

		//Constructor
		public AttachSite(System.Windows.Forms.Form container, int offsetY)
		{
			if (null == container)
			{
				// Note the argument order: the message is passed as the parameter name and the
				// name as the message.
				throw new ArgumentNullException("Parameter cannot be null", "container");
			}
			this.container = container;
			items          = new System.Collections.ArrayList(2);
			this.offsetY  = offsetY;
			attachableMaxWidth = 0;
			// Taken from the screen showing the container at construction time; refreshed only on
			// WM_SETTINGCHANGE.
			screenWorkingArea  = System.Windows.Forms.Screen.GetWorkingArea(container);
			screenSettingsChangedListener = new ScreenSettingsChangedListener(this);

			// offsetY must lie in 0..working area height. The listener window already exists when
			// this throws.
			if (offsetY < 0 || offsetY > screenWorkingArea.Height)
			{
				throw new ArgumentOutOfRangeException("c", offsetY, "Parameter is out of range");
			}
		}

		//Offset of the attaching objects; a change repositions them
		public int OffsetY
		{
			get
			{
				return offsetY;
			}
			set
			{
				if (value != offsetY)
				{
					// The new value is applied without the constructor's range check.
					offsetY = value;
					((IAttachSite)this).Refresh();
				}
			}
		}

		//True while any object is attached
		public bool NeedsRefresh
		{
			get
			{
				return items.Count > 0;
			}
		}

		//implements IDispose interface
		public void Dispose()
		{
			lock(this)
			{
				GC.SuppressFinalize(this);
				Dispose(true);
			}
		}

		//Dispose resources taken
		private void Dispose(bool disposing)
		{
			disposed = true;
			if (null != screenSettingsChangedListener)
			{
				screenSettingsChangedListener.Dispose();
				screenSettingsChangedListener = null;
			}
		}

		#region IAttachSite implement
		void IAttachSite.Attach(IAttachable a)
		{
			if (null == a)
			{
				throw new ArgumentNullException("Parameter cannot be null", "a");
			}
			if (disposed)
			{
				throw new ObjectDisposedException("AttachSite", "Using disposed object");
			}
			// Attaching the same object twice is a no-op.
			if (items.Contains(a))
			{
				return;
			}
			// The newest item goes first, so it is placed at the top of the stack.
			items.Insert(0, a);
			if (a is System.Windows.Forms.Form)
			{
				// Owned forms minimize and close with the container and stay above it.
				container.AddOwnedForm((System.Windows.Forms.Form)a);
			}
			a.Visible = true;
			updateAttachableMaxWidth();
			IAttachSite who = this;
			who.Refresh();
		}

		void IAttachSite.Detach(IAttachable a)
		{
			if (null == a)
			{
				throw new ArgumentNullException("Parameter cannot be null", "a");
			}
			if (disposed)
			{
				throw new ObjectDisposedException("AttachSite", "Using disposed object");
			}
			if (!items.Contains(a))
			{
				return;
			}
			items.Remove(a);
			// Mono's RemoveOwnedForm moves the window into its hidden parent window, where a later
			// Attach cannot show it, so there the hidden form stays owned.
			if (a is System.Windows.Forms.Form && Type.GetType("Mono.Runtime") == null)
			{
				container.RemoveOwnedForm((System.Windows.Forms.Form)a);
			}

			a.Visible = false;
			updateAttachableMaxWidth();
			IAttachSite who = this;
			who.Refresh();
		}

		void IAttachSite.Refresh()
		{
			if (disposed)
			{
				throw new ObjectDisposedException("AttachSite", "Using disposed object");
			}
			int left = 0;
			int top = container.Location.Y + offsetY;
			bool left2right;
			// Prefer the right side of the container; use the left only when the right would
			// overflow and the left has room. Example: X=800, width 400, widest 300, area 1280:
			// 1500 > 1280 and 800 >= 300, so items go left.
			if (container.Location.X + container.Width + attachableMaxWidth <= screenWorkingArea.Right)
			{
				left = container.Location.X + container.Width;
				left2right = false;
			}
			else if (container.Location.X - screenWorkingArea.Left >= attachableMaxWidth)
			{
				left2right = true;
			}
			else
			{
				left = container.Location.X + container.Width;
				left2right = false;
			}
			// Items stack downward by height; hidden items take no space.
			foreach (object o in items)
			{
				IAttachable a = o as IAttachable;
				if (a.Visible)
				{
					if (left2right)
					{
						// On the left side each item is right-aligned against the container edge
						// by its own width.
						left = container.Location.X - a.Width;
					}
					a.Location = new System.Drawing.Point(left, top);
					top += a.Height;
				}
			}
		}
		#endregion

		private void OnScreenWorkingAreaChanged()
		{
			screenWorkingArea = System.Windows.Forms.Screen.GetWorkingArea(container);
			IAttachSite who = this;
			who.Refresh();
		}

		//Upate the maximum width of all form type attaching objects
		private void updateAttachableMaxWidth()
		{
			// Only visible items count; Attach sets Visible before calling this and Detach clears
			// it, so the width matches what is shown.
			attachableMaxWidth = 0;
			foreach (object o in items)
			{
				IAttachable a = o as IAttachable;
				if (a.Visible)
				{
					if (a.Width > attachableMaxWidth)
					{
						attachableMaxWidth = a.Width;
					}
				}
			}
		}

		//This debug time check hooks the size changes of the specified attachable
		//while attached.
		[ConditionalAttribute ("DEBUG")]
		private void AssertNotResizableAtAttach(IAttachable a)
		{
			System.Windows.Forms.Control ctrl = a as System.Windows.Forms.Control;
			ctrl.SizeChanged += new System.EventHandler(this.AttachableSizeChanged);
		}

		//This debug time check unhooks the size changes of the specified attachable
		//when it is detached.
		[ConditionalAttribute ("DEBUG")]
		private void AssertNotResizableAtDetach(IAttachable a)
		{
			System.Windows.Forms.Control ctrl = a as System.Windows.Forms.Control;
			ctrl.SizeChanged -= new System.EventHandler(this.AttachableSizeChanged);
		}

		private void AttachableSizeChanged(object sender, System.EventArgs e)
		{
		}
	}
}
