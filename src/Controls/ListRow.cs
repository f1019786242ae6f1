using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Security.Permissions;

namespace SyriFen.Controls
{
    /// <summary>
    /// ListRow is a user control that forms part of a ListControl.
    /// </summary>
    /// <remarks>A ListRow is like a control based line in that all the items in the line are controls. ListRows are used as rows in ListControl controls.</remarks>
    [ToolboxItem(false)]
    public class ListRow : UserControl, IDisposable
    {
        #region Fields

        private int fixedCount;
        private int fixedWidth;
        private int variableWidth;
        private int variableCount;
        private int width;
        private int height;
        private bool itemBorders;
        private int itemBorderWidth;

        private bool disposed;

        #endregion

        /// <summary>
        /// Get or set whether or not borders are shown between items.
        /// </summary>
        public bool ItemBorders
        {
            get
            {
                return itemBorders;
            }
            set
            {
                itemBorders = value;

                if (value)
                {
                    itemBorderWidth = 1;
                }
                else
                {
                    itemBorderWidth = 0;
                }

                ResizeItems();
            }
        }

        /// <summary>
        /// Gets or sets the height of the row.
        /// </summary>
        public int Height
        {
            get
            {
                return height;
            }
            set
            {
                Resize(new Size(width, value));
            }
        }

        /// <summary>
        /// Gets or sets the width of the row.
        /// </summary>
        public int Width
        {
            get
            {
                return width;
            }
            set
            {
                Resize(new Size(value, height));
            }
        }
        
        /// <summary>
        /// Get the items in this row.
        /// </summary>
        public IListRowItem[] Items
        {
            get
            {
                IListRowItem[] items = new IListRowItem[this.items.Count];
                for (int i = 0; i < this.items.Count; i++)
                {
                    items[i] = (IListRowItem)this.items[i];
                }
                return items;
            }
        }
        private ArrayList items = new ArrayList();

        /// <summary>
        /// Create an instance of a ListRow with a specified array of items.
        /// </summary>
        /// <param name="items">The array of items to add to this row.</param>
        public ListRow (IListRowItem [] items)
        {
            // This passes 150 as the width and 18 as the height, matching the default
            // ListControl size of 150 by 18.
            Init(150, 18);
            AddItems(items);
        }

        /// <summary>
        /// Create an instance of a ListRow with a specified array of items and size of the row.
        /// </summary>
        /// <param name="items">The array of items to add to this row.</param>
        /// <param name="size">The size of the row.</param>
        public ListRow (System.Drawing.Size size, IListRowItem [] items)
        {
            if (size.Width < 0 || size.Height < 0)
            {
                throw new System.ArgumentException("Size cannot be less than 0.", "size");
            }
            Init(size.Width, size.Height);
            AddItems(items);
            this.TabStop = false;
        }

        /// <summary>
        /// Create an instance of a ListRow.
        /// </summary>
        public ListRow ()
        {
            Init(150, 18);
            this.TabStop = false;
        }

        /// <summary>
        /// Dispose of the row. Needs to be called when the row is destroyed.
        /// </summary>
        public new void Dispose()
        {
            // The lock and the flag make a second call return early, so base.Dispose runs only
            // once.
            lock (this)
            {
                // Guard against dispose being called more than once.
                if (disposed)
                {
                    return;
                }

                // Object has been disposed of.
                System.GC.SuppressFinalize(this);
                disposed = true;
            }

            base.Dispose();
        }

        /// <summary>
        /// Hide the items contained within this row.
        /// </summary>
        public void Hide()
        {
            for (int i = 0; i < items.Count; i++)
            {
                ((IListRowItem) items[i]).ItemControl.Hide();
            }
        }

        /// <summary>
        /// Add an array of items to this row.
        /// </summary>
        /// <param name="aItems">The array of items to add to this row.</param>
        public void AddItems (IListRowItem [] aItems)
        {
            if (aItems != null)
            {
                for (int i = 0; i < aItems.Length; i++)
                {
                    items.Add(aItems [i]);
                    AdjustToItem(aItems [i]);
                }
            }
        }

        /// <summary>
        /// Resize this row to a specified size.
        /// </summary>
        /// <param name="size">The new size of this row.</param>
        public void Resize(Size size)
        {
            width = size.Width;
            height = size.Height;

            // One border pixel is taken out between each pair of neighbouring items. With a width
            // of 150, 40 in fixed items, 3 items and borders on, 150 - 40 - 2 = 108 is shared
            // among the variable items. An empty row gives -1 borders, which adds a pixel back.
            variableWidth = width - fixedWidth - (itemBorderWidth * (items.Count - 1));
            
            ResizeItems();
        }

