/*
 * Represents the address book as one flat, always-present folder with no parent and no subfolders.
 * Its id is built from "wab" and an empty string. Its name is copied from Constants.FolderName at
 * construction, so a later Constants.Load does not rename an existing folder.
 */
using System;
using System.Collections;
using MAPISharp;

namespace SyriFen.PIM.WAB
{
    class Folder : SyriFen.PIM.BaseClasses.BaseFolder
    {
        public Folder (PIMSource source, IMAPIContainer cont)
        {
            this.source = source;
            this.cont = cont;
            this.name = Constants.FolderName;
            this.ID = SyriFen.PIM.BaseClasses.PIMID.BuildID ("wab", String.Empty);
        }

        public override bool Available
        {
            get { return true; }
        }

        public override bool Exists
        {
            get { return true; }
        }

        public override ICollection Folders
        {
            get { return new object[] {}; }
        }

        public override FolderScope FolderScope
        {
            get { return FolderScope.Personal; }
        }

        public override FolderType FolderType
        {
            get { return FolderType.AddressBook; }
        }

        public override ICollection Items
        {
            // Builds a new collection over the container on every read.
            get { return new ItemCollection (source, cont); }
        }

        public override string Name
        {
            get { return name; }
        }

        public override IFolder Parent
        {
            get { return null; }
        }

        public override bool Leaf
        {
            get { return true; }
        }

        private PIMSource source;
        private IMAPIContainer cont;
        private string name;
    }
}
