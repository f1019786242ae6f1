using System;
using SyriFen.Text;

namespace SyriFen.Contacts
{
	/// <summary>
	/// Account code with an optional label; the number is always stored in normalized form via
	/// SetNumber.
	/// </summary>
	[Serializable]
	public class AccountCode:IAccountCode
	{
		private string label="";

		/// <summary>
		/// NOTE: IF this becomes polymorphic, make sure the actual value of number gets set in here somewhere.
		/// If an sub-class implements this, it needs to at the very least set number directly.
		/// Or if another programer does not have access to this, he should need to create an interface.
		/// </summary>
		private string number="";

		/// <summary>
		/// Keeps a trailing '#' only when the raw input is shorter than 13 characters; the stored
		/// value is '^' plus the digits, capped at 13 characters. Example: "55-1234#" becomes
		/// "^551234#". Fewer than two digits stores an empty string.
		/// </summary>
		private void SetNumber(string number)
		{
			string suffix = (number != null && number.EndsWith("#"))?"#":String.Empty;
			// Null input reaches this Length call, so callers must pass a non-null number.
			if(number.Length >= 13)
				suffix =  String.Empty;
			number = StringTools.ExtractDigit(number);
			if(number.Length < 2)
				number = String.Empty;
			else
				number = "^"+number;
			// The cap applies after the '^' is added, so at most 12 digits survive before any
			// suffix.
			this.number = number.Substring(0,Math.Min(number.Length,13))+suffix;
		}


		/// <summary>
		/// *NOTE: IF this becomes polymorphic, make sure the actual value of number 
		/// gets set in here somewhere. If an sub-class implements this, 
		/// it needs to at the very least set number directly.
		/// Or if another programer does not have access to this, 
		/// he should need to create an interface.</summary>
		/// <param name="label"></param>
		/// <param name="number"></param>
		public AccountCode(string label,string number)
		{
			this.label = label;
			SetNumber(number);
		}
		/// <summary>
		/// *NOTE: IF this becomes polymorphic, make sure the actual value of number gets set in here somewhere. If an sub-class implements this, it needs to at the very least set number directly.
		/// Or if another programer does not have access to this, he should need to create an interface.
		/// </summary>
		/// <param name="number"></param>
		public AccountCode(string number)
		{
			label="";
			SetNumber(number);
		}
		/// <summary>
		/// Gets or sets the Label.
		/// </summary>
		public string Label
		{
			get{
				return (label==null)?"": label;
			}
			set{
				// An empty label is stored as null; the getter maps it back to "", so callers
				// never see null.
				if(value == null || value == "")
					label =  null;
				else
					label = value.Substring(0,Math.Min(value.Length,127));
			}
		}
		/// <summary>
		/// Gets or sets the Number.
		/// </summary>
		public string Number
		{
			get{
				return (number == null)?"": number;
			}
			set{
				SetNumber(value);
			}
		}

		/// <summary>
		/// Tests whether another account code has equal values
		/// </summary>
		/// <param name="obj">The object to test against</param>
		/// <returns>true if the contact is equal, otherwise false</returns>
		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;
			// Exact type match is required, so a subclass instance never equals a base instance.
			if (GetType() != obj.GetType())
				return false;
			
			IAccountCode tIAccountCode = (IAccountCode) obj;
			// Compares both Label properties, which return "" for null, so a null label equals an
			// empty one.
			if (!Object.Equals(Label, tIAccountCode.Label))
				return false;
			if (!Object.Equals(number, tIAccountCode.Number))
				return false;
			return true;
		}
		/// <summary>
		/// See<Code>Object.GetHashCode</Code>
		/// </summary>
		/// <returns>See Object.GetHashCode</returns>
		public override int GetHashCode()
		{
			// Value-based hash over the same properties that Equals compares.
			return Label.GetHashCode() ^ Number.GetHashCode();
		}
	}
}
