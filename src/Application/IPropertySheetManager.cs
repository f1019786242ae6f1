/*
 * Groups property sheets so they can be loaded, saved or cancelled together. Save returns a single
 * IPropertySheet.
 */
namespace SyriFen.Application
{
	public interface IPropertySheetManager
	{
		
		void		Add(IPropertySheet propSheet);

		void		Remove(IPropertySheet propSheet);

		void		Load();
		
		IPropertySheet Save();

		void		Cancel();

		bool		Dirty{get;}
	}
}
