// Stand-in for the ACT! SDK: Act.Framework.Phones.PhoneNumber, a phone number split into country code and number.
namespace Act.Framework.Phones
{
	public class PhoneNumber
	{
		public PhoneNumber(string countryCode, string number)
		{
			CountryCode = countryCode;
			Number = number;
		}

		public string CountryCode { get; private set; }

		public string Number { get; private set; }
	}
}