        /// <summary>
        /// Paint a specific portion of this row to a Graphics object.
        /// </summary>
        /// <param name="paintData">The paint data describing how and what to paint.</param>
        public void Paint(ListPaintData paintData)
        {
            int colonStart = 0;
            Rectangle baseRect = (paintData != null) ? paintData.Rect : Rectangle.Empty;

            for (int i = 0; i < items.Count; i++)
            {
                // A null paintData skips placement, but it is still passed on to each item's
                // Paint.
                if (paintData != null)
                {
                    // Each item is shifted by the running widths of the items before it, from the
                    // starting X of paintData.Rect, which is put back after the loop. With a start
                    // X of 0 and widths of 50 and 60, the items end up at 0, 50 and 110.
                    Rectangle itemRect = new Rectangle(new Point(colonStart + baseRect.X, baseRect.Y), new Size(baseRect.Width, baseRect.Height));
                    
                    paintData.Rect = itemRect;
                    ((IListRowItem) items[i]).ItemControl.Show();
                    ((IListRowItem) items[i]).ItemControl.Location = new Point(itemRect.X, itemRect.Y);
                }
                ((IListRowItem) items[i]).Paint(paintData);
                colonStart += ((IListRowItem) items[i]).ItemControl.Width + itemBorderWidth;
            }
            if (paintData != null)
            {
                paintData.Rect = baseRect;
            }
        }
        
        /// <summary>
        /// Add a specified row item to this row.
        /// </summary>
        /// <param name="item">The row item to add.</param>
        public void AddItem(IListRowItem item)
        {
            items.Add(item);
            AdjustToItem(item);
        }

        /// <summary>
        /// Insert a specific item into a specific position in this row.
        /// </summary>
        /// <param name="index">The position to insert the item.</param>
        /// <param name="item">The item to insert.</param>
        public void InsertItem(int index, IListRowItem item)
        {
            items.Insert(index, item);
            AdjustToItem(item);
        }

        /// <summary>
        /// Remove an item from a specified position int the row.
        /// </summary>
        /// <param name="index">The index to remove at.</param>
        public IListRowItem RemoveItemAt (int index)
        {
            IListRowItem item = (IListRowItem) items[index];
            return RemoveItem(item);
        }

        /// <summary>
        /// Remove a specified item from this row.
        /// </summary>
        /// <param name="item">The item to remove.</param>
        public IListRowItem RemoveItem (IListRowItem item)
        {
            // Only the first match is removed. If the item is not in the list, the counters are
            // still decremented.
            items.Remove (item);
            
            if (item.FixedSize)
            {
                fixedCount--;
                fixedWidth -= item.ItemControl.Width;
                // This sets the variable width again without the border term, unlike Resize, so
                // the border deduction is lost until the next Resize.
                variableWidth = width - fixedWidth;
            }
            else
            {
                variableCount--;
            }
            DetachFromItem(item);
            item.ItemControl.Hide();
            ResizeItems();
            return item;
        }

        /// <summary>
        /// Get an item from a specified index.
        /// </summary>
        /// <param name="index">The index of the row item to get.</param>
        /// <returns>The row item within this row at the specified index.</returns>
        public IListRowItem GetItem(int index)
        {
            return (IListRowItem) items[index];
        }
        
        private void DetachFromItem(IListRowItem item)
        {
            item.ItemControl.MouseDown -= new System.Windows.Forms.MouseEventHandler (this.ItemMouseDown);
            item.ItemControl.MouseUp -= new System.Windows.Forms.MouseEventHandler (this.ItemMouseUp);
            item.ItemControl.MouseMove -= new System.Windows.Forms.MouseEventHandler (this.ItemMouseMove);
            item.ItemControl.Click -= new System.EventHandler(this.ItemClick);
            item.ItemControl.DoubleClick -= new System.EventHandler (this.ItemDoubleClick);
            item.ItemControl.DragEnter -= new DragEventHandler(this.ItemDragEnter);
            item.ItemControl.DragOver -= new DragEventHandler(this.ItemDragOver);
            item.ItemControl.DragDrop -= new DragEventHandler(this.ItemDragDrop);
            item.ItemControl.DragLeave -= new System.EventHandler(this.ItemDragLeave);
        }

