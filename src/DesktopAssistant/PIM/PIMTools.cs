using System;
using System.Collections;
using System.Windows.Forms;
using SyriFen.DesktopAssistant;
using SyriFen.PIM;
using SyriFen.PIM.OutlookEx;

namespace SyriFen.DesktopAssistant.PIM {
	/// <summary>
	/// Static helpers for suggesting and extracting the folders to index. They cannot be
	/// instantiated.
	/// </summary>
	public class PIMTools {

		/// <summary>
		/// Ties a PIMView to a form, so the view is disposed when the form closes.
		/// </summary>
		private class ViewHolder {
			private PIMView view = new PIMView();

			public ViewHolder(Form form) {
				form.Closed += new EventHandler(form_Closed);

			}

			public PIMView View {
				get { return view; }
			}

			private void form_Closed(object sender, EventArgs e) {
				view.Dispose();
			}
		}

		private PIMTools() {}

		/// <summary>
		/// Caches the contacts folders checked and recursive, and recurses into other
		/// contact-scoped folders. Returns true if anything at or below this level was cached, so
		/// the caller expands its node.
		/// </summary>
		private static bool SuggestOutlookFolders(TreeInfo treeInfo, ContactLocation parent, ICollection folders) {
			bool expand = false;

			// Enumerate over folder tree.

			foreach (IFolder folder in folders) {
				ContactLocation child = new ContactLocation(parent, folder);
				NodeInfo childInfo = new NodeInfo(child.Key);

				// Location and node point at each other. ExtractLocations and CompareLocationLists
				// reach one from the other.
				child.Data = childInfo;

				childInfo.Data = child;
				childInfo.IsChecked = true;
				childInfo.IsRecursive = true;

				// Folders that are not contact-scoped are skipped together with everything beneath
				// them.
				if (folder.FolderType == FolderType.AddressBook) {
					// Folder is itself contact-scoped, so count it as a contact folder.

					// The PIM layer marks no folder as the default Contacts folder, so each contacts
					// folder reached here is taken.
					if (folder.FolderType == FolderType.AddressBook) { // A contacts folder.

						treeInfo.Cache.Add(childInfo);
						expand = true;

					} else if (SuggestOutlookFolders(treeInfo, child, folder.Folders)) { // Descendants exist.

						expand = true;
					}
				}
			}

			return expand;
		}

		/// <summary>
		/// The root is cached only if something beneath it was suggested, and then it is expanded
		/// but unchecked. A PIMException only skips this source, and the view is always disposed.
		/// </summary>
		private static void SuggestOutlookFolders(TreeInfo treeInfo, PIMViewSource source) {
			// This method populates a PIM view and suggests search scope folders.

			PIMView view = new PIMView();

			try {
				ContactLocation rootLocation = new ContactLocation(source);
				NodeInfo rootInfo = new NodeInfo(rootLocation.Key);

				rootLocation.Data = rootInfo;

				rootInfo.Data = rootLocation;
				rootInfo.IsExpanded = SuggestOutlookFolders(treeInfo, rootLocation, rootLocation.Resolve(view).Folders);

				if (rootInfo.IsExpanded) {
					treeInfo.Cache.Add(rootInfo);
				}
			} catch (PIMException e) {
				SyriFen.Application.Log.LogException("SuggestOutlookFolders", e);  // Don't consider a problem accessing this PIM application fatal.
			} finally {
				view.Dispose();
			}
		}

		/// <summary>
		/// Suggests only the root, checked and recursive, so the whole store gets indexed.
		/// </summary>
		private static void SuggestDefaultFolders(TreeInfo treeInfo, PIMViewSource source) {
			
			ContactLocation rootLocation = new ContactLocation(source);
			NodeInfo rootInfo = new NodeInfo(rootLocation.Key);

			rootLocation.Data = rootInfo;

			rootInfo.Data = rootLocation;
			rootInfo.IsChecked = true;
			rootInfo.IsRecursive = true;

			treeInfo.Cache.Add(rootInfo);
		}

		/// <summary>
		/// Only installed sources that are the default mailer or the default contact list get
		/// suggestions. Outlook gets a folder walk and the others get their root.
		/// </summary>
		public static TreeInfo GetNaturalLocations() {
			TreeInfo treeInfo = new TreeInfo();

			foreach (PIMViewSource source in PIMViewSource.All) {
				bool isDefault = false;

				if (source.Application.IsDefaultContactList) {
					isDefault = true;
				}

				if (source.Application.IsDefaultMailer) {
					isDefault = true;
				}

				// This check comes last so that it overrides both default flags.
				if (!source.Application.IsInstalled) {
					isDefault = false;
				}

				if (isDefault) {
					// If this is the default mailer of default contact-list system,
					// deep-walk the tree and suggest contacts folders to search on that basis.

					switch (source.Name) {
					case "outlook": SuggestOutlookFolders(treeInfo, source); break;
					default      : SuggestDefaultFolders(treeInfo, source); break; // Suggest root only.
					}

				}
			}

			return treeInfo;
		}

		/// <summary>
		/// Returns only checked nodes, from Cache and not from Nodes. Cache order is hash order, so
		/// the list is sorted by name, which gives CompareLocationLists a stable order to compare.
		/// </summary>
		public static ContactLocationList ExtractLocations(TreeInfo treeInfo) {
			ContactLocationList locations = new ContactLocationList();

			foreach (NodeInfo childInfo in treeInfo.Cache) {
				if (childInfo.IsChecked) {
					locations.Add((ContactLocation)childInfo.Data);
				}
			}

			locations.Sort(new ContactLocation.ByNameComparer());

			return locations;
		}

		/// <summary>
		/// Position-by-position comparison: equal only with the same count, the same keys in the
		/// same order and the same recursive flags. Every location's Data must be a NodeInfo, and
		/// both lists must be sorted alike.
		/// </summary>
		public static bool CompareLocationLists(ContactIndexingSettings a, ContactIndexingSettings b) {
			if (a.Locations.Count != b.Locations.Count) {
				return false;
			}

			for (int idx = 0; idx < a.Locations.Count; idx++) {
				ContactLocation aLocation = a.Locations[idx];
				ContactLocation bLocation = b.Locations[idx];

				if (!aLocation.Key.Equals(bLocation.Key)) {
					return false;
				}

				NodeInfo aContext = (NodeInfo)aLocation.Data;
				NodeInfo bContext = (NodeInfo)bLocation.Data;

				if (aContext.IsRecursive != bContext.IsRecursive) {
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Null folders and OutlookEx shadow folders are discarded.
		/// </summary>
		public static bool ShouldDiscardFolder(IFolder folder) {
			if (folder == null) {
				return true;
			}

			IOutlookExFolder outlookExFolder = folder as IOutlookExFolder;
			if (outlookExFolder != null && outlookExFolder.Shadow) {
				return true;
			}

			return false;
		}

		public static bool IsSomeApplicationInstalled() {
			foreach (PIMViewSource source in PIMViewSource.All) {
				if (source.Application.IsInstalled) {
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// The view is disposed when the form closes, so it must not be used after that.
		/// </summary>
		public static PIMView AttachView(Form form) {
			return new ViewHolder(form).View;
		}
	}
}
