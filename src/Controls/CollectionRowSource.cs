/*
 * Feeds a ListControl with Label rows drawn from an IList of strings. Each label is tagged with
 * the index it was created for, and a click turns that tag into a selection. PopulateControl shows
 * the selected row in red.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;

using SyriFen.Application;

namespace SyriFen.Controls
{
	public class CollectionRowSource : IListControlRowSource
	{
		IList m_src;
		readonly ListControl m_ctl;

		public CollectionRowSource(ListControl ctl, IList src)
		{
			m_ctl = ctl;
			m_src = src;
		}

		public IList Source
		{
			get { return m_src; }
			set { m_src = value; }
		}

		public Control CreateControl(int index)
		{
			Label lab = new Label();
			lab.Tag = index;
			lab.Click += new EventHandler(OnClick);
			return lab;
		}

		public void DestroyControl(Control c)
		{
			c.Click -= new EventHandler(OnClick);
			c.Dispose();
		}

		void OnClick(object sender, EventArgs args)
		{
			try
			{
				Control ctl = (Control)sender;
				// The tag plus the current scroll offset gives the item index: tag 2 with
				// ScrollPos 5 selects item 7.
				m_ctl.SelectedIndex = ((int)ctl.Tag) + m_ctl.ScrollPos;
			}
			catch
			{
				Log.LogError("CollectionRowSource", "Problem processing click");
				throw;
			}
		}

		public void PopulateControl(Control control, int index)
		{
			if(index == m_ctl.SelectedIndex)
			{
				control.BackColor = Color.Red;
			}
			else
			{
				control.BackColor = Color.Transparent;
			}

			// Rows past the end of the list keep the background set above but show no text.
			if(index >= this.Count)
			{
				control.Text = "";
				return;
			}

			control.Text = (string)m_src[index];
		}

		public int Count
		{
			get { return m_src.Count; }
		}
	}
}