        private void AdjustToItem(IListRowItem item)
        {
            // The attach order here is different from DetachFromItem, but each handler is removed
            // by a matching delegate, so the order has no effect.
            item.ItemControl.MouseDown += new System.Windows.Forms.MouseEventHandler (this.ItemMouseDown);
            item.ItemControl.MouseMove += new System.Windows.Forms.MouseEventHandler (this.ItemMouseMove);
            item.ItemControl.MouseUp += new System.Windows.Forms.MouseEventHandler (this.ItemMouseUp);
            item.ItemControl.Click += new System.EventHandler (this.ItemClick);
            item.ItemControl.DoubleClick += new System.EventHandler (this.ItemDoubleClick);
            item.ItemControl.DragEnter += new DragEventHandler(this.ItemDragEnter);
            item.ItemControl.DragOver += new DragEventHandler(this.ItemDragOver);
            item.ItemControl.DragDrop += new DragEventHandler(this.ItemDragDrop);
            item.ItemControl.DragLeave += new System.EventHandler(this.ItemDragLeave);

            if (item.FixedSize)
            {
                fixedCount++;
                fixedWidth += item.ItemControl.Width;
                // The fixed width comes from the control's width when it is added. If that width
                // changes later, fixedWidth does not follow it.
                variableWidth = width - fixedWidth;
            }
            else
            {
                variableCount++;
            }
            ResizeItems();
        }

        private void ResizeItems()
        {
            if (items.Count == 0)
            {
                return;
            }

            // Lay out the items one after another along the x axis.
            int colonStart = 0;

            // Don't divide by 0.
            if (variableCount == 0)
            {
                return;
            }

            for (int i = 0; i < items.Count; i++)
            {
                if (!((IListRowItem) items[i]).FixedSize)
                {
                    ((IListRowItem) items[i]).ItemControl.Size = new Size(variableWidth / variableCount, height);
                }
                colonStart += ((IListRowItem) items[i]).ItemControl.Width + itemBorderWidth;

                // Each item places the one after it, so the first item is never moved and keeps
                // its own Location.
                if (i + 1 < items.Count)
                {
                    ((IListRowItem) items[i+1]).ItemControl.Location = new Point(colonStart, 0);
                }
            }
        }

        private void Init (int aWidth, int aHeight)
        {
            this.height = aHeight;
            this.width = aWidth;
            // Going through the property sets the border width to zero and runs ResizeItems on the
            // list that exists before it is replaced on the next line.
            this.ItemBorders = false;
            // Any items added before Init are dropped here, so Init has to run before AddItems.
            this.items = new ArrayList();
        }

        
        private void ItemMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                // Events that arrive after disposal are ignored and not raised from a disposed
                // row.
                if (disposed)
                {
                    return;
                }
                this.OnMouseDown(e);
            }
            catch (Exception ex)
            {
                SyriFen.Application.Log.LogError("ListRow", "ItemMouseDown", ex);
                throw;
            }
        }

        private void ItemMouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                if (disposed)
                {
                    return;
                }
                this.OnMouseMove(e);
            }
            catch (Exception ex)
            {
                SyriFen.Application.Log.LogError("ListRow", "ItemMouseMove", ex);
                throw;
            }
        }

        private void ItemMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                if (disposed)
                {
                    return;
                }
                this.OnMouseUp(e);
            }
            catch (Exception ex)
            {
                SyriFen.Application.Log.LogError("ListRow", "ItemMouseUp", ex);
                throw;
            }
        }

        private void ItemClick(object sender, System.EventArgs e)
        {
            try
            {
                if (disposed)
                {
                    return;
                }
                this.OnClick (e);
            }
            catch (Exception ex)
            {
                SyriFen.Application.Log.LogError("ListRow", "ItemClick", ex);
                throw;
            }
        }

        private void ItemDoubleClick(object sender, System.EventArgs e)
        {
            try
            {
                if (disposed)
                {
                    return;
                }
                this.OnDoubleClick(e);
            }
            catch (Exception ex)
            {
                SyriFen.Application.Log.LogError("ListRow", "ItemDoubleClick", ex);
                throw;
            }
        }

        private void ItemDragEnter(object sender, System.Windows.Forms.DragEventArgs e)
        {
            // The drag handlers have no disposed check and no logging, unlike the mouse and click
            // handlers.
            this.OnDragEnter (e);
        }

        private void ItemDragOver(object sender, System.Windows.Forms.DragEventArgs e)
        {
            this.OnDragOver (e);
        }

        private void ItemDragDrop(object sender, System.Windows.Forms.DragEventArgs e)
        {
            this.OnDragDrop (e);
        }

        private void ItemDragLeave(object sender, System.EventArgs e)
        {
            this.OnDragLeave (e);
        }
    }
}
