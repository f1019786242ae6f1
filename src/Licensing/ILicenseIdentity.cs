/*
 * Exposes product, version, user and a hash code string, all read-only.
 */
using System;

namespace SyriFen.Licensing
{
	public interface ILicenseIdentity
	{
		string ProductId{get;}
		string ProductVersion{get;}		
		string UserId{get;}		
		string HashCode{get;}
	}
}
