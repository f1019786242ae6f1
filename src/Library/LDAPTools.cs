using System;
using System.Collections;
using System.DirectoryServices;
using System.Text.RegularExpressions;


namespace SyriFen.Library
{
	/// <summary> This static class extends the basic ActiveDirectory facilities implemented in the .NET CLR</summary>
	public abstract class LDAPExplorer
	{
		/// <summary> Return list of all properties in the search results </summary>
		/// <param name="path"> Query path in the form of //LDAP://server_IP:port/dc=Company,dc=com </param>
		/// <remarks> You should make sure to pass the project folder structure in the ldap path to avoid revisiting subfolders </remarks>
		public static ArrayList FindUsedProperties(string path)
		{
			return FindUsedProperties(path,"","");
		}

		/// <summary> Return list of all properties in the search results </summary>
		/// <param name="path"> Query path in the form of //LDAP://server_IP:port/dc=Company,dc=com </param>
		/// <param name="username"> Domain username (pass empty string to indicate anonymous query) </param>
		/// <param name="password"> password for domain user </param>
		/// <remarks> You should make sure to pass the project folder structure in the ldap path to avoid revisiting subfolders </remarks>
		public static ArrayList FindUsedProperties(string path,string username,string password)
		{	
			ArrayList results = new ArrayList();
			DirectoryEntry entry = new DirectoryEntry();
			DirectorySearcher ds = new DirectorySearcher();
			try
			{
				entry.AuthenticationType = System.DirectoryServices.AuthenticationTypes.None;

				try
				{
					Uri u = new Uri(path);
					// Credentials embedded in the URL as user:password; with no ':' the split
					// gives one element and they are ignored.
					string[] cred = u.UserInfo.Split(':');
					if(cred.Length >= 2)
					{
						entry.AuthenticationType = System.DirectoryServices.AuthenticationTypes.FastBind;
						entry.Username = cred[0];
						entry.Password = cred[1];
					}						
					// Explicit credentials win over those in the URL, because they are applied
					// second.
					if(username != null && username.Length != 0)
					{
						entry.AuthenticationType = System.DirectoryServices.AuthenticationTypes.FastBind;
						entry.Username = username;
						entry.Password = password;
					}

					if(u.Port > 0)
					{
						// Only the first path segment is kept, such as "dc=Company,dc=com" from
						// ".../dc=Company,dc=com". A path with no segment throws and is reported
						// as an invalid URL.
						entry.Path = u.Scheme.ToUpper() + "://" + u.Host + ':' + u.Port + '/' + u.Segments[1];
					}
					else
					{
						entry.Path = u.Scheme.ToUpper() + "://" + u.Host + '/' + u.Segments[1];
					}
				}
				catch
				{
					// Every parse failure ends up here, including a missing segment, and the inner
					// exception is discarded.
					throw new System.ApplicationException("URL is of invalid format!");
				}

				ds.SearchRoot = entry;
				ds.SearchScope = SearchScope.Subtree;

				// Uses the default filter with subtree scope, so every object under the root is
				// read.
				SearchResultCollection srcSubs = ds.FindAll();
				try
				{
					foreach(SearchResult r in srcSubs) // query matched
					{
						foreach(string prop in r.Properties.PropertyNames)
						{
							// ArrayList.Contains is a linear scan, so this dedup costs O(n²) in
							// the number of distinct names; the order is that of first appearance.
							if(!results.Contains(prop))
							{
								results.Add(prop);
							}
						}
					}
				}
				finally
				{
					srcSubs.Dispose();
				}
			}
			finally
			{
				entry.Dispose();
				ds.Dispose();
			}
			
			return results;
		}
	}




	/// <summary> Helper routines for validating and parsing LDAP url strings </summary>
	public class LDAPTools
	{
		/// <summary>
		/// Only the scheme is checked; anything after "://" is accepted.
		/// </summary>
		private static string ldapRegEx = "^((L|l)(D|d)(A|a)(P|p))://.*$";

		public static bool IsValidLDAP(string token)
		{
			if(token == null || token.Length == 0)
			{
				return false;
			}
			
			// The input is trimmed for the check, but the callers then index into the untrimmed
			// string.
			return Regex.IsMatch(token.Trim(),ldapRegEx);
		}

		/// <summary> Extract the query base for use by ActiveDirectory classes. </summary>
		/// <remarks> The query base is the part of the ldap url that starts with the first occurrence of "dc=" </remarks>
		public static string ExtraceActiveDirectoryQueryBase(string ldap)
		{
			if(!LDAPTools.IsValidLDAP(ldap))
			{
				throw new System.ArgumentException(ldap + " is an invalid LDAP. Cannot extract server name.");
			}

			// The search is case-sensitive, so "DC=" is not found and the result is empty.
			int index = ldap.IndexOf("dc=");
			if(index == -1)
			{
				return "";
			}
			return ldap.Substring(index,ldap.Length-index);
		}




		/// <summary> Extract the default ad name from an ldap string </summary>
		/// <param name="ldap">ldap string</param>
		/// <returns>returns server name (if any) from ldap</returns>
		public static string ExtractServerName(string ldap)
		{
			// validate input
			if(!LDAPTools.IsValidLDAP(ldap))
			{
				throw new System.ArgumentException(ldap + " is an invalid LDAP. Cannot extract server name.");
			}

			// remove the ldap:// part
			int ldappartLength = "LDAP://".Length;
			// Assumes the scheme is five letters, as the regex above enforces.
			if(ldap.Length == ldappartLength)
			{
				return "";
			}

			string rest = ldap.Substring(ldappartLength,ldap.Length-ldappartLength);

			// remove everything after the next '/'
			int idx = rest.IndexOf("/");
			if(idx == -1)
			{
				return rest;
			}
			return rest.Substring(0,idx);
		}
	}
}
