using System.Windows.Forms;

namespace SyriFen.Framework
{
	/// <summary>
	/// One page of a settings window, held by a PropertySheetManager: initialized once, loaded
	/// when the window opens, validated and saved on apply, reset on cancel.
	/// </summary>
	public interface IPropertySheet
	{
		void Initialize();

		void Load();

		void Save();

		bool Validate();

		/// <summary>
		/// Drops the changes not yet saved.
		/// </summary>
		void Reset();

		/// <summary>
		/// False keeps the settings window open.
		/// </summary>
		bool QueryClose();

		string Name { get; }

		/// <summary>
		/// The key the pages are ordered by.
		/// </summary>
		string SortName { get; }

		Panel Content { get; }

		bool Dirty { get; }

		event PropertySheetChangedEventHandler Changed;
	}
}
