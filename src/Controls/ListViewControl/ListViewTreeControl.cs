using System;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Collections;

namespace SyriFen.Controls.ListViewControl
{
	#region  class ListViewTree 
	/// <summary>
	/// This represents the top level of the tree, a root branch which encapsulates all
	/// other branches and leaves, to a give depth.
	/// </summary>
	public class ListViewTree {
  	/// <summary>
  	/// Reset to zero and recounted on every BuildTree, so it only reflects the last build.
  	/// </summary>
  	private int totalLeaves = 0;
    /// <summary>
    /// Ids of branches to collapse on the next BuildTree. Null means no branch is collapsed during
    /// the build.
    /// </summary>
    private ArrayList collapsedBranchIds;
    /// <summary>
    /// False until the first BuildTree finishes. Later builds recapture the collapsed ids from the
    /// current tree before repopulating it.
    /// </summary>
    private bool rebuilding = false;

    public ListViewTreeBranch rootBranchNode;
    public ListViewTreeNode displayRootBranchNode;
    public int numberOfBranches = 0;

    public int TotalLeaves{
      get{
        return this.totalLeaves;
      }
    }

    /// <summary>
    /// Reading recomputes the list from the current expanded flags, which replaces any list set
    /// earlier.
    /// </summary>
    public ArrayList CollapsedBranchIds{
      get{
        this.GetCollapsedBranchIds();
        return this.collapsedBranchIds;
      }
      set{
        this.collapsedBranchIds = value;
      }
    }

    /// <summary>
    /// A null root is allowed. BuildTree then does nothing.
    /// </summary>
    public ListViewTree(ListViewTreeBranch root) {
      this.rootBranchNode = root;
    }

    /// <summary>
    /// Walks every branch below the root, excluding the root itself, and refreshes numberOfBranches
    /// as a side effect.
    /// </summary>
    private ArrayList GetAllBranchesInTree(){
      ArrayList branchList = new ArrayList();
      this.GetAllBranchesInBranch(this.rootBranchNode, branchList);
      this.numberOfBranches = branchList.Count;
      return branchList;
    }

    private void GetAllBranchesInBranch(ListViewTreeBranch branch, ArrayList list){
      if( branch == null )
        return;

      // Pre-order: each child comes before its own descendants, and then its next peer follows.
      for( ListViewTreeBranch childBranch = branch.firstChildBranch; childBranch != null; childBranch = childBranch.nextPeerBranch ){
        list.Add(childBranch);
        this.GetAllBranchesInBranch(childBranch, list);
      }
    }

    /// <summary>
    /// ExpandOrCollapse toggles, so this relies on each listed branch still being expanded when it
    /// runs, as it is straight after Populate. Branches with ID -1 are never matched. The
    /// branches are counted first, so numberOfBranches tells the tree just built.
    /// </summary>
    private void CollapseBranches(){
      ArrayList branchList = this.GetAllBranchesInTree();
      if( this.collapsedBranchIds == null )
        return;

      foreach(ListViewTreeBranch branch in branchList){
        if( branch.ID != -1 && this.collapsedBranchIds.Contains(branch.ID) ){
          branch.ExpandOrCollapse();
        }
      }
    }

    /// <summary>
    /// this function is used to collapse branches that were defined in a different set than the root branch here.
    /// </summary>
    /// <param name="allBranchIds"></param>
    public void CollapseUnknownBranches(ArrayList allBranchIds){
      // Branches whose id is absent from allBranchIds start collapsed. This also toggles, so each
      // branch must be expanded when it is reached.
      ArrayList branchList = this.GetAllBranchesInTree();
      foreach(ListViewTreeBranch branch in branchList){
        if( branch.ID != -1 && !allBranchIds.Contains( branch.ID ) ){
          branch.ExpandOrCollapse();
        }
      }
    }

    private void GetCollapsedBranchIds(){
      ArrayList branchList = this.GetAllBranchesInTree();
      this.collapsedBranchIds = new ArrayList();
      foreach(ListViewTreeBranch branch in branchList){
        // ID -1 marks a branch without an identity, so its state is not kept across rebuilds.
        if( !branch.expanded && branch.ID != -1 ){
          this.collapsedBranchIds.Add(branch.ID);
        }
      }
    }

