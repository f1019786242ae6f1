/*
 * A dialog that shows the Outlook folder hierarchy as a tree that fills in as it is opened, and
 * lets the user pick one folder. On load it attaches a PIM view and adds the root folder node. If
 * DirectoryPath was set beforehand, it walks from that folder up through its parents to select and
 * expand the matching node. A node's subfolders are built only when it first expands. OK stores
 * the chosen folder's ID in DirectoryPath, then either passes the result to the supplied callback
 * or sets DialogResult.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using SyriFen.PIM;
using SyriFen.Controls;
using SyriFen.DesktopAssistant.PIM;
using SyriFen.Search.KMSearch;

namespace SyriFen.KMUserInterface.PropertySheet
{
	public class OutlookFolderBrowser : Form
	{
		private TreeView treeView1;
		private Label label1;
		private Button buttonOK;
		private Button buttonCancel;
		private ImageList imageList1;
		private System.ComponentModel.IContainer components;

		private TreeNode selected_node;
		private String selected_folder;
		/// <summary>
		/// When non-null, FireClosing hands the result to this delegate instead of setting
		/// DialogResult.
		/// </summary>
		private ProcessOutlookFolderBrowserResult call_back;

		public OutlookFolderBrowser(ProcessOutlookFolderBrowserResult call_back)
		{
			this.call_back = call_back;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			Icon = SyriFen.Framework.App.AppIcon;
			label1.ForeColor = Color.Black;
		}


		/// <summary>
		/// Set before the form loads to preselect a folder by its PIM path; after OK it holds the
		/// chosen folder's ID.
		/// </summary>
		public String DirectoryPath
		{
			get { return selected_folder; }
			set { selected_folder = value; }
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OutlookFolderBrowser));
			this.treeView1 = new System.Windows.Forms.TreeView();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.label1 = new SyriFen.Controls.FlatLabel();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// treeView1
			// 
			resources.ApplyResources(this.treeView1, "treeView1");
			this.treeView1.FullRowSelect = true;
			this.treeView1.ImageList = this.imageList1;
			this.treeView1.ItemHeight = 16;
			this.treeView1.Name = "treeView1";
			this.treeView1.Sorted = true;
			this.treeView1.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.OnCollapse);
			this.treeView1.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView1_BeforeExpand);
			this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
			this.treeView1.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.OnExpand);
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "");
			this.imageList1.Images.SetKeyName(1, "");
			this.imageList1.Images.SetKeyName(2, "");
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Click += new System.EventHandler(this.OnOK);
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Click += new System.EventHandler(this.OnCancel);
			// 
			// OutlookFolderBrowser
			// 
			this.AcceptButton = this.buttonOK;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.treeView1);
			this.HelpButton = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "OutlookFolderBrowser";
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.OnLoad);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Populate stays true while the node holds only its placeholder child, and is cleared on
		/// first expansion so children are built once.
		/// </summary>
		class NodeTag
		{
			public IFolder Folder;
			public bool Populate;
			public NodeTag(IFolder folder, bool pop)
			{
				Folder = folder;
				Populate = pop;
			}
		}

		/// <summary>
		/// Image index 0 is the default, 1 is used for calendars and 2 for address books. A folder
		/// with subfolders gets a "DummyNode" child so the tree shows an expand marker before its
		/// real children exist.
		/// </summary>
		private TreeNode InitNode(IFolder f)
		{
			TreeNode n = new TreeNode(f.Name, 0, 0);
			if (f.FolderType == FolderType.Calendar)
			{
				n.ImageIndex = 1;
				n.SelectedImageIndex = 1;
			}
			else if (f.FolderType == FolderType.AddressBook)
			{
				n.ImageIndex = 2;
				n.SelectedImageIndex = 2;
			}
			if (f.Folders.Count > 0)
			{
				n.Nodes.Add(new TreeNode("DummyNode", 0, 0));
				n.Tag = new OutlookFolderBrowser.NodeTag(f, true);
			}
			else
			{
				n.Tag = new OutlookFolderBrowser.NodeTag(f, false);
			}
			return n;
		}

		private void PopulateNode(TreeNode parent_node, ICollection coll)
		{
			// Removes the placeholder before the real child nodes are added.
			parent_node.Nodes.Clear();
			ArrayList list = new ArrayList();
			foreach (IFolder i in coll)
			{
				list.Add(InitNode(i));
			}
			parent_node.Nodes.AddRange((TreeNode[])list.ToArray(typeof(TreeNode)));
		}

		/// <summary>
		/// Recurses up folder.Parent until it reaches the folder matching root's tag, then selects
		/// and expands nodes on the way back down. Expanding fires BeforeExpand, which builds the
		/// next level. For root→Inbox→Sub, the root matches and expands, Inbox is found among its
		/// children and expanded, then Sub is found among Inbox's children. The result is null if
		/// the parent chain ends without reaching root.
		/// </summary>
		private TreeNodeCollection Select(TreeNode root, IFolder folder)
		{
			OutlookFolderBrowser.NodeTag ntag = (OutlookFolderBrowser.NodeTag)root.Tag;
			if (folder == null)
			{
				return null;
			}
			if (ntag.Folder.ID == folder.ID)
			{
				root.TreeView.SelectedNode = root;
				root.Expand();
				return root.Nodes;
			}

			TreeNodeCollection coll = Select(root, folder.Parent);
			if (coll != null)
			{
				foreach (TreeNode i in coll)
				{
					OutlookFolderBrowser.NodeTag ntag2 = (OutlookFolderBrowser.NodeTag)i.Tag;
					if (ntag2.Folder.ID == folder.ID)
					{
						i.TreeView.SelectedNode = i;
						i.Expand();
						return i.Nodes;
					}
				}
			}
			return null;

		}

		private void OnLoad(object sender, EventArgs e)
		{
			PIMView view = PIMTools.AttachView(this);
			try
			{
				IFolder root = view.GetObject("pim://outlook/", WellKnownObject.RootFolder) as IFolder;
				TreeNode root_node = InitNode(root);
				treeView1.Nodes.Add(root_node);
				root_node.Expand();

				if (selected_folder != null)
				{
					IFolder sel = view.GetObject(selected_folder) as IFolder;
					Select(root_node, sel);
				}
			}
			catch (PIMException ex)
			{
				Application.Log.LogException("OutlookFolderBrowser", ex);
			}
		}


		private void OnExpand(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{

		}

		private void OnCollapse(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{

		}

		private void FireClosing(DialogResult res)
		{
			if (call_back != null)
			{
				call_back(res);
				return;
			}
			this.DialogResult = res;
		}

		private void OnOK(object sender, EventArgs e)
		{
			// With nothing selected, OK leaves the dialog open and unchanged.
			selected_node = treeView1.SelectedNode;
			if (selected_node == null)
			{
				return;
			}
			OutlookFolderBrowser.NodeTag ntag = (OutlookFolderBrowser.NodeTag)selected_node.Tag;
			selected_folder = ntag.Folder.ID;
			FireClosing(DialogResult.OK);
		}

		private void treeView1_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			// The finally block sets the OK button's state even if resolving throws. The root
			// node, which has no parent, never enables OK. Other nodes enable it only when
			// ResolvePath gives a non-empty result for their folder ID.
			bool valid = false;
			try
			{

				if (e.Node != null)
				{
					FindRoot(e.Node);
					if (e.Node.Parent != null)
					{
						OutlookFolderBrowser.NodeTag ntag = (OutlookFolderBrowser.NodeTag)e.Node.Tag;
						if (ntag != null)
						{
							valid = OutlookDataSource.ResolvePath(ntag.Folder.ID).Length > 0;
						}
					}
				}
			}
			finally
			{
				buttonOK.Enabled = valid;
			}
		}

		private TreeNode FindRoot(TreeNode node)
		{
			if (node == null)
			{
				return node;
			}
			while (node.Parent != null)
			{
				node = node.Parent;
			}
			return node;
		}

		private void OnCancel(object sender, EventArgs e)
		{
			FireClosing(DialogResult.Cancel);
		}

		private void treeView1_BeforeExpand(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			// Children are loaded only on a node's first expansion, and only for nodes created
			// with subfolders.
			OutlookFolderBrowser.NodeTag ntag = (OutlookFolderBrowser.NodeTag)e.Node.Tag;
			if (ntag.Populate)
			{
				ntag.Populate = false;
				PopulateNode(e.Node, ntag.Folder.Folders);
			}
		}
	}
}
