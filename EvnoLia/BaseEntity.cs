/*
 * Defines the common record shape the plugin serializes. Subclasses supply name, phone, fax,
 * mobile, email, toll-free, company and id values, and ToXML fills the PConstants.XMLMessage
 * template with them. Optional fields default to empty strings, so a subclass only overrides what
 * its source record has.
 */
using System;

namespace EvnoLia
{
	internal abstract class BaseEntity
	{		
		public virtual string FirstName
		{
			get { return string.Empty; }
		}

		public virtual string LastName
		{
			get { return string.Empty; }
		}

		public virtual string MiddleName
		{
			get { return string.Empty; }
		}

		public abstract string Phone {get;}
		public abstract string Fax {get;}
		public virtual string Mobile
		{
			get { return string.Empty; }
		}
		public virtual string Email
		{
			get { return string.Empty; }
		}
		public abstract string CompanyName {get;}
		public abstract string GetId();
		public abstract string TollFree {get;}

		/// <summary>
		/// Fills placeholders {0} to {9} in order. Every value except GetId() passes through
		/// Escape, so a company name of Tom &amp; Co is written as Tom &amp;amp; Co.
		/// </summary>
		public string ToXML()
		{
			return string.Format(PConstants.XMLMessage,  Escape(FirstName),
			                              Escape(MiddleName),
			                              Escape(LastName),
			                              Escape(Phone),
			                              Escape(Fax),
			                              Escape(Mobile),
			                              Escape(Email),
			                              GetId(),
			                              Escape(TollFree),
			                              Escape(CompanyName)
			                              );
		}

		public abstract object ActEntity {get;}

		private static string Escape(string input)
		{
			if (input != null) 
			{
				// The ampersand is replaced first; replacing it later would turn the & of &lt;
				// into &amp;lt;.
				string s = input.Replace("&", "&amp;");
				s = s.Replace("<", "&lt;");
				s = s.Replace(">", "&gt;");
				s = s.Replace("'", "&apos;");
				s = s.Replace("\"", "&quot;");
				return s;
			}
			else 
			{
				return string.Empty;
			}
		}
	}
}