    public ArrayList GetAllBranchIds(){
      ArrayList branchList = this.GetAllBranchesInTree();
      ArrayList idList = new ArrayList();

      foreach(ListViewTreeBranch branch in branchList){
        if( branch.ID != -1 ){
          idList.Add(branch.ID);
        }
      }
      return idList;
    }

		/// <summary>
		/// Adds the leaf counts of this branch and all its descendants to totalLeaves. The caller
		/// must zero totalLeaves first.
		/// </summary>
		private void CountLeaves(ListViewTreeBranch branch) {
			for (ListViewTreeBranch childBranch = branch.firstChildBranch; childBranch != null; childBranch = childBranch.nextPeerBranch) {
				CountLeaves(childBranch);
      }
      this.totalLeaves += branch.leafCount;
    }

		/// <summary>
		/// Searches this branch's own leaves before any child branch, so the shallowest match in
		/// the first subtree wins.
		/// </summary>
		private ListViewTreeLeaf FindLeafNode(int id, ListViewTreeBranch currentRoot) {
			ListViewTreeLeaf currentLeaf = currentRoot.firstLeaf;
			while(currentLeaf != null) {
				if (currentLeaf.ID == id)
					return currentLeaf;
				// The leaf chain ends at this branch's last node, or at the first node that is not a
				// leaf, such as a following peer branch, because the cast then yields null.
				currentLeaf = currentLeaf == currentRoot.lastNode ? null : currentLeaf.next as ListViewTreeLeaf;
			}
			for (ListViewTreeBranch currentBranch = currentRoot.firstChildBranch; currentBranch != null; currentBranch = currentBranch.nextPeerBranch) {
				currentLeaf = FindLeafNode(id, currentBranch);
				if (currentLeaf != null)
					return currentLeaf;
			}
			return null;
		}

		/// <summary>
		/// Post-order: descendants are tested before currentRoot, so with duplicate ids the deeper
		/// branch wins. The root itself can also match.
		/// </summary>
		private ListViewTreeBranch FindBranchNode(int id, ListViewTreeBranch currentRoot) {
			for (ListViewTreeBranch currentBranch = currentRoot.firstChildBranch; currentBranch != null; currentBranch = currentBranch.nextPeerBranch) {
				ListViewTreeBranch testBranch = FindBranchNode(id, currentBranch);
				if (testBranch != null)
					return testBranch;
			}
			ListViewTreeBranch b = currentRoot;
			if (b.ID == id)
				return b;
			return null;
		}

		public void BuildTree() {
			if (this.rootBranchNode == null)
				return;

      // Must run before Populate, because Populate relinks the tree. On rebuilds this snapshot
      // replaces any ids assigned through CollapsedBranchIds.
      if( this.rebuilding )
        this.GetCollapsedBranchIds();

			// The root is always expanded, so its children are linked in.
			this.rootBranchNode.expanded = true;
			this.rootBranchNode.Populate();
			// Zeroed before counting, because CountLeaves only adds.
			this.totalLeaves = 0;
			CountLeaves(this.rootBranchNode);
      // Collapsing needs the flattened links that Populate has just built.
      this.CollapseBranches();
			// The root row is never displayed; display starts at the node after it. This is null
			// when the root has no children or leaves.
			this.displayRootBranchNode = this.rootBranchNode.next;
      this.rebuilding = true;
		}

		/// <summary>
		/// Returns null when branchId is not found. The leaf search covers only that branch's
		/// subtree.
		/// </summary>
		public ListViewTreeLeaf FindLeafInBranch(int id, int branchId) {
			ListViewTreeBranch branch = this.FindBranch(branchId);
			if (branch == null)
				return null;
			return FindLeafNode(id, branch);
		}

    public ListViewTreeLeaf FindLeaf(int id){
      return FindLeafNode(id, this.rootBranchNode );
    }

		public ListViewTreeBranch FindBranch(int id) {
			return FindBranchNode(id, this.rootBranchNode);
		}

		public void ExpandParentBranches(ListViewTreeNode node) {
			if (node == null)
				return;
			// Climbs through every ancestor up to the root, expanding the nearest ones first.
			for (ListViewTreeBranch parent = node.parent; parent != null; parent = parent.parent) {
				if (!parent.expanded)
					parent.ExpandOrCollapse();
			}
		}
	}
	#endregion



