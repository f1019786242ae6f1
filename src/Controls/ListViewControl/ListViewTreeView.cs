/*
 * Lays out tree rows and drives a ListViewTree for a list view. ListViewTreeRowItem keeps its row
 * data on the mirrored panel, places icon and label by node depth in Update, and toggles a branch
 * when its icon is double-clicked. ListViewTreeViewController gets its tree from the subclass's
 * CreateTreeRoot. GetTree rebuilds the tree, keeps which branches were collapsed, and calls
 * BuildRowDataArray. The ExpandToAndSelect methods find a node, open its ancestors, rebuild the
 * rows, and scroll to and select its row.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using SyriFen.Controls;
using SyriFen.Library;
using System.Reflection;


namespace SyriFen.Controls.ListViewControl {
  #region ListViewTreeRowItem : UserControl, IRowControl
  /// <summary>
  /// Summary description for ListViewTreeRowItem.
  /// </summary>
  public class ListViewTreeRowItem : UserControl, IRowControl {
    private System.ComponentModel.IContainer components = null;

    #region Constructors - ListViewTreeRowItem
    public ListViewTreeRowItem() {
      // This call is required by the Windows.Forms Designer.
      InitializeComponent();

      // Double buffering with all painting in WM_PAINT cuts flicker, and ResizeRedraw repaints the
      // whole row on every resize.
      SetStyle(System.Windows.Forms.ControlStyles.DoubleBuffer, true);
      SetStyle(System.Windows.Forms.ControlStyles.UserPaint, true);
      SetStyle(System.Windows.Forms.ControlStyles.AllPaintingInWmPaint, true);
      SetStyle(System.Windows.Forms.ControlStyles.ResizeRedraw, true);

      Assembly thisAssembly = Assembly.GetExecutingAssembly();
      // The folder images and LabelOffset are static, so the first row built loads them and later
      // rows reuse them; a 16-pixel-wide open folder image gives LabelOffset 18.
      if (OpenFolderImage == null) {
        OpenFolderImage = Gfx.LoadImage(thisAssembly, "SyriFen.Controls.Resources.icon_folderopen.gif");
        ClosedFolderImage = Gfx.LoadImage(thisAssembly, "SyriFen.Controls.Resources.icon_folderclosed.gif");
        LabelOffset = OpenFolderImage.Width + 2;
      }
    }
    #endregion

    #region Disposal - OnDispose
    protected override void Dispose(bool disposing) {
      if (disposing) {
        if (components != null)
          components.Dispose();

        // The image is only detached, not disposed, since the folder images are static and shared
        // across rows.
        if (iconPictureBox != null)
          iconPictureBox.Image = null;

      }
      base.Dispose(disposing);
    }
    #endregion

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.iconPictureBox = new System.Windows.Forms.PictureBox();
      this.mirroredPanel = new SyriFen.Controls.LeveledMirrorablePanel();
      ((System.ComponentModel.ISupportInitialize)(this.iconPictureBox)).BeginInit();
      this.mirroredPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // iconPictureBox
      // 
      this.iconPictureBox.Location = new System.Drawing.Point(2, 1);
      this.iconPictureBox.Name = "iconPictureBox";
      this.iconPictureBox.Size = new System.Drawing.Size(16, 16);
      this.iconPictureBox.TabIndex = 2;
      this.iconPictureBox.TabStop = false;
      this.iconPictureBox.DoubleClick += new System.EventHandler(this.iconPictureBox_DoubleClick);
      this.iconPictureBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this.iconPictureBox_MouseMove);
      // 
      // mirroredPanel
      // 
      this.mirroredPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.mirroredPanel.BackColor = System.Drawing.Color.Transparent;
      this.mirroredPanel.Controls.Add(this.iconPictureBox);
      this.mirroredPanel.Location = new System.Drawing.Point(0, 0);
      this.mirroredPanel.Name = "mirroredPanel";
      this.mirroredPanel.Size = new System.Drawing.Size(250, 19);
      this.mirroredPanel.TabIndex = 3;
      // 
      // ListViewTreeRowItem
      // 
      this.AllowDrop = true;
      this.Controls.Add(this.mirroredPanel);
      this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.Name = "ListViewTreeRowItem";
      this.Size = new System.Drawing.Size(250, 19);
      ((System.ComponentModel.ISupportInitialize)(this.iconPictureBox)).EndInit();
      this.mirroredPanel.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion

    #region Properties - Data, Control, RowData (protected)
    protected PictureBox iconPictureBox;
    protected LeveledMirrorablePanel mirroredPanel;

    protected static Image OpenFolderImage;
    protected static Image ClosedFolderImage;

    private static int LabelOffset = 0;				// distance labels need to be offset from node icons

    protected IRowData RowData { get { return (mirroredPanel != null) ? mirroredPanel.rowData : null; } set { if (mirroredPanel != null) mirroredPanel.rowData = value; } }

    // Subclasses need to set this to the correct values when updating the row
    protected int labelLeft = 0;
    protected int iconLeft = 0;
    #endregion

    #region IRowControl Implementation - Data, Control
    public virtual IRowData Data { get { return mirroredPanel != null ? mirroredPanel.rowData : null; } }
    public virtual Control Control { get { return this; } }
    #endregion

    #region IRowControl Implementation - Update
    public virtual void Update(IRowData row) {
      this.RowData = row;

      if (this.RowData != null) {
        ListViewTreeNode thisTreeNode = this.RowData.Data as ListViewTreeNode;

        if (thisTreeNode != null) {
          // Each level indents 13 pixels past a 2-pixel margin: level 1 gives 2, level 3 gives 28.
          // A payload that is not a node leaves iconLeft at its previous value.
          iconLeft = (thisTreeNode.level - 1) * 13 + 2;
        }

        //
        // Folders needs more room then everything else to show the 16x16 image.
        //
        if (RowData.Data is ListViewTreeBranch) {
          // With LabelOffset 18, a level-3 branch gets labelLeft 46, while a leaf's label starts
          // at its iconLeft.
          labelLeft = iconLeft + ListViewTreeRowItem.LabelOffset;
        }
        else {
          labelLeft = iconLeft;
        }
      }
      else {
        this.iconPictureBox.Visible = false;
        this.Invalidate();
      }
    }
    #endregion

    #region Event Handlers - ListViewTreeRowItem, icmpictureBox
    protected virtual void iconPictureBox_DoubleClick(object sender, System.EventArgs e) {

      // Only the branch's links in the tree change here; this handler does not rebuild the rows or
      // repaint.
      ListViewTreeBranch branch = RowData.Data as ListViewTreeBranch;
      if (branch != null) {
        branch.ExpandOrCollapse();
      }
    }

    protected virtual void iconPictureBox_MouseMove(object sender, MouseEventArgs e) {
      // Forwards moves over the icon to the row's own MouseMove; the args pass unchanged, so
      // coordinates are relative to the picture box.
      OnMouseMove(e);
    }
    #endregion

  }
  #endregion

  #region class ListViewTreeViewController : ArrayListViewController
  public class ListViewTreeViewController : ArrayListViewController {
    // note: tree nodes overwrite prev and next pointers while constructing tree
    protected ListViewTree theTree;

    /// <summary>
    /// True until the first GetTree, which builds the constructor's tree instead of replacing it.
    /// </summary>
    private bool initializing = true;

    public ListViewTreeViewController() {
      // CreateTreeRoot runs from this base constructor, so an override sees a subclass's field
      // initializers but nothing its constructor body sets.
      theTree = this.CreateTreeRoot();
    }

    protected virtual ListViewTree CreateTreeRoot() {
      throw new ApplicationException("Subclass must implement CreateTreeRoot!");
    }

    protected void GetTree() {
      ArrayList allBranchIds = null;
      if (!this.initializing) {
        // Both id lists are read from the old tree before it is replaced; the CollapsedBranchIds
        // getter recomputes them from current expanded states.
        allBranchIds = this.theTree.GetAllBranchIds();
        ArrayList collapsedIds = this.theTree.CollapsedBranchIds;

        this.theTree = CreateTreeRoot();
        // A fresh tree has not built yet, so its first BuildTree applies these ids instead of
        // reading them back from itself.
        this.theTree.CollapsedBranchIds = collapsedIds;
      }
      else {
        this.initializing = false;
      }

      theTree.BuildTree();


      // Branches whose ids were absent from the previous tree are toggled, which collapses
      // branches new since the last build; skipped on the first call.
      if (allBranchIds != null) {
        this.theTree.CollapseUnknownBranches(allBranchIds);
      }

      this.BuildRowDataArray();
    }

    /// <summary>
    /// Go to a row item and select it if we can find it in the row data list.
    /// </summary>
    /// <param name="treeNode"></param>
    /// <returns></returns>
    private IRowData GoToAndSelect(ListViewTreeNode treeNode) {
      IRowData result = null;

      bool found = false;
      int i;
      for (i = 0; i < RowData.Count; i++) {
        result = RowData[i] as IRowData;

        if (result != null) {
          ListViewTreeNode nextTreeNode = result.Data as ListViewTreeNode;
          if (nextTreeNode != null && nextTreeNode == treeNode) {
            found = true;
            break;
          }
        }
      }

      // Scrolls only when the row is off screen: with TopRow 10 and 20 rows visible, row 5 sets
      // TopRow to 5, row 35 sets it to 35, and row 15 leaves it.
      if (found) {
        //
        // Go to row index.
        //
        if (i < TopRow) {
          TopRow = Math.Max(0, i);
        }
        else if (i >= (TopRow + View.RowsVisible)) {
          TopRow = i;
        }

        //
        // Select row.
        //
        Select(result);
        return result;
      }

      return null;
    }

    /// <summary>
    /// Expand to and select a node.
    /// </summary>
    /// <param name="node"></param>
    /// <returns></returns>
    private IRowData ExpandToAndSelectNode(ListViewTreeNode node) {
      if (node == null)
        return null;

      // Ancestors are expanded first so the node is linked into the visible chain; rows are
      // rebuilt from that, and only then can the node's row be found.
      theTree.ExpandParentBranches(node);
      BuildRowDataArray();
      if (View.Control != null && View.Control.Parent != null) {
        View.Control.Parent.Refresh();
      }
      IRowData selected = GoToAndSelect(node);
      UpdateView();
      return selected;
    }

    /// <summary>
    /// Expand to and select a leaf based on a leaf ID.
    /// </summary>
    /// <param name="leafId"></param>
    /// <returns></returns>
    public IRowData ExpandToAndSelectLeaf(int leafId) {
      return ExpandToAndSelectNode(theTree.FindLeaf(leafId));
    }

    /// <summary>
    /// Expand to and select a leaf based on a leaf ID in a specific branch
    /// </summary>
    /// <param name="leafId"></param>
    /// <param name="branchId"></param>
    /// <returns></returns>
    public IRowData ExpandToAndSelectLeafInBranch(int leafId, int branchId) {
      return ExpandToAndSelectNode(theTree.FindLeafInBranch(leafId, branchId));
    }

    /// <summary>
    /// Expand to and select a branch.
    /// </summary>
    /// <param name="nodeId"></param>
    /// <returns></returns>
    public IRowData ExpandToAndSelectBranch(int nodeId) {
      return ExpandToAndSelectNode(theTree.FindBranch(nodeId));
    }

    /// <summary>
    /// Does nothing here; GetTree and ExpandToAndSelectNode rely on an override to refill RowData.
    /// </summary>
    public virtual void BuildRowDataArray() {
    }
  }
  #endregion
}
