/*
 * Holds the user's indexing options, the on-disk index locations and the last successful indexing
 * time for the file system and Outlook sources, and carries them through serialization, cloning
 * and comparison. The default constructor creates the index folder and marks both sources as
 * overdue, while the serialization constructor loads each key on its own. Clone and Equals cover
 * only the public options. The internal paths and dates therefore travel only through
 * serialization or by being copied across by hand, as the KMIndex settings setter does.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Runtime.Serialization;
using SyriFen.Application;

namespace SyriFen.Search.KMSearch
{
	/// <summary>
	/// Properties for indexing.
	/// </summary>
	[
	Serializable
	]
	public class KMIndexSettings: ISerializable, ICloneable
	{
		#region Public Structures

		public bool AutoIndexEnabled;
		/// <summary>
		/// Counted in whole days. KMIndex compares it with TimeSpan.Days, so with 1 a source last
		/// indexed 23 hours ago is skipped and one indexed 24 hours ago is reindexed at the next
		/// 30-minute timer tick.
		/// </summary>
		public int AutoIndexInterval;
		public bool EnableKMPopup;
		public StringCollection KMOutlookFolders;
		public StringCollection KMFilePaths;
		/// <summary>
		/// KMIndex.GetSearchFilter builds one search field for each true flag, in this order, and
		/// throws NoSearchFieldException when all are false; with only the two single-name flags
		/// true the field array has two entries.
		/// </summary>
		public bool IndexOnFirstName;
		public bool IndexOnLastName;
		public bool IndexOnFirstNameLastName;
		public bool IndexOnLastNameFirstName;
		public bool IndexOnCompanyName;
		public bool IndexOnPhoneNumber;
		public bool IndexOnEmailAddress;
		public bool IndexOnPersonalEmailAddress;
		public bool IndexOnPersonalPhoneNumber;
		public bool IndexOnMSNID;

		#endregion

		#region Internal Structures

		// --- For internal use only.
		internal string fileSystemIndexPath;
		internal string outlookIndexPath;
		/// <summary>
		/// KMIndex stamps these dates with DateTime.Now only when a job for that source ends with
		/// the Finish completion code. A failed or cancelled job keeps the old date, so the
		/// auto-index check still finds the source overdue.
		/// </summary>
		internal DateTime fileSystemLastIndexingDate;
		internal DateTime outlookLastIndexingDate;

		#endregion

		#region Non-Public Methods

		/// <summary>
		/// Initializes a <see cref="KMIndexSettings"/> object.
		/// </summary>
		public KMIndexSettings()
		{
			this.AutoIndexEnabled = true;
			this.AutoIndexInterval = 1;	// 1 day
			this.EnableKMPopup = false;
            // Both collections are read with Count and CopyTo by KMIndex, and walked by Clone and
            // Equals, without null checks, so each constructor leaves them non-null.
            KMOutlookFolders = new StringCollection();
			KMFilePaths = new StringCollection();
			this.IndexOnFirstName = true;
			this.IndexOnLastName = true;
			this.IndexOnFirstNameLastName = true;
			this.IndexOnLastNameFirstName = true;
			this.IndexOnCompanyName = true;
			this.IndexOnPhoneNumber = true;
			this.IndexOnEmailAddress = true;
			this.IndexOnPersonalEmailAddress = true;
			this.IndexOnPersonalPhoneNumber = true;
			this.IndexOnMSNID = true;

			// CreateDirectory also returns a folder that already exists, so building settings
			// again does not fail. Each index path becomes the Indexes folder joined with the data
			// source type ID.
			DirectoryInfo dir = Directory.CreateDirectory(SyriFen.Application.Environment.UserDataDirectory + @"\Indexes");
			this.fileSystemIndexPath = dir.FullName + @"\" + FileSystemDataSource.DataSourceTypeID;
			this.outlookIndexPath = dir.FullName + @"\" + OutlookDataSource.DataSourceTypeID;
			// Starting both dates one year back makes each source overdue at once: about 365 days
			// is at least the default interval of 1, so the first auto-index tick indexes the file
			// system, and Outlook too when it is installed.
			this.fileSystemLastIndexingDate = DateTime.Now; this.fileSystemLastIndexingDate = this.fileSystemLastIndexingDate.AddYears(-1);
			this.outlookLastIndexingDate = DateTime.Now; this.outlookLastIndexingDate = this.outlookLastIndexingDate.AddYears(-1);
		}		

		#endregion

		#region Public Methods

		/// <summary>
		/// Serializes a <see cref="KMIndexSettings"/> object.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		public void GetObjectData(SerializationInfo info, StreamingContext context) 
		{ 
			// These key strings must match the ones the serialization constructor reads. A key
			// that differs is skipped on load, and its field falls back to its type default.
			info.AddValue("AutoIndexEnabled", this.AutoIndexEnabled);
			info.AddValue("AutoIndexInterval", this.AutoIndexInterval);
			info.AddValue("EnableKMPopup", this.EnableKMPopup);			
			info.AddValue("KMOutlookFolders", this.KMOutlookFolders, typeof(StringCollection));
			info.AddValue("KMFilePaths", this.KMFilePaths, typeof(StringCollection));
			info.AddValue("IndexOnFirstName", this.IndexOnFirstName);
			info.AddValue("IndexOnLastName", this.IndexOnLastName);
			info.AddValue("IndexOnFirstNameLastName", this.IndexOnFirstNameLastName);
			info.AddValue("IndexOnLastNameFirstName", this.IndexOnLastNameFirstName);
			info.AddValue("IndexOnCompanyName", this.IndexOnCompanyName);
			info.AddValue("IndexOnPhoneNumber", this.IndexOnPhoneNumber);
			info.AddValue("IndexOnEmailAddress", this.IndexOnEmailAddress);
			info.AddValue("IndexOnPersonalEmailAddress", this.IndexOnPersonalEmailAddress);
			info.AddValue("IndexOnPersonalPhoneNumber", this.IndexOnPersonalPhoneNumber);
			info.AddValue("IndexOnMSNID", this.IndexOnMSNID);
			info.AddValue("fileSystemIndexPath", this.fileSystemIndexPath);
			info.AddValue("outlookIndexPath", this.outlookIndexPath);
			// The dates are written as round-trip text: Mono's SOAP reader cannot read a DateTime
			// value back, and GetValue turns the text into the DateTime again.
			info.AddValue("fileSystemLastIndexingDate", this.fileSystemLastIndexingDate.ToString("o"));
			info.AddValue("outlookLastIndexingDate", this.outlookLastIndexingDate.ToString("o"));
		}

		/// <summary>
		/// Deserializes a <see cref="KMIndexSettings"/> object.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected KMIndexSettings(SerializationInfo info, StreamingContext context) 
		{ 
			// Every value is read on its own so data missing some keys still loads; a missing key
			// leaves the field at its type default, not the default-constructor value, except
			// that a missing collection is set to an empty one.
			try
			{this.AutoIndexEnabled = (bool)info.GetValue("AutoIndexEnabled", typeof(bool));} catch(SerializationException){}
			// A missing interval loads as 0, so KMIndex's Days >= 0 test marks a source overdue at
			// every auto-index tick.
			try
			{this.AutoIndexInterval = (int)info.GetValue("AutoIndexInterval", typeof(int));} catch(SerializationException){}
			try
			{this.EnableKMPopup = (bool)info.GetValue("EnableKMPopup", typeof(bool));} catch(SerializationException){}
			try
			{KMOutlookFolders = info.GetValue("KMOutlookFolders", typeof(System.Collections.Specialized.StringCollection)) as StringCollection;} catch(SerializationException){}
			try
			{KMFilePaths = info.GetValue("KMFilePaths", typeof(System.Collections.Specialized.StringCollection)) as StringCollection;} catch(SerializationException){}
			// These checks also cover a stored value that is not a StringCollection, because the
			// as cast yields null for it.
			if (KMOutlookFolders == null)
				KMOutlookFolders = new StringCollection();
			if (KMFilePaths == null)
				KMFilePaths = new StringCollection();
			try
			{this.IndexOnFirstName = (bool)info.GetValue("IndexOnFirstName", typeof(bool));} catch(SerializationException){}
			try
			{this.IndexOnLastName = (bool)info.GetValue("IndexOnLastName", typeof(bool));} catch(SerializationException){}
			try
			{this.IndexOnFirstNameLastName = (bool)info.GetValue("IndexOnFirstNameLastName", typeof(bool));} catch(SerializationException){}
			try
			{this.IndexOnLastNameFirstName = (bool)info.GetValue("IndexOnLastNameFirstName", typeof(bool));} catch(SerializationException){}
			try
			{this.IndexOnCompanyName = (bool)info.GetValue("IndexOnCompanyName", typeof(bool));} catch(SerializationException){}
			try
			{this.IndexOnPhoneNumber = (bool)info.GetValue("IndexOnPhoneNumber", typeof(bool));} catch(SerializationException){}
			try
			{this.IndexOnEmailAddress = (bool)info.GetValue("IndexOnEmailAddress", typeof(bool));} catch(SerializationException){}
			try
			{this.IndexOnPersonalEmailAddress = (bool)info.GetValue("IndexOnPersonalEmailAddress", typeof(bool));} catch(SerializationException){}
			try
			{this.IndexOnPersonalPhoneNumber = (bool)info.GetValue("IndexOnPersonalPhoneNumber", typeof(bool));} catch(SerializationException){}
			try
			{this.IndexOnMSNID = (bool)info.GetValue("IndexOnMSNID", typeof(bool));} catch(SerializationException){}
			// Missing index paths stay null instead of getting the default folder paths;
			// GetHashCode skips null or empty paths.
			try
			{this.fileSystemIndexPath = (string)info.GetValue("fileSystemIndexPath", typeof(string));} catch(SerializationException){}
			try
			{this.outlookIndexPath = (string)info.GetValue("outlookIndexPath", typeof(string));} catch(SerializationException){}
			try
			{this.fileSystemLastIndexingDate = (DateTime)info.GetValue("fileSystemLastIndexingDate", typeof(DateTime));} catch(SerializationException){}
			try
			{this.outlookLastIndexingDate = (DateTime)info.GetValue("outlookLastIndexingDate", typeof(DateTime));} catch(SerializationException){}			
		}

		public object Clone()
		{
			// The default constructor runs first, so the copy gets fresh default index paths and
			// dates one year back instead of this object's. The KMIndex getter returns such a
			// clone, and its setter copies the live paths and dates onto the clone before storing
			// it.
			KMIndexSettings k = new KMIndexSettings();
			k.AutoIndexEnabled = this.AutoIndexEnabled;
			k.AutoIndexInterval = this.AutoIndexInterval;
			k.EnableKMPopup = this.EnableKMPopup;
			
			// Strings are added one by one into the clone's own collections, so later edits to
			// either collection leave the other unchanged.
			System.Collections.Specialized.StringEnumerator en = this.KMOutlookFolders.GetEnumerator();
			while(en.MoveNext())
				k.KMOutlookFolders.Add(en.Current);

			en = this.KMFilePaths.GetEnumerator();
			while(en.MoveNext())
				k.KMFilePaths.Add(en.Current);

			k.IndexOnFirstName = this.IndexOnFirstName;
			k.IndexOnLastName = this.IndexOnLastName;
			k.IndexOnFirstNameLastName = this.IndexOnFirstNameLastName;
			k.IndexOnLastNameFirstName = this.IndexOnLastNameFirstName;
			k.IndexOnCompanyName = this.IndexOnCompanyName;
			k.IndexOnPhoneNumber = this.IndexOnPhoneNumber;
			k.IndexOnEmailAddress = this.IndexOnEmailAddress;
			k.IndexOnPersonalEmailAddress = this.IndexOnPersonalEmailAddress;
			k.IndexOnPersonalPhoneNumber = this.IndexOnPersonalPhoneNumber;
			k.IndexOnMSNID = this.IndexOnMSNID;

			return k;
		}

		/// <summary>
		/// Only the public options are compared, and the internal paths and dates are ignored, so
		/// the KMIndex setter raises KMSettingsChanged only when a public option differs.
		/// </summary>
		public override bool Equals(object o)
		{
			KMIndexSettings k = o as KMIndexSettings;
			if (k == null)
				return(false);
			if (k == this)
				return(true);

			// --- Compare!
			if (this.AutoIndexEnabled != k.AutoIndexEnabled)
				return(false);
			if (this.AutoIndexInterval != k.AutoIndexInterval)
				return(false);
			if (this.EnableKMPopup != k.EnableKMPopup)
				return(false);
			if (this.KMOutlookFolders.Count != k.KMOutlookFolders.Count)
				return(false);
			// Entries are compared position by position with ordinal, case-sensitive string
			// equality. The same paths in another order or another letter case count as a change,
			// so "a","b" against "b","a" is unequal.
			for (int i=0; i<this.KMOutlookFolders.Count; i++)
				if (this.KMOutlookFolders[i] != k.KMOutlookFolders[i])
					return(false);
			if (this.KMFilePaths.Count != k.KMFilePaths.Count)
				return(false);
			for (int i=0; i<this.KMFilePaths.Count; i++)
				if (this.KMFilePaths[i] != k.KMFilePaths[i])
					return(false);
			if (this.IndexOnFirstName != k.IndexOnFirstName)
				return(false);
			if (this.IndexOnLastName != k.IndexOnLastName)
				return(false);
			if (this.IndexOnFirstNameLastName != k.IndexOnFirstNameLastName)
				return(false);
			if (this.IndexOnLastNameFirstName != k.IndexOnLastNameFirstName)
				return(false);
			if (this.IndexOnCompanyName != k.IndexOnCompanyName)
				return(false);
			if (this.IndexOnPhoneNumber != k.IndexOnPhoneNumber)
				return(false);
			if (this.IndexOnEmailAddress != k.IndexOnEmailAddress)
				return(false);
			if (this.IndexOnPersonalEmailAddress != k.IndexOnPersonalEmailAddress)
				return(false);
			if (this.IndexOnPersonalPhoneNumber != k.IndexOnPersonalPhoneNumber)
				return(false);
			if (this.IndexOnMSNID != k.IndexOnMSNID)
				return(false);

			return(true);
		}

		public override int GetHashCode()
		{
			// Parts are combined by XOR, and a bool hashes to 1 for true and 0 for false. The ten
			// IndexOn flags together therefore add 1 when an odd number of them are true and
			// nothing when an even number are, as when all ten are true.
			int h = base.GetHashCode();
			h ^= this.AutoIndexEnabled.GetHashCode();
			h ^= this.AutoIndexInterval.GetHashCode();
			h ^= this.EnableKMPopup.GetHashCode();
			if (this.KMOutlookFolders != null)
				h ^= this.KMOutlookFolders.GetHashCode();
			if (this.KMFilePaths != null)
				h ^= this.KMFilePaths.GetHashCode();
			h ^= this.IndexOnFirstName.GetHashCode();
			h ^= this.IndexOnLastName.GetHashCode();
			h ^= this.IndexOnFirstNameLastName.GetHashCode();
			h ^= this.IndexOnLastNameFirstName.GetHashCode();
			h ^= this.IndexOnCompanyName.GetHashCode();
			h ^= this.IndexOnPhoneNumber.GetHashCode();
			h ^= this.IndexOnEmailAddress.GetHashCode();
			h ^= this.IndexOnPersonalEmailAddress.GetHashCode();
			h ^= this.IndexOnPersonalPhoneNumber.GetHashCode();
			h ^= this.IndexOnMSNID.GetHashCode();
			if (!string.IsNullOrEmpty(this.fileSystemIndexPath))
				h ^= this.fileSystemIndexPath.GetHashCode();
			if (!string.IsNullOrEmpty(this.outlookIndexPath))
				h ^= this.outlookIndexPath.GetHashCode();
			// A DateTime hash depends on its ticks, so the hash changes whenever KMIndex stamps a
			// new date after a completed run.
			h ^= this.fileSystemLastIndexingDate.GetHashCode();
			h ^= this.outlookLastIndexingDate.GetHashCode();

			return(h);
		}

		#endregion
	}
}
