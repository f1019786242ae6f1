/*
 * Defines serializable types that only hold data and call nothing else shown here: three
 * implementations of IDataSourceParameters, a field-only DBSettings holder, and ScreenPopInfo with
 * call popup flags. Each data source type reports an empty type ID. Act and Notes keep one
 * password, readable directly or as a one-element Passwords array. Outlook keeps none and gives no
 * Parameters object. Their string getters turn a stored null into an empty string, so readers
 * never see null from them.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Microsoft.Win32;
using SyriFen.Library;
using SyriFen.YA3;
using System.Resources;
using SyriFen.Database;

namespace SyriFen.YA.YA32UpgradeType
{
	#region OLD Type
	//types
	///This represents the connection and location type that datasource holds
	[Serializable]
	public class ActDataSourceParameters : IDataSourceParameters
	{

		#region members

		private string userName = "";

		private string password = "";

		private string database = "";

		#endregion

		#region IDataSourceParameters Members

		///<summary> The ID used to identify which parameters object is being used </summary>
		///<returns> string with ID</returns>
		string IDataSourceParameters.DataSourceTypeID
		{
			// Returns an empty string rather than an identifier, as the Outlook and Notes types
			// also do.
			get { return String.Empty; }
		}

		///<summary> returns an object containing all the parameters </summary>
		///<returns> an object with parameters </returns>
		object IDataSourceParameters.Parameters
		{
			// Returns this instance, so a caller reading Parameters reaches UserName, Password and
			// Database through it.
			get { return this; }
		}
		/// <summary>
		/// The setter needs exactly one element; null throws NullReferenceException.
		/// </summary>
		public string[] Passwords
		{
			get
			{
				// Builds a new array on each read, so writing to its element does not change
				// Password.
				return new string[] { Password };
			}
			set
			{
				if (value.Length != 1)
				{
					throw new ArgumentException("Act.Passwords Array length must be of length 1 for Act");
				}
				// Goes through Password's setter, so a null element is stored and later read back
				// as an empty string.
				Password = value[0];
			}
		}
		#endregion

		public string Database
		{
			get
			{
				// Getters never return null, even after null is assigned.
				if (this.database == null)
					return string.Empty;
				else
					return this.database;
			}
			set { this.database = value; }
		}

		public string UserName
		{
			get
			{
				if (this.userName == null)
					return string.Empty;
				else
					return this.userName;
			}
			set { this.userName = value; }
		}

		public string Password
		{
			get
			{
				if (this.password == null)
					return string.Empty;
				else
					return this.password;
			}
			set { this.password = value; }
		}

	}//ActDataSourceParameters


	//types
	///This represents the DBSettings that Access DataSource holds
	[Serializable]
	internal class DBSettings
	{
		/// <summary>
		/// Public fields with no checks: dbtype defaults to 0, the strings to empty and versions to
		/// an empty Hashtable with untyped keys and values.
		/// </summary>
		public int dbtype;
		public string database = string.Empty;
		public string server = string.Empty;
		public string username = string.Empty;
		public string password = string.Empty;
		public string path = string.Empty;
		public Hashtable versions = new Hashtable();
	}


	[Serializable]
	internal class OutlookDataSourceParameters : IDataSourceParameters
	{
		#region IDataSourceParameters Members

		string IDataSourceParameters.DataSourceTypeID
		{
			get { return String.Empty; }
		}

		object IDataSourceParameters.Parameters
		{
			// Unlike the Act and Notes types, returns null rather than this instance, so anything
			// dereferencing Parameters here would throw.
			get { return null; }
		}
		/// <summary>
		/// Always returns an empty array and ignores what is set.
		/// </summary>
		public string[] Passwords
		{
			get
			{
				return new string[0];
			}
			set
			{
			}
		}
		#endregion
	}//OutlookDataSourceParameters

	[Serializable]
	public class NotesDataSourceParameters : IDataSourceParameters
	{
        private string m_password;

        public NotesDataSourceParameters()
        {
            // Starts empty; a null assigned later is still read back as empty through Password.
            m_password = string.Empty;
        }

        public string DataSourceTypeID
        {
			get { return String.Empty; }
		}

        public object Parameters
        {
            // Public rather than an explicit interface member, unlike in ActDataSourceParameters,
            // so it is reachable without casting to IDataSourceParameters.
            get { return this; }
        }

		public string[] Passwords
		{
			get
			{
				return new string[] { Password };
			}
			set
			{
				// Needs exactly one element, as in ActDataSourceParameters.
				if (value.Length != 1)
				{
					throw new ArgumentException("Notes.Passwords Array length must be of length 1 for Notes");
				}
				Password = value[0];
			}
		}

        public string Password
        {
            get
            {
                if (this.m_password == null)
                    return string.Empty;
                else
                    return this.m_password;
            }
            set { this.m_password = value; }
        }
	}//NotesDataSourceParameters
	#endregion
	#region ScreenPopInfo

    /// <summary>
    /// Holds independent flags with no rules linking them; the constructor sets nothing, so every
    /// bool starts false.
    /// </summary>
    [Serializable]
    public class ScreenPopInfo
    {
        public ScreenPopInfo()
        {
        }

        /// <summary>
        /// Starts null, and unlike the getters above, Extension returns null unchanged until a
        /// value is set.
        /// </summary>
        private string extension;

        public string Extension
        {
            get
            {
                return extension;
            }
            set
            {
                extension = value;
            }

        }

        private bool incomingCallPopup;

        public bool IncomingCallPopup
        {
            get
            {
                return this.incomingCallPopup;
            }
            set
            {
                this.incomingCallPopup = value;
            }
        }

        private bool comWindowOnIncomingCall;

        public bool ComWindowOnIncomingCall
        {
            get
            {
                return this.comWindowOnIncomingCall;
            }
            set
            {
                this.comWindowOnIncomingCall = value;
            }
        }

        private bool comWindowOnOutgoingCall;

        public bool ComWindowOnOutgoingCall
        {
            get
            {
                return this.comWindowOnOutgoingCall;
            }
            set
            {
                this.comWindowOnOutgoingCall = value;
            }
        }

        private bool kmPopup;

        public bool KnowledgeManagementPopup
        {
            get
            {
                return this.kmPopup;
            }
            set
            {
                this.kmPopup = value;
            }
        }

        private bool isSoftphone;

        public bool IsSoftphone
        {
            get
            {
                return this.isSoftphone;
            }
            set
            {
                this.isSoftphone = value;
            }
        }

    }
    #endregion

}