	#region class ListViewTreeNode - base class of leaves and branches, has parent
	/// <summary>
	/// Summary description for TreeNode.
	/// </summary>
	public class ListViewTreeNode : IDisposable {
		/// <summary>
		/// -1 means no id. Such nodes are skipped when collapsed state is saved or compared.
		/// </summary>
		public int ID = -1;						// identifying key
		public ListViewTreeBranch parent;		// points to branch to which this node is attached
		public ListViewTreeNode next;			// points to next node in the branch parent, to peer branch or own child
		public ListViewTreeNode prev;			// points to previous nodes, used to traverse tree from end
		/// <summary>
		/// The root stays at 0 and each child gets its parent's level + 1. Rows use this for
		/// indentation.
		/// </summary>
		public int level = 0;					// indicates depth in tree of branches

		public ListViewTreeNode(ListViewTreeBranch parent) {
			this.parent = parent;
		}

    /// <summary>
    /// This always throws unless a subclass overrides it.
    /// </summary>
    public virtual void Dispose() {
      throw new ApplicationException("Subclass of ListViewTreeNode must implement dispose!");
    }
  }
	#endregion

	// lowest level is to get the basic branch structure and and count how many leaves there are in total.
	// second level is to break the list into segements of visible nodes for display and scrolling.


  #region class ListViewTreeBranch - provides organization to components of the tree, i.e. display heading
  /// <summary>
  /// Summary description for TreeBranch.
  /// </summary>
  public class ListViewTreeBranch : ListViewTreeNode {

    public int leafCount = 0;							// number of leaves in this branch
    public ListViewTreeLeaf firstLeaf;					// refers to first leaf in this branch
    public ListViewTreeBranch firstChildBranch;		// refers to first branch in this branch
    public ListViewTreeBranch nextPeerBranch;		// peer branch (tangent to this branch, on same level)
    /// <summary>
    /// Ends up as the last leaf when the branch has leaves, otherwise the last child branch, and
    /// stays null for an empty branch.
    /// </summary>
    public ListViewTreeNode lastNode;					// final node in this branch for quick expansion
    public bool expanded = true;

    #region Contstructor
    /// <summary>
    /// Initializes a new instance of the ListViewTreeBranch class.
    /// </summary>
    public ListViewTreeBranch(ListViewTreeBranch parent)
      : base(parent) {
    }
    #endregion

    #region Expand branch to include nested tree nodes and reattach closing node
    /// <summary>
    /// Expand this nested branch, navigates to the last node in this branch, 
    /// then detaches next node and reattaches it to the end of this branch.
    /// Attaches this branch to previous node and attaches next node to first descendent leaf or 
    /// branch within this branch. Inserts nested nodes and branches.
    /// </summary>
    private void Expand() {
      // Walks down from lastNode through expanded branches to find the last visible row of this
      // subtree. It stops at a leaf, a collapsed branch, or an expanded branch with no nodes.
      if (lastNode != null) {
        ListViewTreeNode n = lastNode;
        ListViewTreeNode q = null;

        while (n != null && q == null) {
          if (n is ListViewTreeLeaf) {
            q = n;
          }
          else {
            ListViewTreeBranch b = n as ListViewTreeBranch;
            if (b != null) {
              if (b.expanded) {
                if (b.lastNode == null) {
                  q = n;

                }
                else {
                  n = b.lastNode;
                }

              }
              else {
                q = n;

              }
            }
          }
        }
        // Splices the subtree back in: its tail takes over the node that followed the collapsed
        // branch.
        if (q != null)
          q.next = this.next;
        if (this.next != null)
          this.next.prev = q;
        // Child branches come before leaves, matching Flatten's order.
        if (this.firstChildBranch != null) {
          this.next = this.firstChildBranch;
          this.firstChildBranch.prev = this;

        }
        else {
          this.next = this.firstLeaf;
          if (this.firstLeaf != null)
            this.firstLeaf.prev = this;
        }
      }
    }
    #endregion

