/*
 * Holds an in-memory folder whose ID, name, parent, type and scope are plain settable fields, and
 * whose item and subfolder lists callers fill directly. Exists and Available always report true,
 * and FindItems passes this folder and the filter on to CommonTools.GetEnumeration.
 */
using SyriFen.PIM.BaseClasses;
using System;
using System.Collections;

namespace SyriFen.PIM
{
	/// <summary>
	/// A simple helper class that the provider can use to array up items from one or
	/// more source folders.
	/// </summary>
	public class SimpleFolder : IFolder
	{
		public string ID
		{
			get {return id;}
			set {id = value;}
		}

		public bool Exists {get {return true;}}
		public bool Available {get {return true;}}

		public string Name
		{
			get {return name;}
			set {name = value;}
		}

		public IFolder Parent
		{
			get {return parent;}
			set {parent = value;}
		}

		public FolderType FolderType
		{
			get {return type;}
			set {type = value;}
		}

		public ArrayList Folders
		{
			get {return folders;}
		}
		/// <summary>
		/// The interface view returns the same ArrayList, so additions made through the public
		/// Folders property show up here too.
		/// </summary>
		ICollection IFolder.Folders
		{
			get {return folders;}
		}

		public ArrayList Items
		{
			get {return items;}
		}

		ICollection IFolder.Items
		{
			get {return items;}
		}

		public FolderScope FolderScope
		{
			get {return scope;}
			set {scope = value;}
		}

		/// <summary>
		/// ID and Name start as empty strings rather than null.
		/// </summary>
		private string id = string.Empty;
		private string name = string.Empty;
		private IFolder parent;
		private FolderScope scope;
		private FolderType type;

		private readonly ArrayList items = new ArrayList();
		private readonly ArrayList folders = new ArrayList();

        public IEnumerable FindItems(ItemFilter filter)
        {
            return CommonTools.GetEnumeration(this, filter);
        }

        public bool Leaf
        {
            // A folder that holds items but no subfolders still counts as a leaf.
            get {return folders.Count <= 0;}
        }
    }
}
