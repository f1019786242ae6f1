/*
 * A 16x16 marker control that, at run time when it loads, passes its parent form to a shared,
 * replaceable BrandingEnforcer and then hides itself. The default enforcer does nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using SyriFen.Controls;

namespace SyriFen.Controls
{
	public class BrandingControl : UserControl
	{

		/// <summary>
		/// This is static, so all instances share one enforcer, and replacing it affects every load
		/// that follows.
		/// </summary>
		private static BrandingEnforcer _Enforcer = new BrandingEnforcer();
		public static BrandingEnforcer Enforcer
		{
			get { return _Enforcer; }
			set { _Enforcer = value; }
		}

		public BrandingControl()
		{
			this.Enabled = false;
			this.Visible = true;
			this.BackColor = Color.Black;
		}

		protected override void OnLoad(EventArgs e)
		{
			// In the designer no form preparation runs and the marker stays visible.
			if ( !DesignMode )
			{
				Enforcer.PrepareForm( ParentForm );
				this.Visible = false;
			}
			base.OnLoad(e);
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.Name = "BrandingControl";
			this.ResumeLayout(false);
		}

		protected override void OnResize( EventArgs e )
		{
			// The size is pinned to 16x16. Setting Size here raises OnResize once more, and on
			// that second pass the check succeeds.
			if ( Width != 16 || Height != 16 )
				Size = new Size( 16, 16 );
			base.OnResize( e );
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.DrawString( "B", Font, Brushes.Wheat, 2, 2 );
			base.OnPaint (e);
		}

	}

	
	public class BrandingEnforcer
	{
		public virtual void PrepareForm( Form f )
		{}
	}
}
