/*
 * Reports a name as the search engine's data source type ID, returns null for Parameters, and
 * holds a password array that starts empty. Clone passes only the name, so a clone starts with an
 * empty password array.
 */
using System;
using SyriFen.Search.Engine;

namespace SyriFen.DesktopAssistant.PIM.Legacy {

	public class DataSourceParameters :
		IDataSourceParameters
		,ICloneable {

		public DataSourceParameters(string name) {
			this.name = name;
		}

		public string[] Passwords {
			get { return this.passwords; }
			set { this.passwords = value; }
		}

		#region member variables

		private string name;

		private string[] passwords = new string[0];

		#endregion

		#region IDataSourceParameters Members

		public string DataSourceTypeID {
			get { return this.name; }
		}

		public object Parameters {
			get { return null; }
		}

		#endregion

		#region ICloneable Members

		public object Clone() {
			return new DataSourceParameters(this.name);
		}

		#endregion

	}
}
