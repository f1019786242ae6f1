/*
 * Wraps a Ringtone as a list row whose label is the ringtone's file name, and sorts rows first by
 * ringtone type and then by file name.
 */
using System;
using SyriFen.Controls.ListViewControl;
using SyriFen.Controls;
using RingtoneType = SyriFen.Framework.Ringtone.RingtoneType;

namespace SyriFen.YA3.ConfigurationWindow
{
	using SyriFen.Framework;
	public class RingtoneListData : BasicRowData, IComparable, IComparable<RingtoneListData>
	{
		public Ringtone Ringtone = null;
		
		public override string Label
		{
			get { return Ringtone.FileName; }
			// Setting the label renames the wrapped ringtone's FileName itself.
			set { Ringtone.FileName = value; }
		}
		
		public RingtoneListData( Ringtone ringtone )
		{
			this.Ringtone = ringtone;
		}

		public int CompareTo( RingtoneListData other )
		{
			if( this.Ringtone.Type == other.Ringtone.Type ) {
				return this.Ringtone.FileName.CompareTo( other.Ringtone.FileName );
			}
			// The types differ here. System ringtones sort before all others and default before
			// custom, so a Default row against a Custom one returns -1, and the reverse returns 1.
			if( this.Ringtone.Type == RingtoneType.SystemRingtone || ( this.Ringtone.Type == RingtoneType.Default && other.Ringtone.Type == RingtoneType.Custom ) ) {
				return -1;
			}
			return 1;
		}
		
		public int CompareTo( object obj )
		{
			if( obj is RingtoneListData ) {
				return this.CompareTo( obj as RingtoneListData );
			}
			// Objects of any other type, null included, compare as equal.
			return 0;
		}
	}
}
