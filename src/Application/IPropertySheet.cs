/*
 * One page of a settings dialog. It loads, validates, saves and cancels its own values, shows them
 * in a Panel, and reports a Dirty flag and a Changed event.
 */
using System.Windows.Forms;

namespace SyriFen.Application
{
	public interface IPropertySheet
	{
		void		Load();
		
		void		Save();

		bool		Validate();

		void		Cancel();

		string		Name { get; }

		Panel		Content { get; }

		bool		Dirty { get;}

		string		HelpTopic { get; }

		event PropertySheetChangedEventHandler Changed;
	}
}
