// Stand-in for the ACT! SDK: Act.Framework.Phones.PhoneNumberFieldDescriptor, a part of a phone number (COUNTRYCODE or NUMBER).
using System;

namespace Act.Framework.Phones
{
	public class PhoneNumberFieldDescriptor
	{
		public PhoneNumberFieldDescriptor(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }

		public object GetValue(PhoneNumber phoneNumber)
		{
			switch (Name.ToUpperInvariant())
			{
				case "COUNTRYCODE": return phoneNumber.CountryCode;
				case "NUMBER": return phoneNumber.Number;
				default: throw new ArgumentException("Unknown phone number field " + Name);
			}
		}
	}
}
