/*
 * Holds one link between a contact and a document, together with its kind, a database id and a
 * score. Equality and hashing look only at the kind, the contact and the document.
 */
namespace SyriFen.Search.KMSearch
{
	using System;

	public class Association
	{
		private AssociationType association_type;
		private Document document;
		private Contacts.IContact contact;
		private int id;
		private int score;

		/// <summary>
		/// Starts as an Unknown association with no contact or document, id 0 and score 0, so every
		/// property must be set before the instance is stored or compared.
		/// </summary>
		public Association ()
		{
			association_type = AssociationType.Unknown;
			document = null;
			contact = null;
			id = 0;
			score = 0;
		}

		public AssociationType AssociationType
		{
			get
			{
				return association_type;
			}
			set
			{
				association_type = value;
			}
		}
		public Document Document
		{
			get
			{
				return document;
			}
			set
			{
				document = value;
			}
		}

		public Contacts.IContact Contact
		{
			get
			{
				return contact;
			}
			set
			{
				contact = value;
			}
		}

		public int Id
		{
			get
			{
				return id;
			}
			set
			{
				id = value;
			}
		}

		public int Score
		{
			get
			{
				return score;
			}
			set
			{
				score = value;
			}
		}

		/// <summary>
		/// Id and Score are not compared, so a stored association and a search result for the same
		/// contact and document are equal only when their AssociationType also matches.
		/// </summary>
		public override bool Equals (object o)
		{
			Association a = o as Association;

			if (a == null)
			{
				return false;
			}

			if (a == this)
			{
				return true;
			}

			if (a.association_type != association_type)
			{
				return false;
			}

			if (! a.contact.Equals (contact))
			{
				return false;
			}

			if (! a.document.Equals (document))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Combines the type, document and contact hashes, so equal instances hash alike.
		/// </summary>
		public override int GetHashCode ()
		{
			int hash = 0;
			hash ^= association_type.GetHashCode ();

			if (document != null)
			{
				hash ^= document.GetHashCode ();
			}

			hash ^= contact.GetHashCode ();

			return hash;
		}
	}
}
