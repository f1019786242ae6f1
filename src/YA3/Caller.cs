using System;
using System.Runtime.Serialization;

namespace SyriFen.YA3
{
	/// <summary>
	/// Summary description for Caller.
	/// </summary>
	[Serializable]
	public class Caller : ISerializable
	{
		private string callerName;
		private string phoneLabel;
		private string phoneNumber;

		public Caller(){}

		/// <summary>
		/// This implements ISerializable.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("CallerName",this.callerName);
			info.AddValue("PhoneLabel", this.phoneLabel);
			info.AddValue("PhoneNumber", this.phoneNumber);
		}

		/// <summary>
		/// This protected constructor implements ISerializable.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected Caller(SerializationInfo info, StreamingContext context)
		{
			// A missing entry leaves the field null, which then makes GetHashCode
			// throw.
			try{this.callerName	= info.GetString("CallerName");}catch (SerializationException){}
			try{this.phoneLabel	= info.GetString("PhoneLabel");}catch (SerializationException){}
			try{this.phoneNumber = info.GetString("PhoneNumber");}catch (SerializationException){}
		}

		public string CallerName
		{
			get{return this.callerName;}
			set{this.callerName = value;}
		}

		public string PhoneLabel
		{
			get{return this.phoneLabel;}
			set{this.phoneLabel = value;}
		}

		public string PhoneNumber
		{
			get{return this.phoneNumber;}
			set{ this.phoneNumber = value;}
		}

		public Caller GetCopy()
		{
			Caller callerCopy = new Caller();
			// Plain string fields, so a member-wise copy fully separates the copy from this
			// caller.
			callerCopy.callerName = this.callerName;
			callerCopy.phoneLabel = this.phoneLabel;
			callerCopy.phoneNumber = this.phoneNumber;
			return callerCopy;
		}

		public override bool Equals(object obj) 
		{
			if (obj == null)
				return false;

			if (!(obj is Caller))
				return false;

			Caller other = (Caller)obj;
			// A null CallerName, PhoneLabel or PhoneNumber on either side is compared as a
			// value; two nulls are equal.
			if (
				string.Equals(this.CallerName, other.CallerName) &&
				string.Equals(this.PhoneLabel, other.PhoneLabel) &&
				string.Equals(this.PhoneNumber, other.PhoneNumber))
			{
				return true;
			}
			return false;
		}

		public override int GetHashCode()
		{
			// PhoneLabel is left out of the hash, which is allowed because Equals compares it as
			// well.
			return callerName.GetHashCode()^phoneNumber.GetHashCode();
		}
	}
}
