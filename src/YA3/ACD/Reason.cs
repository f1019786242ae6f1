using System;
using System.Runtime.Serialization;
using System.Collections;

namespace SyriFen.YA3.ACD
{
	/// <summary>
	///		Represents a termination reason.
	///		
	///		If you modify any property or method in this interface, make sure to update the remoting wrapper.
	/// </summary>
	[Serializable]
	public class Reason : IReason, ISerializable
	{
		/// <summary>
		/// Initializes a new instance of the <b><see cref="Reason"/></b> class.
		/// </summary>
		/// <param name="code">The code that specifies the reason for termination.</param>
		/// <param name="label">The text that specifies the reason for termination.</param>
		public Reason(string code, string label)
		{
			// The constructor assigns the fields directly, so the numeric and 12-character checks
			// in the Code setter do not apply here.
			this.code = code;
			this.label = label;

			this.table = new Hashtable();
		
			this.guid = Guid.NewGuid();
		}

		/// <summary>
		/// Serialization constructor; the field names read here must match those written in
		/// GetObjectData.
		/// </summary>
		public Reason(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			this.code = info.GetString("code");
			this.label = info.GetString("label");
			this.table = info.GetValue("table", typeof(Hashtable)) as Hashtable;
			// A stream without a "guid" entry makes GetValue throw, so a fresh identity is
			// generated instead.
			try
			{
				this.guid = (Guid)info.GetValue("guid", typeof(Guid));
			}
			catch (SerializationException)
			{
				// client doesn't know about it yet.
				this.guid = Guid.NewGuid();
			}
		}

		/// <summary>
		///		Determines whether two <see cref="IReason"/> objects are the same.
		/// </summary>
		/// <param name="obj">The <see cref="IReason"/> object to compare with the current <see cref="IReason"/> object.</param>
		/// <returns>True if the specified <see cref="IReason"/> object is equal to the current <see cref="IReason"/> object; otherwise, false.</returns>
		public override bool Equals(object obj)
		{
			// Equality compares only Code and Label, so two instances with different tables or
			// guids can still be equal.
			IReason other = obj as IReason;
			if (other == null
				|| other.Code != this.Code
				|| other.Label != this.Label)
				return false;

			return true;
		}

		/// <summary>
		///		Gets or sets the code that specifies the reason for termination.
		/// </summary>
		/// <value>
		///		The code that specifies the reason for termination.
		/// </value>
		/// <remarks>
		///		Only non-negative numeric codes of at most 12 characters are accepted; other values are ignored.
		/// </remarks>
		public string Code
		{
			get
			{
				return this.code;
			}
			set
			{
				// Values that are negative, not a whole number or longer than 12 characters are
				// dropped silently and the old code is kept. For example, "-5" and "1234567890123"
				// are both rejected.
				if (IsNumeric(value) && value.Length <= this.maxCodelength)
				{
					code = value;
				}
			}
		}

		/// <summary>
		///		Checks whether a string is a non-negative number.
		/// </summary>
		/// <param name="number">The number to check.</param>
		/// <returns>True if it is a non-negative number, false otherwise.</returns>
		private static bool IsNumeric(string number)
		{
			try
			{
				// Surrounding whitespace is ignored here, but the length check in the setter
				// counts it.
				long l = long.Parse(number.Trim());
				if (l < 0)
					return false;
				return true;
			}
			catch
			{
				// A null string, text that is not a number and values outside the long range all
				// end up here.
				return false;
			}
		}

		/// <summary>
		///		Gets or sets the text that specifies the reason for termination.
		/// </summary>
		/// <value>
		///		The text that specifies the reason for termination.
		/// </value>
		public string Label
		{
			get
			{
				return this.label;
			}
			set
			{
				this.label = value;
			}
		}

		/// <summary>
		///		Returns a string that represents the current object.
		/// </summary>
		/// <returns>A string that represents the current object.</returns>
		public override string ToString()
		{
			// An empty code yields only the label; otherwise "7 - Busy" for code "7" and label
			// "Busy".
			if (this.code.Length > 0)
				return this.code + " - " + this.label;
			else
				return this.label;
		}

		#region ISerializable Members

		public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			info.AddValue("code", this.code);
			info.AddValue("label", this.label);
			info.AddValue("table", this.table);
			info.AddValue("guid", this.guid);
		}

		#endregion

		/// <summary>
		///		Gets or sets the value associated with the specified key.
		/// </summary>
		/// <value>
		///		The <see cref="string"/> to retrieve.
		/// </value>
		/// <param name="index">
		///		A key to locate.
		/// </param>
		public string this[string index]
		{
			get
			{
				// A missing key, or a value that is not a string, gives String.Empty rather than
				// null.
				if (this.table.Contains(index))
					return this.table[index] as string;
				else
					return String.Empty;
			}
			set
			{
				this.table[index] = value;
			}
		}

		#region Misc members
		
		/// <summary>
		///		Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>A hash code for the current <see cref="Reason"/>.</returns>
		public override int GetHashCode()
		{
			// The hash comes from Code and Label, the same values that Equals compares.
			int hash = this.code == null ? 0 : this.code.GetHashCode();
			return unchecked(hash * 31 + (this.label == null ? 0 : this.label.GetHashCode()));
		}

		#endregion

		#region Private members

		private string code;
		private string label;
		private readonly Hashtable table;		
		private readonly Guid guid;
		private readonly int maxCodelength = 12;
		#endregion
	}
}
