/*
 * Shows a dialog holding a tree whose nodes carry a three-state check mark, drawn as icons from an
 * image list built at load time, and returns OK or Cancel through DialogResult. Clicking a node's
 * icon sets that node and its whole subtree, then recomputes each ancestor's mark bottom-up.
 * Derived forms supply children through BeginPopulate and EndPopulate, either at once or later,
 * while IsPopulating blocks input. Nodes marked NotPopulated keep a placeholder child until they
 * are first expanded.
 */
namespace SyriFen.DesktopAssistant.PIM {
	using System;
	using System.Drawing;
	using System.Collections;
	using System.Windows.Forms;
	using System.ComponentModel;
	using SyriFen.Controls;
	using SyriFen.Controls.Library;
	using SyriFen.Library;

	public class CheckTreeForm : System.Windows.Forms.Form {
		protected ButtonControl okButton;
		protected ButtonControl cancelButton;
		protected DialogBackgroundControl dialogBackgroundControl;
		protected GradientPanel gradientPanel;
		protected SideBarControl sideBarControl;
		protected TitlebarControl titlebarControl;
		protected TreeViewControl treeView;
		protected System.Windows.Forms.ImageList imageList1;
		protected ControlBackground controlBackground;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Replaces the designer's fixed tree colors with the shared AppColors values and follows
		/// later changes to them.
		/// </summary>
		public CheckTreeForm() {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// stock colors
			treeView.BackColor=AppColors.FlatArea.Basis.Color;
			treeView.ForeColor=AppColors.FlatControl.Text.Color;

			AppColors.Changed+=new MethodInvoker(OnStockPaintObjectsChanged);
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				// Drops the subscription made in the constructor, so color changes no longer reach
				// a disposed form.
				AppColors.Changed-=new MethodInvoker(OnStockPaintObjectsChanged);
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CheckTreeForm));
			this.sideBarControl = new SyriFen.Controls.SideBarControl();
			this.gradientPanel = new SyriFen.Controls.GradientPanel();
			this.controlBackground = new SyriFen.Controls.ControlBackground();
			this.cancelButton = new SyriFen.Controls.ButtonControl();
			this.okButton = new SyriFen.Controls.ButtonControl();
			this.dialogBackgroundControl = new SyriFen.Controls.DialogBackgroundControl();
			this.treeView = new SyriFen.Controls.TreeViewControl();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.titlebarControl = new SyriFen.Controls.TitlebarControl();
			this.gradientPanel.SuspendLayout();
			this.controlBackground.SuspendLayout();
			this.dialogBackgroundControl.SuspendLayout();
			this.SuspendLayout();
			// 
			// sideBarControl
			// 
			this.sideBarControl.CloseButton_ToolTip = "";
			this.sideBarControl.CollapseButton_ToolTip = "";
			this.sideBarControl.Collapsed = false;
			this.sideBarControl.Dimmed = false;
			resources.ApplyResources(this.sideBarControl, "sideBarControl");
			this.sideBarControl.ExpandButton_ToolTip = "";
			this.sideBarControl.HasCloseButton = true;
			this.sideBarControl.HasCollapseExpandButton = false;
			this.sideBarControl.HasMinimizeButton = false;
			this.sideBarControl.MinimizeButton_ToolTip = "";
			this.sideBarControl.Name = "sideBarControl";
			this.sideBarControl.Resizable = true;
			this.sideBarControl.UserMovable = true;
			this.sideBarControl.CloseButtonClick += new SyriFen.Controls.SideBarControl.SideBarButtonClickHandler(this.sideBarControl_CloseButtonClick);
			// 
			// gradientPanel
			// 
			this.gradientPanel.Controls.Add(this.controlBackground);
			this.gradientPanel.Controls.Add(this.dialogBackgroundControl);
			this.gradientPanel.Controls.Add(this.titlebarControl);
			resources.ApplyResources(this.gradientPanel, "gradientPanel");
			this.gradientPanel.Name = "gradientPanel";
			this.gradientPanel.PanelBorderStyle.Bottom = true;
			this.gradientPanel.PanelBorderStyle.Dark = false;
			this.gradientPanel.PanelBorderStyle.Left = true;
			this.gradientPanel.PanelBorderStyle.Right = true;
			this.gradientPanel.PanelBorderStyle.Top = false;
			// 
			// controlBackground
			// 
			resources.ApplyResources(this.controlBackground, "controlBackground");
			this.controlBackground.BackColor = System.Drawing.Color.Transparent;
			this.controlBackground.Controls.Add(this.cancelButton);
			this.controlBackground.Controls.Add(this.okButton);
			this.controlBackground.Name = "controlBackground";
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.cancelButton.Image = null;
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Click += new System.EventHandler(this.OnCancelClick);
			// 
			// okButton
			// 
			this.okButton.BackColor = System.Drawing.Color.Transparent;
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.okButton.Image = null;
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
			this.okButton.Name = "okButton";
			this.okButton.Click += new System.EventHandler(this.OnOKClick);
			// 
			// dialogBackgroundControl
			// 
			resources.ApplyResources(this.dialogBackgroundControl, "dialogBackgroundControl");
			this.dialogBackgroundControl.Controls.Add(this.treeView);
			this.dialogBackgroundControl.Dark = false;
			this.dialogBackgroundControl.Name = "dialogBackgroundControl";
			// 
			// treeView
			// 
			resources.ApplyResources(this.treeView, "treeView");
			this.treeView.BackColor = System.Drawing.Color.FromArgb(205, 219, 239);
			this.treeView.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.treeView.FullRowSelect = true;
			this.treeView.ImageList = this.imageList1;
			this.treeView.ItemHeight = 18;
			this.treeView.Name = "treeView";
			this.treeView.Sorted = true;
			this.treeView.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.OnBeforeExpand);
			this.treeView.BeforeCollapse += new System.Windows.Forms.TreeViewCancelEventHandler(this.OnBeforeCollapse);
			this.treeView.IconClicked += new System.Windows.Forms.TreeViewEventHandler(this.OnIconClick);
			this.treeView.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.OnBeforeSelect);
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Red;
			this.imageList1.Images.SetKeyName(0, "");
			this.imageList1.Images.SetKeyName(1, "");
			this.imageList1.Images.SetKeyName(2, "");
			// 
			// titlebarControl
			// 
			this.titlebarControl.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.titlebarControl, "titlebarControl");
			this.titlebarControl.LogoImage = ((System.Drawing.Image)(resources.GetObject("titlebarControl.LogoImage")));
			this.titlebarControl.Name = "titlebarControl";
			// 
			// CheckTreeForm
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.gradientPanel);
			this.Controls.Add(this.sideBarControl);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.KeyPreview = true;
			this.Name = "CheckTreeForm";
			this.gradientPanel.ResumeLayout(false);
			this.controlBackground.ResumeLayout(false);
			this.dialogBackgroundControl.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		#region overrides

		/// <summary>
		/// Set through Locked; together with IsPopulating it makes the tree refuse expand,
		/// collapse, select and icon clicks.
		/// </summary>
		bool locked;

		/// <summary>
		/// The side bar is drawn dimmed while the form is inactive and normal while it is active.
		/// </summary>
		protected override void OnActivated(EventArgs e) {
			sideBarControl.Dimmed=false;
			base.OnActivated(e);
		}

		protected override void OnDeactivate(EventArgs e) {
			sideBarControl.Dimmed=true;
			base.OnDeactivate(e);
		}

		protected virtual void OnStockPaintObjectsChanged() {
			// flat stock colors
			treeView.BackColor=AppColors.FlatArea.Basis.Color;
			treeView.ForeColor=AppColors.FlatControl.Text.Color;
			// Passing true repaints the child controls too, so the tree shows the new colors.
			Invalidate(true);
		}

		private void sideBarControl_CloseButtonClick() {
			// Closing from the side bar counts as Cancel.
			OnCancel();
		}

		protected override CreateParams CreateParams {
			get {
				CreateParams cp=base.CreateParams;
				cp.Style |= 0x000A0000;
				cp.Style &= ~0x00010000;
				return cp;
			}
		}

		protected virtual void OnOK() {
			// DialogResult is set before Close so the caller of ShowDialog reads OK.
			DialogResult=DialogResult.OK;
			Close();
		}

		protected virtual void OnCancel() {
			DialogResult=DialogResult.Cancel;
			Close();
		}
		#endregion

		#region tree logic

		/// <summary>
		/// Keeps three pieces of state apart: IsChecked is the user's own choice for this node,
		/// IsRecursive means the node and its whole subtree are checked, and CheckState is the
		/// shown mark, whose integer value is also the image index.
		/// </summary>
		public class Node : TreeNode {
			#region public

			public Node() {
				checkState=CheckState.None;
				ImageIndex=(int) checkState;
				SelectedImageIndex=(int) checkState;
			}

			public bool NotPopulated {
				get { return notPopulated; }
				set {
					notPopulated=value;
					// The empty placeholder child makes the tree draw an expand glyph, so the
					// first expansion reaches OnBeforeExpand, which loads the real children.
					if (notPopulated) {
						Collapse();
						Nodes.Clear();
						Nodes.Add(new CheckTreeForm.Node());
					}
				}
			}

			public CheckTreeForm.CheckState CheckState {
				get { return checkState; }
				set {
					checkState=value;
					int i=(int) value;
					ImageIndex=i;
					SelectedImageIndex=i;
				}
			}

			public bool IsChecked {
				get { return isChecked; }
				set { isChecked=value; }
			}

			public bool IsRecursive {
				get { return isRecursive; }
				set { isRecursive=value; }
			}

			#endregion

			#region private

			bool notPopulated;
			bool isChecked;
			bool isRecursive;
			CheckTreeForm.CheckState checkState;
			#endregion
		}

		public class PopulationException : Exception {
			public PopulationException(Node node, string message, Exception ex) : base(message, ex) {
				this.node=node;
			}

			public Node Node {
				get { return node; }
			}

			#region private

			Node node;
			#endregion
		}

		/// <summary>
		/// The order must match the order of the images built in OnLoad, because the values are
		/// used as image indexes 0, 1 and 2.
		/// </summary>
		public enum CheckState {
			None,
			Partial,
			Full
		}

		//--- code ------------------------------------------------------------

		void CascadeState(Node node, bool check) {
			// Sets this node and every descendant, placeholders included, to checked-and-recursive
			// or fully cleared.
			node.CheckState=(check ? CheckState.Full : CheckState.None);
			node.IsChecked=check;
			node.IsRecursive=check;
			CascadeState(node.Nodes, check);
		}

		void CascadeState(ICollection nodes, bool check) {
			foreach (Node node in nodes)
				CascadeState(node, check);
		}

		/// <summary>
		/// Recomputes one node's mark from its own choice and its children's state only, without
		/// descending; callers must validate the children first. A checked node is Full, and
		/// recursive only if every child is recursive, so a checked node with no children counts as
		/// recursive. An unchecked node is Partial as soon as any child has a mark.
		/// </summary>
		void Validate(Node node) {
			if (node.IsChecked) {
				bool isTreeRecursive=true;
				foreach (Node child in node.Nodes) {
					if (!child.IsRecursive) {
						isTreeRecursive=false;
						break;
					}
				}
				node.CheckState=CheckState.Full;
				node.IsRecursive=isTreeRecursive;
			} else {
				CheckState checkState=CheckState.None;
				foreach (Node child in node.Nodes) {
					if (child.CheckState!=CheckState.None) {
						checkState=CheckState.Partial;
						break;
					}
				}
				node.CheckState=checkState;
				node.IsRecursive=false;
			}
		}

		void CascadeValidate(Node node) {
			// A recursive node forces its whole subtree to checked, which is how newly loaded
			// children under a recursive node come out checked.
			if (node.IsRecursive) {
				node.CheckState=CheckState.Full;
				node.IsChecked=true;
				CascadeState(node.Nodes, true);
			} else {
				// Children are validated before the node itself because Validate reads their
				// finished state.
				CascadeValidate(node.Nodes);
				Validate(node);
			}
		}

		void CascadeValidate(ICollection nodes) {
			foreach (Node node in nodes)
				CascadeValidate(node);
		}

		void OnIconClick(object sender, TreeViewEventArgs e) {
			if (InputDisabled)
				return;
			
			Node node=(Node) e.Node;
			// Toggles the node's own choice; the shown mark follows from SetCheck.
			SetCheck(node, !node.IsChecked);
		}
		
		/// <summary>
		/// Applies the new state downward, then re-validates each ancestor up to the root. For
		/// example, unchecking one leaf under a checked, recursive parent leaves the parent Full
		/// because its IsChecked is still true, but its IsRecursive becomes false.
		/// </summary>
		public void SetCheck(Node node, bool state) {
			CascadeState(node, state);
			while (node.Parent!=null) {
				node=(Node) node.Parent;
				Validate(node);
			}
		}

		protected override void OnLoad(EventArgs e) {
			// The image list's pictures (this form's and a derived form's) are blank placeholders:
			// its check marks (in CheckState's order: none, partial, full) are drawn as the system
			// draws a check box, on the list's transparent colour.
			imageList1.Images.Clear();
			foreach (ButtonState state in new ButtonState[] { ButtonState.Normal, ButtonState.Checked | ButtonState.Inactive, ButtonState.Checked }) {
				Bitmap mark=new Bitmap(imageList1.ImageSize.Width, imageList1.ImageSize.Height);
				using (Graphics g=Graphics.FromImage(mark)) {
					g.Clear(imageList1.TransparentColor);
					ControlPaint.DrawCheckBox(g, 1, 1, mark.Width-3, mark.Height-3, state|ButtonState.Flat);
				}
				imageList1.Images.Add(mark);
			}
			treeView.LineColor=Color.Black;
			// Null asks for the root level of the tree.
			Populate(null);
			base.OnLoad(e);
		}

		protected virtual bool IsPopulating {
			get { return false; }
		}

		/// <summary>
		/// The default returns an empty child list at once; derived forms override it, possibly
		/// finishing later through one of the EndPopulate overloads.
		/// </summary>
		protected virtual void BeginPopulate(Node node) {
			EndPopulate(node, new TreeNode[] {});
		}

		protected void EndPopulate(Node node, PopulationException ex) {
			ShowError(ex);
			EndPopulate();
		}

		protected void EndPopulate(Node node, TreeNode[] nodes) {
			if (node!=null) {
				// Clearing the flag first keeps the placeholder from being put back before the
				// real children replace it.
				node.NotPopulated=false;
				node.Nodes.Clear();
				node.Nodes.AddRange(nodes);
				// Expanded inside an update, Mono's tree repaints instead of scrolling the window,
				// which waits for an X event that another thread's message loop takes.
				treeView.BeginUpdate();
				node.Expand();
				treeView.EndUpdate();
				// Only the expanded subtree is validated; the node's ancestors keep their current
				// marks.
				CascadeValidate(node);
			} else {
				treeView.Nodes.Clear();
				treeView.Nodes.AddRange(nodes);
				CascadeValidate(treeView.Nodes);
			}

			EndPopulate();
		}

		void EndPopulate() {
			treeView.Cursor=Cursors.Arrow;
			treeView.Focus();
			okButton.Enabled=true;
		}

		/// <summary>
		/// BeginPopulate may already finish synchronously and re-enable OK, so the wait cursor is
		/// only shown if the derived form still reports that it is populating after the call
		/// returns.
		/// </summary>
		void Populate(Node node) {
			BeginPopulate(node);

			if (IsPopulating) {
				treeView.Cursor=Cursors.WaitCursor;
				okButton.Enabled=false;
			}
		}

		bool InputDisabled {
			get { return locked || IsPopulating; }
		}
		#endregion

		#region handlers

		void OnCancelClick(object sender, EventArgs e) {
			OnCancel();
		}
		
		void OnOKClick(object sender, EventArgs e) {
			OnOK();
		}

		void OnBeforeExpand(object sender, TreeViewCancelEventArgs e) {
			try {
				if (InputDisabled) {
					e.Cancel=true;
					return;
				}

				Node node=(Node) e.Node;
				if (node.NotPopulated) {
					// The expansion is cancelled and started again by EndPopulate once the
					// children arrive.
					e.Cancel=true;
					Populate(node);
				}
			} catch (Exception) {
			}
		}

		void OnBeforeCollapse(object sender, System.Windows.Forms.TreeViewCancelEventArgs e) {
			if (InputDisabled) {
				e.Cancel=true;
			}
		}

		void OnBeforeSelect(object sender, System.Windows.Forms.TreeViewCancelEventArgs e) {
			if (InputDisabled) {
				e.Cancel=true;
			}
		}
		#endregion

		#region properties

		protected TreeNodeCollection Nodes {
			get { return treeView.Nodes; }
		}

		public bool Locked {
			get { return locked; }
			set { locked=value; }
		}
		#endregion

		protected virtual void ShowError(PopulationException ex) {
		}

		protected override void OnResize(EventArgs e) {
			// Paints any pending invalid areas before the new size is laid out.
			Update();
			base.OnResize (e);
		}
	}
}
