using System;
using System.Runtime.Serialization;
using SyriFen.Search.Engine;

namespace SyriFen.Search.PIMSearch {
	///<summary>
	/// The parameters contacted to the MS Outlook datasource. 
	/// There are no parameters.
	///</summary>
	[Serializable]
	public class OutlookDataSourceParameters : IDataSourceParameters, ICloneable, ISerializable {
		public OutlookDataSourceParameters() {
		}
		/// <summary>
		/// Needed for ISerializable deserialization, even though there is nothing to read.
		/// </summary>
		public OutlookDataSourceParameters(SerializationInfo info, StreamingContext context) : this ()	{
			// no parameters to deserialize
		}
		

		#region IDataSourceParameters Members
		[Obsolete]
		public string[] Passwords {
			get { return new string[0]; }
			set { }
		}

		[Obsolete]
		public string DataSourceTypeID {
			// Unlike the KMSearch parameters, this returns a fixed value, not the Outlook type ID.
			get { return "UNUSED"; }
		}

		[Obsolete]
		public object Parameters {
			get { return this; }
		}
		#endregion
		#region ICloneable Members
		public object Clone() {
			return new OutlookDataSourceParameters();
		}
		#endregion
		#region ISerializable Members

		public void GetObjectData(SerializationInfo info, StreamingContext context) {
			// no parameters
		}

		#endregion
	}
}
