/*
 * Base for list-view row controls that paint themselves double-buffered. On every paint and on
 * each AppColors change, the background is picked from the row's selection state, and a dotted
 * focus border is drawn on top. A click on the background hands focus to the parent.
 */
using System.Windows.Forms;
using System.ComponentModel;
using SyriFen.Controls.Library;

namespace SyriFen.Controls.ListViewControl
{
	public class RowControlBase : UserControl, IRowControl
	{
		#region Variable Declarations

		protected System.ComponentModel.IContainer components;
		protected IRowData rowData;

		#endregion

		#region Protected Constructors

		protected RowControlBase()
		{
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.ResizeRedraw, true);

			InitializeComponent();

			MouseDown += new MouseEventHandler(OnControlBackgroundMouseDown);
			// Dispose removes this subscription again.
			AppColors.Changed += new System.Windows.Forms.MethodInvoker(OnStockPaintObjectsChanged);

			this.TabStop = false;
		}

		#endregion

		#region Public Properties

		public virtual IRowData Data
		{
			get { return rowData; }
		}

		public virtual Control Control
		{
			get { return this; }
		}

		#endregion

		#region Public Methods

		public virtual void Update(IRowData row)
		{
			Invalidate(true);
		}

		public virtual void PaintFocus(PaintEventArgs e)
		{
			// rowData is tested first so Data is never read while no row is attached.
			if (((rowData != null) && (Data.IsFocused)) && (this.Parent.ContainsFocus))
			{
				// Width - 1 and Height - 1 keep the border inside the control; a 200x20 row gets a
				// rectangle from 0,0 to 199,19.
				e.Graphics.DrawRectangle(AppColors.FlatControl.Focus.DottedPen, 0, 0, Width - 1, Height - 1);
			}
		}

		#endregion

		#region Protected Methods

		[System.Runtime.Remoting.Messaging.OneWay]
		protected virtual void OnStockPaintObjectsChanged()
		{
			SetCorrectBackgroundColor();
			UpdateIconColors();
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			// The color is set before base painting so the background is cleared in the color that
			// matches the selection state.
			SetCorrectBackgroundColor();
			base.OnPaint(e);
			PaintFocus(e);
		}

		protected void SetCorrectBackgroundColor()
		{
			if ((rowData != null) && (rowData.IsSelected))
			{
				BackColor = AppColors.FlatArea.Basis.Color;
			}
			else
			{
				BackColor = AppColors.FlatControl.Basis.Color;
			}
		}

		protected virtual void OnControlBackgroundMouseDown(object sender, MouseEventArgs e)
		{
			this.Parent.Focus();
		}

		protected virtual void UpdateIconColors()
		{
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			// A new delegate instance still unsubscribes, because delegate equality compares
			// target and method.
			MouseDown -= new MouseEventHandler(OnControlBackgroundMouseDown);
			AppColors.Changed -= new System.Windows.Forms.MethodInvoker(OnStockPaintObjectsChanged);

			base.Dispose(disposing);
		}

		#endregion

		#region Private Methods

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = AutoScaleMode.Font;
		}

		#endregion
	}
}