    #region Collapse branch to close nested tree nodes
    /// <summary>
    /// Collapse branch, searching backwards up the tree to find the next closest peer node. Attaches
    /// this node to the peer branch (or first leaf, if parent has firstleaf and no peer branches) and inverts
    /// attachment 
    /// </summary>
    private void Collapse() {
      // Finds the row that follows this subtree: the next peer branch, otherwise the parent's
      // first leaf, climbing further up when neither exists. If nothing is found, this branch
      // becomes the last row.
      if (lastNode != null) {

        ListViewTreeBranch b = this;
        ListViewTreeNode p = null;
        while (b != null && p == null) {
          if (b.nextPeerBranch != null) {
            p = b.nextPeerBranch;

          }
          else {
            if (b.parent != null && b.parent.firstLeaf != null) {
              p = b.parent.firstLeaf;

            }
          }
          b = b.parent;
        }
        // Nodes inside the subtree keep their own next links. Expand relies on them when it
        // reattaches the subtree.
        this.next = p;
        ListViewTreeBranch a = this.parent;
        while (a != null && a.expanded)
          a = a.parent;
        if (p != null && a == null)
          p.prev = this;
      }
    }
    #endregion

    // We have to connect the branch to the previous node when we ExpandOrCollapse.
    // When we collapse, we set the next to null.
    // When we expand, we must an ailusion of having never left - we find out hand inserted
    // nodes and branches - and branches nested beyond them - and reattach the hand inserted
    // nodes or branches to the end of this branch. All fully expanded branches are reattached
    // to one another once.


    #region Notes
    // After building the tree, collapsing branches will cause nodes to be overwritten 
    // by collapse. Be sure to detach the next node pointer after collapse if the next
    // node isn't going to be reattached by another function. 
    #endregion

    #region Route methods, implemented by sub-classes
    /// <summary>
    /// This provides uniform method of getting nodes applicable to this branch. Implemented by sub-classes.
    /// </summary>
    /// <returns></returns>
    protected virtual ArrayList GetLeaves() {
      // Overrides return the ListViewTreeLeaf items of this branch in display order.
      throw new ApplicationException("Subclass must implement GetLeaves!");
    }

    /// <summary>
    /// This provides uniform method of getting branches appliccable to this branch. Implemented by sub-classes.
    /// </summary>
    /// <returns></returns>
    protected virtual ArrayList GetChildBranches() {
      // Overrides return the ListViewTreeBranch items of this branch in display order.
      throw new ApplicationException("Subclass must implement GetChildBranches!");
    }
    #endregion

    #region Methods used to implement constructing tree
    /// <summary>
    /// Adds all the leaves to this branch in an ordered fashion and intializes the node pointers. Called by AddBranches.
    /// </summary>
    protected virtual void AddLeaves() {
      // Every element must be a ListViewTreeLeaf, otherwise setting prev throws. An empty list
      // clears firstLeaf and leaves lastNode as it was.
      ArrayList leaves = this.GetLeaves();
      this.leafCount = leaves.Count;
      this.firstLeaf = null;
      ListViewTreeLeaf prevleaf = null; 
      for (int i = 0; i < leaves.Count; i++) {
        if (i == 0) {
          this.firstLeaf = leaves[i] as ListViewTreeLeaf;
          // This is a temporary link; Flatten rewires next afterwards.
          this.next = this.firstLeaf;
          prevleaf = this.firstLeaf;
          prevleaf.prev = this;
          prevleaf.level = this.level + 1;
          this.lastNode = prevleaf;

        }
        else if (prevleaf != null) {
          prevleaf.next = leaves[i] as ListViewTreeLeaf;
          prevleaf.next.prev = prevleaf;
          prevleaf = prevleaf.next as ListViewTreeLeaf;
          if (prevleaf != null) {
            prevleaf.level = this.level + 1;
          }
          this.lastNode = prevleaf;
        }
      }
      if (prevleaf != null)
        prevleaf.next = null;
    }

