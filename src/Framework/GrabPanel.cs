namespace SyriFen.Framework
{
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	using SyriFen.Library;

	/// <summary>
	/// Summary description for GrabPanel.
	/// </summary>
	public class GrabPanel : System.Windows.Forms.Panel
	{
		/// <summary>
		/// Drag mouse capturer
		/// </summary>
		private MouseCapturer dragMouseCapturer;
		/// <summary>
		/// By default, dragging the panel moves its form.
		/// </summary>
		private bool dragsForm = true;

		/// <summary>
		/// Event raised when the panel receives a MouseMove and the left or right mouse
		/// button is down.
		/// </summary>
		public event SyriFen.Library.MouseMoveEventHandler MouseDrag;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private readonly System.ComponentModel.Container components = null;

		/// <summary>
		/// Constructor
		/// </summary>
		public GrabPanel()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Don't flicker!!
			this.SetStyle(ControlStyles.DoubleBuffer, true);
			// DoubleBuffer takes effect only together with UserPaint and AllPaintingInWmPaint.
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.ResizeRedraw, true);
			
			dragMouseCapturer = new SyriFen.Library.MouseCapturer();
			// The capturer reports moves with deltas for this panel's mouse input and is detached
			// again in Dispose.
			dragMouseCapturer.subscribe(this);
			dragMouseCapturer.MouseMove += new MouseMoveEventHandler(this.OnDragPanelMouseMove);
		}


		private bool disposed = false;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// This flag is set before teardown so that drag callbacks arriving during or after
			// disposal return early.
			disposed = true;
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
                if (dragMouseCapturer != null)
                {
                    // The capturer is unsubscribed and its handler removed before the reference is
                    // dropped.
                    dragMouseCapturer.unsubscribe(this);
                    dragMouseCapturer.MouseMove -= new MouseMoveEventHandler(this.OnDragPanelMouseMove);
                    dragMouseCapturer = null;
                }
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			// 
			// GrabPanel
			// 
			this.Name = "GrabPanel";
			this.Size = new System.Drawing.Size(296, 136);
		}
		#endregion

		#region properties
		/// <summary>
		/// Gets or sets whether or not dragging the panel drags its parent form.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(true)]
		[Category("Behavior")]
		[Description("Determines whether or not clicking and dragging the panel drags its parent form.")]
		public bool DragsForm
		{
			get{return dragsForm;}
			set{dragsForm = value;}
		}
		#endregion
		
		#region OnDragPanelMouseMove
		/// <summary>
		/// Panel has been clicked and dragged.
		/// </summary>
		/// <param name="sender">Instance of the GrabPanel</param>
		/// <param name="args">MouseEventArgs specific to the Mouse event which has occurred.</param>
		/// <param name="dx">Delta X since click.</param>
		/// <param name="dy">Delta Y since click.</param>
		/// <seealso cref="MouseMoveEventHandler">MouseMoveEventHandler</seealso>
		private void OnDragPanelMouseMove(object sender, MouseEventArgs args,
			int dx, int dy)
		{
			if(disposed)
				return;
			if (dragsForm == false)
				return;

			// Only the left button, alone or together with the right, moves the form. The right
			// button alone does nothing.
			if (args.Button == MouseButtons.Left 
				|| args.Button == (MouseButtons.Left | MouseButtons.Right))
			{
				Form parentForm = this.FindForm();
				parentForm.Location = new Point(parentForm.Left + dx, parentForm.Top + dy);
			
				
				// MouseDrag is raised only after the form has moved. It is never raised while
				// DragsForm is false.
				if(MouseDrag != null)
					MouseDrag(this, args, dx, dy);
			}
		}
		#endregion
	}
}
