/*
 * Holds what one communication-window row shows: a label, a status image and the contact
 * resolution Result behind them. All three fields are readonly and are set once by the
 * constructor.
 */
using System.Drawing;
using System.Windows.Forms;

using SyriFen.Controls;
using SyriFen.Controls.ListViewControl;
using SyriFen.Controls.Library;
using SyriFen.YA3.ContactResolver;

using SyriFen.YA3;

namespace SyriFen.YA3.CommunicationWindow
{
	public class CommRowData
    {
		private readonly string	label				= string.Empty;
		private readonly Image	statusIcon;
		private readonly Result	resolvedContact;

		public string	Label
		{
			get { return this.label; }
		}

		public Image	StatusIcon
		{
			get { return this.statusIcon; }
		}

		public Result	ResolvedContact
		{
			get { return this.resolvedContact; }
		}

		/// <summary>
		/// No argument is checked, so a null label replaces the empty-string default.
		/// </summary>
		public CommRowData(string label, Image statusIcon, Result	resolvedContact)
		{
			this.label			= label;
			this.statusIcon		= statusIcon;
			this.resolvedContact	= resolvedContact;
		}
    }
}
