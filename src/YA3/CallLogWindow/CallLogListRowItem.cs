/*
 * Shows one call log entry as a list row made of five labels and three on/off icons. A caller
 * passes an IRowData to Update, which stores it, fills or clears the controls through
 * RefreshDisplay, and then calls the base update. Every child control sends its click,
 * double-click and mouse events back through the row's handlers, which stop forwarding once the
 * disposed flag is set. CallLogRowData wraps one ICallLogEntry2, uses its Id as the primary key
 * and builds a one-line text label with the same date format the row shows.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

using SyriFen.Controls;
using SyriFen.Controls.Library;
using SyriFen.Controls.ListViewControl;
using SyriFen.Library;
using SyriFen.YA3.CallLogWindow;
using SyriFen.YA3.Calllog;

namespace SyriFen.YA3.CallLogWindow
{
	public class CallLogListRowItem : RowControlBase
	{
		// ensure the child controls use the same layout settings.
		private const int WS_EX_LAYOUTRTL = 0X400000;
        private const int WS_EX_NOINHERITLAYOUT = 0X100000;

		/// <summary>
		/// The extended styles set here apply when the window handle is created.
		/// </summary>
		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				// The layout flags are skipped in the designer so the form still lays out left to
				// right while being edited.
				if (!this.DesignMode && this.RightToLeft == RightToLeft.Yes)
				{
					// WS_EX_NOINHERITLAYOUT keeps the RTL mirroring from passing down to child
					// windows again.
					cp.ExStyle |= WS_EX_LAYOUTRTL | WS_EX_NOINHERITLAYOUT;
				}
				return cp;
			}
		}

		/// <summary>
		/// Maps each CallType value to its localized caption; filled once in the constructor and
		/// set to null in Dispose.
		/// </summary>
		private Hashtable displaystrings;
		private bool disposed;

		#region Controls
		private SyriFen.Controls.IconControl  iconNotes;
		private SyriFen.Controls.IconControl  iconRecording;
		private SyriFen.Controls.IconControl  iconStopwatch;
		private SyriFen.Controls.EllipsisLabel labelName;
		private SyriFen.Controls.EllipsisLabel labelNumber;
		private SyriFen.Controls.EllipsisLabel labelType;
		private SyriFen.Controls.EllipsisLabel labelExtension;
		private SyriFen.Controls.EllipsisLabel labelWhen;
		#endregion

		/// <summary>
		/// InitializeComponent runs first so the child controls exist before anything else in the
		/// row uses them.
		/// </summary>
		public CallLogListRowItem()
		{
			InitializeComponent();

			ResourceManager resources = ResourceHelper.GetResourceManager();

			// build the display strings
			this.displaystrings = new Hashtable();
			// Hashtable.Add throws on a duplicate key, so each CallType can be added only once
			// here.
			this.displaystrings.Add(Calllog.CallType.Incoming, LocalizationHelper.LoadString("received", resources));
			this.displaystrings.Add(Calllog.CallType.Missed, LocalizationHelper.LoadString("missed", resources));
			this.displaystrings.Add(Calllog.CallType.Outgoing, LocalizationHelper.LoadString("dialed", resources));
			this.displaystrings.Add(Calllog.CallType.Unspecified, LocalizationHelper.LoadString("all", resources));

			// start off showing the colors
			base.OnStockPaintObjectsChanged();
		}
		
		/// <summary>
		/// Each child is disposed and its field set to null, so Update must not be called
		/// afterwards, because ClearContent and SetValues would then dereference null fields.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Set before any disposal so the forwarding handlers stop raising events on this row
			// while it is torn down.
			this.disposed = true;

			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}

				if (this.iconRecording != null)
				{
					this.iconRecording.Dispose();
				}
				this.iconRecording = null;

				if (this.iconNotes != null)
				{
					this.iconNotes.Dispose();
				}
				this.iconNotes = null;

				if (this.iconStopwatch != null)
				{
					this.iconStopwatch.Dispose();
				}
				this.iconStopwatch = null;

				if (this.labelWhen != null)
				{
					this.labelWhen.Dispose();
				}
				this.labelWhen = null;

				if (this.labelNumber != null)
				{
					this.labelNumber.Dispose();
				}
				this.labelNumber = null;

				if (this.labelName != null)
				{
					this.labelName.Dispose();
				}
				this.labelName = null;

				if (this.labelExtension != null)
				{
					this.labelExtension.Dispose();
				}
				this.labelExtension = null;

				if (this.labelType != null)
				{
					this.labelType.Dispose();
				}
				this.labelType = null;

				this.displaystrings = null;
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Width 0 hides the three icons entirely, not just their On state, so an empty row shows
		/// no icons at all.
		/// </summary>
		private void ClearContent()
		{
			this.labelName.Text = "";
			this.labelNumber.Text = "";
			this.labelType.Text = "";
			this.labelWhen.Text = "";
			this.labelExtension.Text = "";
			this.iconNotes.Width = 0;
			this.iconRecording.Width = 0;
			this.iconStopwatch.Width = 0;
			this.iconNotes.On = false;
			this.iconRecording.On = false;
			this.iconStopwatch.On = false;
		}

		private void SetValues(Calllog.ICallLogEntry2 entry)
		{
			// Null name, number or extension is shown as an empty label rather than leaving the
			// previous row's text.
			this.labelName.Text = (entry.Name != null ? entry.Name : String.Empty);
			this.labelNumber.Text = (entry.Number != null ? entry.Number : String.Empty);
			this.labelExtension.Text = (entry.Extension != null ? entry.Extension : String.Empty);
			// Returns null for a type missing from displaystrings, which leaves the label blank;
			// only INCOMING, MISSED, OUTGOING and ALL are added in the constructor.
			this.labelType.Text = (string)this.displaystrings[entry.Type];
			// Date is converted to local time before formatting, so the label matches the user's
			// clock rather than the stored value.
			this.labelWhen.Text = CallLogRowData.GetFormattedCallLogDate(entry.Date.ToLocalTime());
			// Widths are restored to 16 here because ClearContent collapses them to 0; the icons
			// show their OffImage when no note, recording or timing exists.
			this.iconNotes.Width = 16;
			this.iconRecording.Width = 16;
			this.iconStopwatch.Width = 16;
			this.iconNotes.On = (entry.Annotation != null && entry.Annotation.Length > 0);
			this.iconRecording.On = (entry.Recording != null && entry.Recording.Length > 0);
			// A call shorter than a few seconds still has TotalHours above zero, so any nonzero
			// duration turns the stopwatch on.
			this.iconStopwatch.On = (entry.StopWatch.TotalHours > 0);
		}

		/// <summary>
		/// Picks between clearing and filling so that every call leaves all eight controls in a
		/// known state.
		/// </summary>
		private void RefreshDisplay()
		{
			// A null row or null data blanks every label and hides the icons, so a reused row
			// never shows a previous entry.
			if (this.rowData == null || this.rowData.Data == null)
			{
				this.ClearContent();
			}
			else
			{
				// The cast throws InvalidCastException if the row's Data is anything other than an
				// ICallLogEntry2.
				this.SetValues((ICallLogEntry2)this.rowData.Data);
			}
		}

		/// <summary>
		/// Each image goes through ReplaceColor and the result is written back, so later calls
		/// start from the already recolored image.
		/// </summary>
		protected override void UpdateIconColors()
		{
			// OnImage takes the normal text color and OffImage the disabled text color, so the on
			// and off states stay distinct after a theme change.
			this.iconNotes.OnImage = AppColors.FlatArea.ReplaceColor(this.iconNotes.OnImage, AppColors.FlatArea.Text.Color);
			this.iconNotes.OffImage = AppColors.FlatArea.ReplaceColor(this.iconNotes.OffImage, AppColors.FlatArea.DisabledText.Color);

			this.iconRecording.OnImage = AppColors.FlatArea.ReplaceColor(this.iconRecording.OnImage, AppColors.FlatArea.Text.Color);
			this.iconRecording.OffImage = AppColors.FlatArea.ReplaceColor(this.iconRecording.OffImage, AppColors.FlatArea.DisabledText.Color);

			this.iconStopwatch.OnImage = AppColors.FlatArea.ReplaceColor(this.iconStopwatch.OnImage, AppColors.FlatArea.Text.Color);
			this.iconStopwatch.OffImage = AppColors.FlatArea.ReplaceColor(this.iconStopwatch.OffImage, AppColors.FlatArea.DisabledText.Color);
		}

		/// <summary>
		/// Lays the columns out left to right in an 18-pixel-high, 495-wide row: type at x 7,
		/// extension 78, name 128, number 212, date 317, then the stopwatch, notes and recording
		/// icons at 444, 461 and 478. Only the name label is anchored on both sides, so it alone
		/// stretches when the row is resized. Every child hooks the same five handlers, so a click
		/// anywhere on the row acts on the row.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CallLogListRowItem));
			this.labelType = new SyriFen.Controls.EllipsisLabel();
			this.labelName = new SyriFen.Controls.EllipsisLabel();
			this.labelNumber = new SyriFen.Controls.EllipsisLabel();
			this.labelWhen = new SyriFen.Controls.EllipsisLabel();
			this.iconStopwatch = new SyriFen.Controls.IconControl();
			this.iconNotes = new SyriFen.Controls.IconControl();
			this.iconRecording = new SyriFen.Controls.IconControl();
			this.labelExtension = new SyriFen.Controls.EllipsisLabel();
			this.SuspendLayout();
			
			this.labelType.Anchor = (System.Windows.Forms.AnchorStyles.Left);
			this.labelType.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labelType.Location = new System.Drawing.Point(7, 1);
			this.labelType.Name = "labelType";
			this.labelType.Size = new System.Drawing.Size(70, 16);
			this.labelType.TabIndex = 0;
			this.labelType.Text = "type";
			this.labelType.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.labelType.WordWrap = false;
			this.labelType.DoubleClick += new System.EventHandler(this.OnControlDoubleClick);
			this.labelType.Click += new System.EventHandler(this.OnControlClick);
			this.labelType.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnControlMouseDown);
			this.labelType.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnControlMouseMove);
			this.labelType.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnControlMouseUp);
			
			this.labelName.Anchor = (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.labelName.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labelName.Location = new System.Drawing.Point(128, 1);
			this.labelName.Name = "labelName";
			this.labelName.Size = new System.Drawing.Size(75, 16);
			this.labelName.TabIndex = 1;
			this.labelName.Text = "name";
			this.labelName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.labelName.WordWrap = false;
			this.labelName.DoubleClick += new System.EventHandler(this.OnControlDoubleClick);
			this.labelName.Click += new System.EventHandler(this.OnControlClick);
			this.labelName.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnControlMouseDown);
			this.labelName.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnControlMouseMove);
			this.labelName.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnControlMouseUp);
			
			this.labelNumber.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.labelNumber.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labelNumber.Location = new System.Drawing.Point(212, 1);
			this.labelNumber.Name = "labelNumber";
			this.labelNumber.Size = new System.Drawing.Size(101, 16);
			this.labelNumber.TabIndex = 2;
			this.labelNumber.Text = "number";
			this.labelNumber.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.labelNumber.WordWrap = false;
			this.labelNumber.DoubleClick += new System.EventHandler(this.OnControlDoubleClick);
			this.labelNumber.Click += new System.EventHandler(this.OnControlClick);
			this.labelNumber.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnControlMouseDown);
			this.labelNumber.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnControlMouseMove);
			this.labelNumber.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnControlMouseUp);
			
			this.labelWhen.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.labelWhen.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labelWhen.Location = new System.Drawing.Point(317, 1);
			this.labelWhen.Name = "labelWhen";
			this.labelWhen.Size = new System.Drawing.Size(126, 16);
			this.labelWhen.TabIndex = 3;
			this.labelWhen.Text = "10:28am 28/10/2004";
			this.labelWhen.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.labelWhen.WordWrap = false;
			this.labelWhen.DoubleClick += new System.EventHandler(this.OnControlDoubleClick);
			this.labelWhen.Click += new System.EventHandler(this.OnControlClick);
			this.labelWhen.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnControlMouseDown);
			this.labelWhen.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnControlMouseMove);
			this.labelWhen.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnControlMouseUp);
			
			this.iconStopwatch.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.iconStopwatch.Color = null;
			this.iconStopwatch.Location = new System.Drawing.Point(444, 2);
			this.iconStopwatch.Name = "iconStopwatch";
			this.iconStopwatch.OffImage = ((System.Drawing.Image)resources.GetObject("iconStopwatch.OffImage"));
			this.iconStopwatch.On = false;
			this.iconStopwatch.OnImage = ((System.Drawing.Image)resources.GetObject("iconStopwatch.OnImage"));
			this.iconStopwatch.Size = new System.Drawing.Size(16, 15);
			this.iconStopwatch.TabIndex = 4;
			this.iconStopwatch.TabStop = false;
			this.iconStopwatch.Text = "iconControl1";
			this.iconStopwatch.DoubleClick += new System.EventHandler(this.OnControlDoubleClick);
			this.iconStopwatch.Click += new System.EventHandler(this.OnControlClick);
			this.iconStopwatch.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnControlMouseDown);
			this.iconStopwatch.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnControlMouseMove);
			this.iconStopwatch.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnControlMouseUp);
			
			this.iconNotes.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.iconNotes.Color = null;
			this.iconNotes.Location = new System.Drawing.Point(461, 2);
			this.iconNotes.Name = "iconNotes";
			this.iconNotes.OffImage = ((System.Drawing.Image)resources.GetObject("iconNotes.OffImage"));
			this.iconNotes.On = false;
			this.iconNotes.OnImage = ((System.Drawing.Image)resources.GetObject("iconNotes.OnImage"));
			this.iconNotes.Size = new System.Drawing.Size(16, 15);
			this.iconNotes.TabIndex = 5;
			this.iconNotes.TabStop = false;
			this.iconNotes.Text = "iconControl1";
			this.iconNotes.DoubleClick += new System.EventHandler(this.OnControlDoubleClick);
			this.iconNotes.Click += new System.EventHandler(this.OnControlClick);
			this.iconNotes.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnControlMouseDown);
			this.iconNotes.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnControlMouseMove);
			this.iconNotes.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnControlMouseUp);
			
			this.iconRecording.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.iconRecording.Color = null;
			this.iconRecording.Location = new System.Drawing.Point(478, 2);
			this.iconRecording.Name = "iconRecording";
			this.iconRecording.OffImage = ((System.Drawing.Image)resources.GetObject("iconRecording.OffImage"));
			this.iconRecording.On = false;
			this.iconRecording.OnImage = ((System.Drawing.Image)resources.GetObject("iconRecording.OnImage"));
			this.iconRecording.Size = new System.Drawing.Size(16, 15);
			this.iconRecording.TabIndex = 6;
			this.iconRecording.TabStop = false;
			this.iconRecording.DoubleClick += new System.EventHandler(this.OnControlDoubleClick);
			this.iconRecording.Click += new System.EventHandler(this.OnControlClick);
			this.iconRecording.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnControlMouseDown);
			this.iconRecording.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnControlMouseMove);
			this.iconRecording.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnControlMouseUp);
			
			this.labelExtension.Anchor = (System.Windows.Forms.AnchorStyles.Left);
			this.labelExtension.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labelExtension.Location = new System.Drawing.Point(78, 1);
			this.labelExtension.Name = "labelExtension";
			this.labelExtension.Size = new System.Drawing.Size(50, 16);
			this.labelExtension.TabIndex = 7;
			this.labelExtension.Text = "exten";
			this.labelExtension.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.labelExtension.WordWrap = false;
			this.labelExtension.DoubleClick += new System.EventHandler(this.OnControlDoubleClick);
			this.labelExtension.Click += new System.EventHandler(this.OnControlClick);
			this.labelExtension.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnControlMouseDown);
			this.labelExtension.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnControlMouseMove);
			this.labelExtension.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnControlMouseUp);
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(239)), ((System.Byte)(235)), ((System.Byte)(222)));
			this.Controls.Add(this.labelExtension);
			this.Controls.Add(this.iconRecording);
			this.Controls.Add(this.iconNotes);
			this.Controls.Add(this.iconStopwatch);
			this.Controls.Add(this.labelWhen);
			this.Controls.Add(this.labelNumber);
			this.Controls.Add(this.labelName);
			this.Controls.Add(this.labelType);
			this.Name = "CallLogListRowItem";
			this.Size = new System.Drawing.Size(495, 18);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Raises the row's own Click, so listeners subscribed to the row see clicks on any child.
		/// </summary>
		private void OnControlClick(object sender, EventArgs e)
		{
			if (!this.disposed)
				this.OnClick(e);
		}

		private void OnControlDoubleClick(object sender, EventArgs e)
		{
			if (!this.disposed)
				this.OnDoubleClick(e);
		}

		private void OnControlMouseDown(object sender, MouseEventArgs e)
		{
			// Mouse down is forwarded only when the row holds data, so an empty row cannot start a
			// selection or drag.
			if (!this.disposed && this.rowData != null)
				this.OnMouseDown(e);
		}

		private void OnControlMouseMove(object sender, MouseEventArgs e)
		{
			if (!this.disposed)
				this.OnMouseMove(e);
		}

		private void OnControlMouseUp(object sender, MouseEventArgs e)
		{
			if (!this.disposed)
				this.OnMouseUp(e);
		}

		/// <summary>
		/// Rows are reused for different data, so each call replaces the whole display rather than
		/// changing only some fields.
		/// </summary>
		public override void Update(IRowData row)
		{
			// rowData must be set before RefreshDisplay, which reads it, and before the base
			// update.
			this.rowData = row;
			this.RefreshDisplay();
			base.Update(row);
		}
	}

	/// <summary>
	/// Holds the per-row state the list needs: the entry, its key, a text label and the selection,
	/// focus and context-menu flags.
	/// </summary>
	public class CallLogRowData : IRowData
	{
		private ICallLogEntry2 clEntry;
		private bool isSelected;
		private string pKey;
		private bool isFocused;
		private string label;
		private bool isContextMenuShowing;

		/// <summary>
		/// Shared by the row control and the label built below, so both show dates the same way.
		/// </summary>
		internal static string GetFormattedCallLogDate(DateTime date)
		{
			// Short time then short date in the current culture, e.g. "10:28 AM 10/28/2004" under
			// en-US.
			return date.ToString("t") + " " + date.ToString("d");
		}

		public CallLogRowData(ICallLogEntry2 entry)
		{
			SetData(entry);
		}

		/// <summary>
		/// A null entry throws NullReferenceException at entry.Id. With name N, number 100 and
		/// extension 12, the label reads "N (100) ", then the "rs_onext" string, then " 12 ", then
		/// the formatted local date; a null name or number concatenates as empty text.
		/// </summary>
		private void SetData(ICallLogEntry2 entry)
		{
			clEntry = entry;
			pKey = entry.Id;

			ResourceManager resources = ResourceHelper.GetResourceManager();
			// Built once when data is assigned, so later changes to the entry do not reach the
			// label until Data is set again.
			this.label = entry.Name + " (" + entry.Number + ") " + LocalizationHelper.LoadString("rs_onext", resources)
				+ " " + entry.Extension + " " + GetFormattedCallLogDate(entry.Date.ToLocalTime());
		}

		#region IRowData Members

		#region Properties
		public object Data
		{
			get{ return this.clEntry; }
			// Setting Data rebuilds the key and label; a value of another type throws
			// InvalidCastException.
			set{ this.SetData((ICallLogEntry2)value); }
		}

		public bool IsSelected
		{
			get{ return this.isSelected; }
			set{ this.isSelected = value; }
		}

		public string PrimaryKey
		{
			get{ return this.pKey; }
		}

		public bool IsFocused
		{
			get{ return this.isFocused; }
			set{ this.isFocused = value; }
		}

		public string Label
		{
			get{ return this.label; }
			// An assigned label stays until Data is set again, which overwrites it with the built
			// one.
			set{ this.label = value; }
		}

		public object DragData
		{
			// Dragging a row carries the call log entry itself.
			get{ return this.Data; }
			// Assignments are ignored, so the drag payload always follows Data.
			set{ }
		}

		public bool ExcludeFromMultiSelect
		{
			// Call log rows always take part in multi-select; assignments are ignored.
			get{ return false; }
			set{ }
		}

		public bool IsContextMenuShowing
		{
			get{ return isContextMenuShowing; }
			set{ isContextMenuShowing = value; }
		}

		#endregion

		#endregion
	}
}
