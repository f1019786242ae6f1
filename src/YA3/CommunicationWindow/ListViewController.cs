using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using SyriFen.Controls.ListViewControl;

namespace SyriFen.YA3.CommunicationWindow
{
    /// <summary>
    /// Provides a mechanism for controlling a ListViewControl contained within the ListControlForm.
    /// Support is provided for Participant UI events.
    /// </summary>
    public class ListViewController : SyriFen.Controls.ListViewControl.ListViewController
    {
        /// <summary>
        /// ArrayList's that contains the participants of this listview controller
        /// </summary>
        private ArrayList rowDataList = new ArrayList();

        #region Collection Methods

        public override int IndexOf(IRowData row)
        {
            return rowDataList.IndexOf(row);
        }

        public override bool GetRowAt(int index, ref IRowData row)
        {
            // Indexes run from 0 to RowCount minus 1. Anything outside that range throws instead
            // of returning false.
            if (index < 0 || index >= rowDataList.Count)
                throw (new ArgumentException("index is out of range."));

            // The row is looked up locally first and then handed to the base implementation, whose
            // result is returned.
            row = rowDataList[index] as IRowData;
            return base.GetRowAt(index, ref row);
        }

        public override int RowCount
        {
            get { return rowDataList.Count; }
        }

        #endregion

        #region Events

        public event ParticipantEventHandler ParticipantMouseUp;
        public event ParticipantEventHandler ContextMenuPopup;

        #endregion

        public override void AddView(IListView view)
        {
            view.RowAdded += ViewRowAdded;
            view.RowRemoved += ViewRowRemoved;
            // The rows must be ParticipantRow, because ViewRowAdded and ViewRowRemoved cast the
            // row control to that type.
            view.RowType = typeof(ParticipantRow);
            base.AddView(view);
        }

        public override void Dispose()
        {
            // Only the current View is unsubscribed. Views added earlier through AddView keep
            // their handlers.
            if (View != null)
            {
                View.RowAdded -= ViewRowAdded;
                View.RowRemoved -= ViewRowRemoved;
            }
            base.Dispose();
        }

        #region Event Handler Functions

        private void OnParticipantMouseUp(object sender, ParticipantEventArgs e)
        {
            if (ParticipantMouseUp != null)
                ParticipantMouseUp(sender, e);
        }

        private void OnContextMenuPopup(object sender, ParticipantEventArgs e)
        {
            if (ContextMenuPopup != null)
                ContextMenuPopup(sender, e);
        }

        #endregion

        #region Object Model

        /// <summary>
        /// List of rows
        /// </summary>
        public IList RowData
        {
            get
            {
                return rowDataList;
            }
            set
            {
                // An ArrayList is used directly. Any other IList is wrapped so row access works on
                // the same underlying list.
                rowDataList = value as ArrayList ?? (value != null ? ArrayList.Adapter(value) : null);
                UpdateView();
            }
        }

        /// <summary>
        /// Participant Event Arguments (for use with ParticipantEventHandler
        /// </summary>
        public class ParticipantEventArgs
        {
            /// <summary>
            /// Standard constructor
            /// </summary>
            /// <param name="index">Participant index</param>
            public ParticipantEventArgs(Int32 index)
            {
                this.index = index;
            }

            /// <summary>
            /// Standard constructor
            /// </summary>
            /// <param name="index">Participant index</param>
            /// <param name="mouseEventArgs">Mouse Event Arguments</param>
            public ParticipantEventArgs(Int32 index, MouseEventArgs mouseEventArgs)
            {
                this.index = index;
                this.mouseEventArgs = mouseEventArgs;
            }

            private readonly MouseEventArgs mouseEventArgs;
            private readonly int index = -1;

            /// <summary>
            /// Participant Index
            /// </summary>
            public Int32 Index
            {
                get
                {
                    return index;
                }
            }

            /// <summary>
            /// Mouse Event Args
            /// </summary>
            public MouseEventArgs MouseEventArgs
            {
                get
                {
                    return mouseEventArgs;
                }
            }
        }

        /// <summary>
        /// Participant Event Handler (invoked for various participant UI events)
        /// </summary>
        public delegate void ParticipantEventHandler(object sender, ParticipantEventArgs e);
        #endregion

        #region Internal Functionality
        /// <summary>
        /// Called to handle a ListView Row Added event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ViewRowAdded(object sender, ListViewRowEventArgs e)
        {
            e.RowControl.Control.ContextMenu = new ParticipantContextMenu();
            e.RowControl.Control.ContextMenu.Popup += new EventHandler(ContextMenuPopupHandler);
            ((SyriFen.YA3.CommunicationWindow.ParticipantRow)e.RowControl.Control).LabelMouseUp +=
                new MouseEventHandler(ParticipantLabelMouseUpHandler);
        }

        /// <summary>
        /// Called to handle a ListView Row Removed event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// 
        void ViewRowRemoved(object sender, ListViewRowEventArgs e)
        {
            // Removing a new delegate instance works because delegate equality compares the target
            // and method. The context menu created in ViewRowAdded itself stays on the control.
            e.RowControl.Control.ContextMenu.Popup -= new EventHandler(ContextMenuPopupHandler);
            ((SyriFen.YA3.CommunicationWindow.ParticipantRow)e.RowControl.Control).LabelMouseUp -=
                new MouseEventHandler(ParticipantLabelMouseUpHandler);
        }

        /// <summary>
        /// Called to handle a Participant MouseUp event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ParticipantLabelMouseUpHandler(object sender, MouseEventArgs e)
        {
            IRowControl rc = sender as IRowControl;
            if (rc != null && rc.Data != null)
            {
                // The index is -1 if the row data is no longer in rowDataList.
                int index = this.IndexOf(rc.Data);
                OnParticipantMouseUp(sender, new ParticipantEventArgs(index, e));
            }
        }

        /// <summary>
        /// Called to handle a Participants ContextMenu.Popup event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ContextMenuPopupHandler(object sender, EventArgs e)
        {
            ContextMenu cm = sender as ContextMenu;
            if (cm != null)
            {
            // The menu's SourceControl identifies the row. Popups on controls that are not row
            // controls, or on rows without data, raise no event.
            IRowControl rc = cm.SourceControl as IRowControl;
            if (rc != null && rc.Data != null)
            {
                int index = this.IndexOf(rc.Data);
                // Context-menu events carry no mouse arguments, so MouseEventArgs is null for
                // them.
                OnContextMenuPopup(sender, new ParticipantEventArgs(index));
            }
        }
        }
        #endregion
    }
}
