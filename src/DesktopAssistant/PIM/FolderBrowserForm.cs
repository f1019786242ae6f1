namespace SyriFen.DesktopAssistant.PIM {
	using System;
	using System.Collections;
	using System.Windows.Forms;
	using SyriFen.PIM;

	/// <summary>
	/// Lets the user check the PIM folders to read contacts from. The roots are the installed PIM
	/// sources; folders load when their node is first expanded. The given TreeInfo gives the check
	/// marks and the expanded nodes to start with; GetTreeInfo hands back the ones chosen.
	/// </summary>
	public class FolderBrowserForm : CheckTreeForm {

		public FolderBrowserForm(TreeInfo treeInfo) {
			// The store holds no TreeInfo before the first import, so null starts with nothing
			// checked.
			this.treeInfo=(treeInfo!=null ? treeInfo : new TreeInfo());
			view=PIMTools.AttachView(this);
		}

		/// <summary>
		/// Fills info with the loaded nodes. A node under a recursive node is left out, since the
		/// recursive one already takes its whole subtree. Only checked or expanded nodes go into
		/// the cache, which is all that PIMTools.ExtractLocations and the next form read.
		/// </summary>
		public void GetTreeInfo(TreeInfo info) {
			GetTreeInfo(info, info.Nodes, Nodes);
		}

		#region overrides

		/// <summary>
		/// Loads the sources for the root level, or the subfolders of the node's folder.
		/// Shadow folders are skipped. Children whose cached state says expanded are expanded,
		/// which loads them in turn.
		/// </summary>
		protected override void BeginPopulate(Node node) {
			ArrayList nodes=new ArrayList();

			try {
				if (node==null) {
					foreach (PIMViewSource source in PIMViewSource.All) {
						if (source.Application.IsInstalled) {
							nodes.Add(CreateNode(new ContactLocation(source), source.DisplayName, true));
						}
					}
				} else {
					ContactLocation parent=(ContactLocation) node.Tag;
					IFolder folder=parent.Resolve(view);

					if (folder!=null) {
						foreach (IFolder child in folder.Folders) {
							if (PIMTools.ShouldDiscardFolder(child))
								continue;

							nodes.Add(CreateNode(new ContactLocation(parent, child), child.Name, child.Folders.Count>0));
						}
					}
				}
			} catch (PIMException ex) {
				EndPopulate(node, new PopulationException(node, ex.Message, ex));
				return;
			}

			EndPopulate(node, (TreeNode[]) nodes.ToArray(typeof(TreeNode)));

			foreach (Node child in nodes) {
				NodeInfo info=treeInfo.Cache[((ContactLocation) child.Tag).Key];
				if (info!=null && info.IsExpanded)
					child.Expand();
			}
		}

		protected override void ShowError(PopulationException ex) {
			string id=(ex.Node!=null ? ((ContactLocation) ex.Node.Tag).ID : null);
			ErrorHandling.ShowErrorForException(this, ex.InnerException, id);
		}
		#endregion

		#region private

		TreeInfo treeInfo;
		PIMView view;

		Node CreateNode(ContactLocation location, string text, bool hasFolders) {
			Node node=new Node();
			node.Text=text;
			node.Tag=location;

			NodeInfo info=treeInfo.Cache[location.Key];
			if (info!=null) {
				node.IsChecked=info.IsChecked;
				node.IsRecursive=info.IsRecursive;
			}

			node.NotPopulated=hasFolders;
			return node;
		}

		void GetTreeInfo(TreeInfo info, NodeInfoList list, TreeNodeCollection nodes) {
			foreach (TreeNode treeNode in nodes) {
				Node node=(Node) treeNode;
				// The placeholder child of a node not loaded yet has no location.
				ContactLocation location=node.Tag as ContactLocation;
				if (location==null)
					continue;

				location=location.Clone();
				NodeInfo nodeInfo=new NodeInfo(location.Key);
				location.Data=nodeInfo;
				nodeInfo.Data=location;
				nodeInfo.IsChecked=node.IsChecked;
				nodeInfo.IsRecursive=node.IsRecursive;
				// A partly checked node is kept expanded, so its checked folders load again next
				// time.
				nodeInfo.IsExpanded=node.IsExpanded || node.CheckState==CheckState.Partial || (node.IsChecked && !node.IsRecursive);

				list.Add(nodeInfo);
				if (nodeInfo.IsChecked || nodeInfo.IsExpanded)
					info.Cache.Add(nodeInfo);

				if (!nodeInfo.IsRecursive)
					GetTreeInfo(info, nodeInfo.Nodes, node.Nodes);
			}
		}
		#endregion
	}
}
