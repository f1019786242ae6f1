using System;
using Microsoft.Win32;

namespace SyriFen.YA3
{
	/// <summary>
	/// Global definitions.
	/// </summary>
	public sealed class Globals
	{
		/// <summary>
		/// YA's version
		/// </summary>
		public enum Version
		{ 
			Professional,
			Standard
		 }

		/// <summary>
		/// Database type.
		/// </summary>
		public enum Database
		{ 
			Access,
			SQLServer
		 }

		/// <summary>
		/// PhoneModel type.
		/// </summary>
		public enum PhoneModel
		{ 
			Elderix5005,
			Elderix5010,
			Elderix5020,
			Elderix5140,
			Elderix5220,
			Elderix5230,
			Elderix5240
		 }

		/// <summary>
		/// Country type.
		/// </summary>
		public enum Country
		{ 
			NorthAmerica,
			Australia,
			Brazil,
			Germany,
			France,
			Holland,
			Italy,
			LatinAmerica,
			NewZealand,
			Portugal,
			Spain,
			UnitedKingdom
		 }

		/// <summary>
		/// None comes last, so the numeric values of Add, Update and Remove do not depend on it.
		/// </summary>
		public enum AdminServiceChange
		{
			Add,
			Update,
			Remove,
			None
		}

		/// <summary>
		/// Private constructor: the class holds only nested types and static names.
		/// </summary>
		private Globals(){}

		/// <summary>
		/// Names for the roots of the corporate and personal contact trees.
		/// </summary>
		public static readonly string CorporateContactsRootName = "X_CorporateContactsRoot_X";
		public static readonly string PersonalContactsRootName = "X_PersonalContactsRoot_X";
	}
}
