using System;
using System.Drawing;
using System.IO;

using SyriFen.Controls.ListViewControl;
using SyriFen.Search.KMSearch;

namespace SyriFen.KMUserInterface.KMWindow
{
	/// <summary>
	/// Row data for one association (document) in the knowledge management window. Rows sort by
	/// the comparison method the window shares with all of its rows.
	/// </summary>
	public class KMInformationListData : IRowData, IComparable
	{
		/// <summary>
		/// The sort setting shared by the rows of one window.
		/// </summary>
		public class ComparisonMethod
		{
			public AssociationComparisonType setting = AssociationComparisonType.ByScoreDesc;
		}

		private readonly Association association;
		private readonly ComparisonMethod comparison;
		private bool isSelected;
		private bool isFocused;
		private bool excludeFromMultiSelect;
		private bool isContextMenuShowing;
		private object dragData;
		private string label;
		private Image fileIcon;

		public KMInformationListData(Association association, ComparisonMethod comparison)
		{
			this.association = association;
			this.comparison = comparison;
			this.label = association.Document.Name;
		}

		public Association Association
		{
			get { return association; }
		}

		public bool IsForcedAssociation
		{
			get { return association.AssociationType == AssociationType.Forced; }
		}

		/// <summary>
		/// The icon the shell shows for the document's file; null for items that are not files.
		/// </summary>
		public Image FileIcon
		{
			get
			{
				if (fileIcon == null)
				{
					string path = association.Document.Path;
					if (path != null && File.Exists(path))
					{
						using (Icon icon = Icon.ExtractAssociatedIcon(path))
						{
							fileIcon = icon.ToBitmap();
						}
					}
				}
				return fileIcon;
			}
		}

		public string FileScore
		{
			get { return association.Score.ToString() + "%"; }
		}

		public DateTime FileDate
		{
			get { return association.Document.Date; }
		}

		#region IRowData Members

		public object Data
		{
			get { return association; }
			set { throw new NotSupportedException(); }
		}

		public bool IsSelected
		{
			get { return isSelected; }
			set { isSelected = value; }
		}

		public bool IsFocused
		{
			get { return isFocused; }
			set { isFocused = value; }
		}

		public string PrimaryKey
		{
			get { return association.Document.ID; }
		}

		public string Label
		{
			get { return label; }
			set { label = value; }
		}

		public object DragData
		{
			get { return dragData; }
			set { dragData = value; }
		}

		public bool ExcludeFromMultiSelect
		{
			get { return excludeFromMultiSelect; }
			set { excludeFromMultiSelect = value; }
		}

		public bool IsContextMenuShowing
		{
			get { return isContextMenuShowing; }
			set { isContextMenuShowing = value; }
		}

		#endregion

		#region IComparable Members

		public int CompareTo(object obj)
		{
			KMInformationListData other = (KMInformationListData)obj;
			Document a = this.association.Document;
			Document b = other.association.Document;

			switch (comparison.setting)
			{
				case AssociationComparisonType.ByTypeAsc:
					return a.DocumentType.CompareTo(b.DocumentType);
				case AssociationComparisonType.ByTypeDesc:
					return b.DocumentType.CompareTo(a.DocumentType);
				case AssociationComparisonType.ByNameAsc:
					return string.Compare(this.label, other.label, StringComparison.CurrentCultureIgnoreCase);
				case AssociationComparisonType.ByNameDesc:
					return string.Compare(other.label, this.label, StringComparison.CurrentCultureIgnoreCase);
				case AssociationComparisonType.ByScoreAsc:
					return this.association.Score.CompareTo(other.association.Score);
				case AssociationComparisonType.ByScoreDesc:
					return other.association.Score.CompareTo(this.association.Score);
				case AssociationComparisonType.ByDateAsc:
					return a.Date.CompareTo(b.Date);
				default:
					return b.Date.CompareTo(a.Date);
			}
		}

		#endregion
	}
}
