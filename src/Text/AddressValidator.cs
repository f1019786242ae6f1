using System;
using System.Net;
using System.Text.RegularExpressions;

namespace SyriFen.Text
{
	/// <summary>
	/// Checks whether strings are well-formed e-mail, SIP, IP or domain addresses. Only the form
	/// is checked; nothing is resolved.
	/// </summary>
	public sealed class AddressValidator
	{
		private const string DomainPattern = @"([A-Za-z0-9]([A-Za-z0-9\-]*[A-Za-z0-9])?\.)*[A-Za-z0-9]([A-Za-z0-9\-]*[A-Za-z0-9])?";
		private const string UserPattern = @"[A-Za-z0-9!#$%&'*+/=?^_`{|}~\-]+(\.[A-Za-z0-9!#$%&'*+/=?^_`{|}~\-]+)*";

		private static readonly Regex emailRegex = new Regex(
			"^" + UserPattern + "@" + DomainPattern + @"\.[A-Za-z]{2,}$");
		private static readonly Regex sipRegex = new Regex(
			@"^(sips?:)?" + UserPattern + "@" + DomainPattern + @"(:\d{1,5})?$", RegexOptions.IgnoreCase);
		private static readonly Regex ipv4Regex = new Regex(
			@"^(25[0-5]|2[0-4]\d|1\d\d|[1-9]?\d)(\.(25[0-5]|2[0-4]\d|1\d\d|[1-9]?\d)){3}$");
		private static readonly Regex domainRegex = new Regex(
			"^" + DomainPattern + "$");

		private AddressValidator()
		{
		}

		/// <summary>
		/// user@domain.tld, with no display name or angle brackets.
		/// </summary>
		public static bool IsValidEmail(string address)
		{
			return address != null && emailRegex.IsMatch(address.Trim());
		}

		/// <summary>
		/// An optional "sip:" or "sips:" scheme, a user, "@host" and an optional ":port".
		/// </summary>
		public static bool IsValidSipAddress(string address)
		{
			return address != null && sipRegex.IsMatch(address.Trim());
		}

		/// <summary>
		/// Any address IPAddress can parse, IPv4 or IPv6.
		/// </summary>
		public static bool IsIPAddress(string address)
		{
			IPAddress ip;
			return address != null && IPAddress.TryParse(address.Trim(), out ip);
		}

		/// <summary>
		/// An IPv4 address in dotted-quad form, such as 192.168.0.1.
		/// </summary>
		public static bool IsValidIP(string address)
		{
			return address != null && ipv4Regex.IsMatch(address.Trim());
		}

		/// <summary>
		/// A host or domain name; a dotted-quad IP address is not a domain name.
		/// </summary>
		public static bool IsValidDomainName(string name)
		{
			if (name == null)
				return false;
			name = name.Trim();
			return name.Length > 0 && name.Length <= 255 && !IsValidIP(name) && domainRegex.IsMatch(name);
		}
	}
}
