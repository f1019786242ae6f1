/*
 * Menu item that can be tied to a MenuForm; whenever a form is given by constructor or property,
 * the form's InitializeMenuItem receives the item. It can also carry a ContextMenu.
 */
using System.Windows.Forms;

namespace SyriFen.Controls
{
	/// <summary>
	/// Summary description for MenuFormMenuItem.
	/// </summary>
	public class MenuFormMenuItem : MenuItem
	{
		private ContextMenu contextMenu;
		private MenuForm menuForm;

		public MenuFormMenuItem()
		{
		}

		public MenuFormMenuItem(string text) : base(text)
		{
		}

		/// <summary>
		/// menuForm must not be null here, since InitializeMenuItem is called on it.
		/// </summary>
		public MenuFormMenuItem(MenuForm menuForm)
		{
			this.menuForm = menuForm;
			this.menuForm.InitializeMenuItem(this);
		}

		public MenuFormMenuItem(string text, MenuForm menuForm) : base(text)
		{
			this.menuForm = menuForm;
			this.menuForm.InitializeMenuItem(this);
		}

		public MenuFormMenuItem(string text, ContextMenu contextMenu, MenuForm menuForm) : base(text)
		{
			this.menuForm = menuForm;
			this.menuForm.InitializeMenuItem(this);
			this.contextMenu = contextMenu;
		}

		public ContextMenu ContextMenu
		{
			get
			{
				return contextMenu;
			}
			set
			{ 
				contextMenu = value; 
			}
		}

		public MenuForm MenuForm
		{
			get
			{
				return menuForm;
			}
			set
			{
				menuForm = value;
				// Null is stored without initialization; assigning the same form again calls
				// InitializeMenuItem again.
				if ( menuForm != null )
				{
					menuForm.InitializeMenuItem( this );
				}
			}
		}
	}
}
