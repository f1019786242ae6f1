/*
 * Menu item that can make a deep copy of itself, including its whole drop-down tree. The public
 * virtual CloneMenu builds a new item from this one. The protected CloneMenu fills this existing
 * instance from a source item instead. Both copy the event handlers and display properties, then
 * walk the drop-down items, recreating separators and cloning every other sub-item through the
 * public method at each level.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace SyriFen.Controls
{
    public class ClonableToolStripMenuItem : System.Windows.Forms.ToolStripMenuItem
    {
        public ClonableToolStripMenuItem(string text, Image image, EventHandler onClick, Keys shortcutKeys) : base(text, image, onClick, shortcutKeys) { }
        public ClonableToolStripMenuItem(string text, Image image, params System.Windows.Forms.ToolStripItem[] dropDownItems) : base(text, image, dropDownItems) { }
        public ClonableToolStripMenuItem(string text, Image image, EventHandler onClick, string name) : base(text, image, onClick, name) { }
        public ClonableToolStripMenuItem(string text, Image image, EventHandler onClick) : base(text, image, onClick) { }
        public ClonableToolStripMenuItem(string text, Image image) : base(text, image) { }
        public ClonableToolStripMenuItem(Image image) : base(image) { }
        /// <summary>
        /// The text-only and parameterless constructors start the item at 175 by 18; the other
        /// constructors keep the base default size.
        /// </summary>
        public ClonableToolStripMenuItem(string text) : base(text) { Size = new Size(175, 18); }
        public ClonableToolStripMenuItem() { Size = new Size(175, 18); }


        /// <summary>
        /// Copies in the opposite direction to the public CloneMenu, so this instance becomes a
        /// copy of srcItem and a derived class can fill itself from an existing item. Unlike the
        /// public method, it copies Size even when AutoSize is on, and it replaces this item's
        /// drop-down items rather than appending to them.
        /// </summary>
        protected void CloneMenu(ClonableToolStripMenuItem srcItem)
        {
            // Handlers are added to this item's list, not swapped in, so the copy raises the same
            // delegates as the source; copying twice onto one item registers each handler twice.
            Events.AddHandlers(srcItem.Events);
            
            AccessibleName = srcItem.AccessibleName;
            AccessibleRole = srcItem.AccessibleRole;
            Alignment = srcItem.Alignment;
            AllowDrop = srcItem.AllowDrop;
            Anchor = srcItem.Anchor;
            AutoSize = srcItem.AutoSize;
            AutoToolTip = srcItem.AutoToolTip;
            BackColor = srcItem.BackColor;
            BackgroundImage = srcItem.BackgroundImage;
            BackgroundImageLayout = srcItem.BackgroundImageLayout;
            Checked = srcItem.Checked;
            CheckOnClick = srcItem.CheckOnClick;
            CheckState = srcItem.CheckState;
            DisplayStyle = srcItem.DisplayStyle;
            Dock = srcItem.Dock;
            DoubleClickEnabled = srcItem.DoubleClickEnabled;
            Enabled = srcItem.Enabled;
            Font = srcItem.Font;
            ForeColor = srcItem.ForeColor;
            Image = srcItem.Image;
            ImageAlign = srcItem.ImageAlign;
            ImageScaling = srcItem.ImageScaling;
            ImageTransparentColor = srcItem.ImageTransparentColor;
            Margin = srcItem.Margin;
            MergeAction = srcItem.MergeAction;
            MergeIndex = srcItem.MergeIndex;
            Name = srcItem.Name;
            Overflow = srcItem.Overflow;
            Padding = srcItem.Padding;
            RightToLeft = srcItem.RightToLeft;
            ShortcutKeys = srcItem.ShortcutKeys;
            ShowShortcutKeys = srcItem.ShowShortcutKeys;
            Tag = srcItem.Tag;
            Text = srcItem.Text;
            TextAlign = srcItem.TextAlign;
            TextDirection = srcItem.TextDirection;
            TextImageRelation = srcItem.TextImageRelation;
            ToolTipText = srcItem.ToolTipText;
            Available = srcItem.Available;
            Size = srcItem.Size;
            // Clearing first makes the tree below match srcItem exactly: sub-items this item
            // already had are dropped, not merged.
            DropDownItems.Clear();

            // Separators are copied as new separators; any other sub-item must be a
            // ClonableToolStripMenuItem.
            foreach (ToolStripItem subItem in srcItem.DropDownItems)
            {
                if (subItem is ToolStripSeparator)
                    DropDownItems.Add(new ToolStripSeparator());
                else
                    DropDownItems.Add(((ClonableToolStripMenuItem)subItem).CloneMenu());
            }
        }

        /// <summary>
        /// Always creates a plain ClonableToolStripMenuItem, so a derived type clones to the base
        /// type unless it overrides this method. For example, a menu holding two items with a
        /// separator between them yields a new menu with two new items and a new separator.
        /// </summary>
        public virtual ClonableToolStripMenuItem CloneMenu()
        {
            ClonableToolStripMenuItem newItem = new ClonableToolStripMenuItem();

            // Copy all available properties.
            newItem.Events.AddHandlers(Events);

            newItem.AccessibleName = AccessibleName;
            newItem.AccessibleRole = AccessibleRole;
            newItem.Alignment = Alignment;
            newItem.AllowDrop = AllowDrop;
            newItem.Anchor = Anchor;
            newItem.AutoSize = AutoSize;
            newItem.AutoToolTip = AutoToolTip;
            newItem.BackColor = BackColor;
            newItem.BackgroundImage = BackgroundImage;
            newItem.BackgroundImageLayout = BackgroundImageLayout;
            newItem.Checked = Checked;
            newItem.CheckOnClick = CheckOnClick;
            newItem.CheckState = CheckState;
            newItem.DisplayStyle = DisplayStyle;
            newItem.Dock = Dock;
            newItem.DoubleClickEnabled = DoubleClickEnabled;
            newItem.Enabled = Enabled;
            newItem.Font = Font;
            newItem.ForeColor = ForeColor;
            newItem.Image = Image;
            newItem.ImageAlign = ImageAlign;
            newItem.ImageScaling = ImageScaling;
            newItem.ImageTransparentColor = ImageTransparentColor;
            newItem.Margin = Margin;
            newItem.MergeAction = MergeAction;
            newItem.MergeIndex = MergeIndex;
            newItem.Name = Name;
            newItem.Overflow = Overflow;
            newItem.Padding = Padding;
            newItem.RightToLeft = RightToLeft;
            newItem.ShortcutKeys = ShortcutKeys;
            newItem.ShowShortcutKeys = ShowShortcutKeys;
            newItem.Tag = Tag;
            newItem.Text = Text;
            newItem.TextAlign = TextAlign;
            newItem.TextDirection = TextDirection;
            newItem.TextImageRelation = TextImageRelation;
            newItem.ToolTipText = ToolTipText;
            newItem.Available = Available;
            // An autosized item computes its own size from its text and image, so Size is carried
            // over only when AutoSize is false.
            if (!AutoSize)
                newItem.Size = Size;

            // Recursion goes through every submenu level. Separators are copied as new separators;
            // any other sub-item must be a ClonableToolStripMenuItem.
            foreach (ToolStripItem subItem in DropDownItems)
            {
                if (subItem is ToolStripSeparator)
                    newItem.DropDownItems.Add(new ToolStripSeparator());
                else
                    newItem.DropDownItems.Add(((ClonableToolStripMenuItem)subItem).CloneMenu());
            }

            // The new item has no owner yet; the caller must add it to a menu or strip before it
            // is shown.
            return newItem;
        }
    }
}