    /// <summary>
    /// Adds all the branches for this branch in nested fashion, initializes node pointers. Called on root by BuildTree.
    /// </summary>
    protected virtual void AddBranches() {

      // Every element must be a ListViewTreeBranch, otherwise setting level throws.
      ArrayList branchList = this.GetChildBranches();
      ListViewTreeBranch prevbranch = null;
      this.firstChildBranch = null;
      this.lastNode = null;
      this.next = null;
      if (branchList.Count > 0) {
        prevbranch = branchList[0] as ListViewTreeBranch;
        this.firstChildBranch = prevbranch;
        this.firstChildBranch.level = this.level + 1;
        this.lastNode = this.firstChildBranch;
      }
      for (int i = 1; i < branchList.Count; i++) {
        if (prevbranch != null) {
          prevbranch.nextPeerBranch = branchList[i] as ListViewTreeBranch;
          prevbranch = prevbranch.nextPeerBranch;
          prevbranch.level = this.level + 1;
          this.lastNode = prevbranch;
        }
      }

      prevbranch = this.firstChildBranch;
      while (prevbranch != null) {
        prevbranch.AddBranches();
        prevbranch = prevbranch.nextPeerBranch;
      }
      // Leaves are added last so lastNode ends on the last leaf whenever one exists.
      this.AddLeaves();
    }

    /// <summary>
    /// Expands this branch and calls branch.AddBranch on all child branches. Each call also adds all leaves,
    /// as AddBranch calls AddLeaves for every invocation. Sufficient to create entire tree under root.
    /// </summary>
    private void PopulateBranch() {

      this.AddBranches();
      ListViewTreeBranch childBranch = this.firstChildBranch;
      while (childBranch != null) {
        childBranch.PopulateBranch();
        childBranch = childBranch.nextPeerBranch;
      }
      this.AddLeaves();
    }
    #endregion

    #region Functions used to flatten the tree and set initial expansions
    /// <summary>
    /// Flatten tree by attaching branches and leaves in ordered fashion based upon expansions.
    /// Flatten is called as last step of Populate, does not get called on CollapseOrExpand.
    /// </summary>
    /// <returns></returns>
    private ListViewTreeNode Flatten() {
      // Display order is: this branch, its child branches (recursively), its leaves, then its next
      // peer. Returns the last node of that chain. For example, root{A{a1}, B}, r1 becomes root,
      // A, a1, B, r1.
      ListViewTreeNode n = this;

      if (this.expanded) {
        if (this.firstChildBranch != null) {
          // first child branch exists, attach child to this branch then again to end of tree
          this.next = this.firstChildBranch;
          this.firstChildBranch.prev = this;
          n = this.firstChildBranch.Flatten();
        }
        if (this.firstLeaf != null) {
          n.next = this.firstLeaf;
          this.firstLeaf.prev = n;
          // set end of tree to the tail of the firstleaf
          n = this.lastNode;
        }
      }
      if (this.nextPeerBranch != null) {
        n.next = this.nextPeerBranch;
        this.nextPeerBranch.prev = n;
        // set tail of tree to be tail of nextPeerBranch
        n = this.nextPeerBranch.Flatten();

      }
      return n;
    }
    #endregion

    #region These methods are to be called
    /// <summary>
    /// This method kicks off the tree population. Initial state is all branches and leaves are expanded.
    /// </summary>
    public virtual void Populate() {
      // Flatten honours the current expanded flags, so it must follow PopulateBranch.
      this.PopulateBranch();
      this.Flatten();
    }

    /// <summary>
    /// This method can be called after the tree is constructed to set collapse/expand states
    /// of the tree (it will cause the tree to collapse or expand the node). 
    /// </summary>
    public void ExpandOrCollapse() {
      // The flag is flipped first. Expand reads only the descendants' flags, not this one.
      this.expanded = !this.expanded;
      if (this.expanded) {
        this.Expand();
      }
      else {
        this.Collapse();
      }
    }
    #endregion

    /// <summary>
    /// True for any ancestor, not just the direct parent. False for the branch itself.
    /// </summary>
    public bool IsParentOf(ListViewTreeBranch branch) {
      if (branch == this)
        return false;
      if (branch.parent == this)
        return true;
      if (branch.parent != null) {
        return IsParentOf(branch.parent);
      }

      return false;
    }
  }
  #endregion

	#region class ListViewTreeLeaf - provides all varieties of data representation, such as in files or source
	/// <summary>
	/// Summary description for TreeLeaf.
	/// </summary>
	public class ListViewTreeLeaf : ListViewTreeNode {

		public ListViewTreeLeaf(ListViewTreeBranch parent) : base(parent) {
		}
	}
	#endregion

}
