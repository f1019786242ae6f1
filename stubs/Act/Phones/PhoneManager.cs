// Stand-in for the ACT! SDK: Act.Framework.Phones.PhoneManager, parses phone numbers.
using System.Text.RegularExpressions;
using Act.Framework.MutableEntities;

namespace Act.Framework.Phones
{
	public class PhoneManager
	{
		/// <summary>
		/// "+44 20 7946 0000" gives country code "44" and number "20 7946 0000"; a number without a
		/// leading "+" has no country code.
		/// </summary>
		public PhoneNumber GetPhoneNumberFromString(string phone, MutableEntity entity)
		{
			Match match = Regex.Match(phone ?? string.Empty, @"^\s*\+(\d{1,4})[\s-]*(.*)$");
			if (match.Success)
				return new PhoneNumber(match.Groups[1].Value, match.Groups[2].Value);
			return new PhoneNumber(string.Empty, (phone ?? string.Empty).Trim());
		}

		public PhoneNumberFieldDescriptor GetPhoneNumberFieldDescriptor(string name)
		{
			return new PhoneNumberFieldDescriptor(name);
		}
	}
}
