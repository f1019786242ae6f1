/*
 * Walks a folder tree to list the items that an ItemFilter accepts, and checks the registry for
 * the default application of a client category. GetEnumeration returns a lazy ItemEnumeration, and
 * each of its GetEnumerator calls builds a fresh ItemEnumerator. That enumerator goes depth first:
 * it returns a folder's items before it descends into the folder's subfolders, and it keeps the
 * ancestors' partly consumed subfolder enumerators on a stack. A PIMException raised while reading
 * a folder or an item is logged, and that folder or item is skipped; the walk does not end.
 */
using System.Collections;
using SyriFen.Application;

namespace SyriFen.PIM.BaseClasses
{
	internal class CommonTools
	{
		#region ItemEnumeration

		/// <summary>
		/// Holds only the root and the filter, so no folder is read until GetEnumerator is called,
		/// and each call starts again from the root.
		/// </summary>
		private class ItemEnumeration : IEnumerable
		{
			private readonly IFolder Folder;

			private readonly ItemFilter Filter;

			public ItemEnumeration(IFolder folder, ItemFilter filter)
			{
				Folder = folder;
				Filter = filter;
			}

			#region IEnumerable Members

			public IEnumerator GetEnumerator()
			{
				return new ItemEnumerator(Folder, Filter);
			}

			#endregion
		}

		#endregion

		#region EmptyEnumerator

		/// <summary>
		/// Stands in for a folder's items or subfolders when there are none, when the filter
		/// excludes them, or when reading them failed. MoveNext can then be called without null
		/// checks: it never advances and Current is null.
		/// </summary>
		private class EmptyEnumerator : IEnumerator
		{
			#region IEnumerator Members

			public void Reset()
			{}

			public object Current
			{
				get { return null; }
			}

			public bool MoveNext()
			{
				return false;
			}

			#endregion
		}

		#endregion

		#region ItemEnumerator

		// this enumerator uses a stack to keep track of progress
		// in enumerating the folder tree
		private class ItemEnumerator : IEnumerator
		{
			/// <summary>
			/// Folders and Items belong to the folder being visited. Stack holds the Folders
			/// enumerators of its ancestors, each positioned on the child being visited, so popping
			/// one resumes with that child's next sibling.
			/// </summary>
			private readonly IFolder BaseFolder;

			private IEnumerator Folders;
			private IEnumerator Items;
			private object Item;
			private readonly Stack Stack = new Stack();
			private readonly ItemFilter Filter;

			public ItemEnumerator(IFolder folder, ItemFilter filter)
			{
				BaseFolder = folder;
				// A null filter is replaced by a default ItemFilter, so later code needs no null
				// check.
				Filter = (filter == null) ? new ItemFilter() : filter;
				Reset();
			}
			/// <summary>
			/// Both enumerators are set to empty first, so a failure leaves nothing from the
			/// previous folder. Subfolders are read only for a recursive filter, and items only
			/// when IncludeFolder accepts the folder, so a folder that is excluded still has its
			/// subfolders walked.
			/// </summary>
			private void Setup(IFolder folder)
			{
				Folders = new EmptyEnumerator();
				Items = new EmptyEnumerator();
				
				try { if(Filter.IsRecursive) Folders = folder.Folders.GetEnumerator(); }
				catch(PIMException ex) { Log.LogException("BaseFolder", ex); }

				try { if(Filter.IncludeFolder(folder)) Items = folder.Items.GetEnumerator(); }
                catch(PIMException ex) { Log.LogException("BaseFolder", ex); }
			}

			#region IEnumerator Members

			public void Reset()
			{
				Stack.Clear();
				// The constructor calls this to set the first state: the stack is empty, Current
				// is null and the enumerators point at the base folder.
				Item = null;
				Setup(BaseFolder);
			}

			public object Current
			{
				get { return Item; }
			}

			/// <summary>
			/// Loops until an item passes the filter. It drains the current folder's items, then
			/// enters the next subfolder, and when no subfolders are left it pops back to the
			/// parent's enumerator; an empty stack ends the walk. Example: the root has items a and
			/// b and a subfolder S holding item c, so the calls return a, then b, then c, then
			/// false.
			/// </summary>
			public bool MoveNext()
			{
				// IsCanceled is checked on every pass, so after a cancel the next call returns
				// false while Current keeps the last item returned.
				while (!Filter.IsCanceled)
				{
					// is there an item to return?
					try
					{
						if (Items.MoveNext())
						{
							// A PIMException from reading or filtering a single item is logged,
							// and only that item is skipped.
							try
							{
								// get the next item
								object next = Items.Current;
								// does it match the filter?
								if (Filter.IncludeItem((IItem) next))
								{
									// then return it
									Item = next;
									return true;
								}
							}
							catch(PIMException ex) { Log.LogException("BaseFolder", ex); }

							// try to get the next one
							continue;
						}
					}
					catch(PIMException ex) { Log.LogException("BaseFolder", ex); }
					
						
					// no more items
					Items = new EmptyEnumerator();

					// are there more folders?
					try
					{
						// Reached only when the current folder's items are used up or enumerating
						// them failed.
						if (Folders.MoveNext())
						{
							// The current Folders enumerator is pushed before Setup replaces it,
							// so that the remaining siblings can be resumed later.
							try
							{
								// next folder
								IFolder nextfolder = (IFolder) Folders.Current;

								// push the folders on the stack
								Stack.Push(Folders);

								// change the folder
								Setup(nextfolder);
							}
							catch(PIMException ex) { Log.LogException("BaseFolder", ex); }

							// return next item
							continue;
						}
					}
					catch(PIMException ex) { Log.LogException("BaseFolder", ex); }

					// no more folders
					Folders = new EmptyEnumerator();

					// check the stack
					if (Stack.Count > 0)
						Folders = (IEnumerator) Stack.Pop();

					// no more items
					else
						break;
				}

				// Reached only when the whole tree has been walked or the filter was cancelled.
				return false;
			}

			#endregion
		}

		#endregion

		/// <summary>
		/// Only the static members are used.
		/// </summary>
		private CommonTools()
		{}

		public static IEnumerable GetEnumeration(IFolder folder, ItemFilter filter)
		{ return new ItemEnumeration(folder, filter); }

		/// <summary>
		/// Compares name with the default (unnamed) value of HKLM\SOFTWARE\Clients\&lt;category&gt;
		/// using case-sensitive ordinal equality. A missing key gives false. The key is opened
		/// read-only and closed in finally, even when the cast of a non-string value throws.
		/// </summary>
		public static bool IsDefaultApp(string category, string name)
		{
			string path = "SOFTWARE\\Clients\\" + category;
			Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(path, false);
			if (key != null)
			{
				try
				{
					return (name == (string) key.GetValue(null));
				}
				finally
				{
					key.Close();
				}
			}
			return false;
		}
	}
}
