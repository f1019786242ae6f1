/*
 * Manages ringtone files and the ringtones tied to string keys. Listings combine a built-in
 * default, files beside the executable and a per-user custom directory, and every file must pass
 * IsValidRingtone. Associations live in a dictionary that Initialize replaces with the copy held
 * by StoreService and Shutdown writes back under the same key. Adding or removing a custom
 * ringtone raises RingtonesChanged so listeners can refresh.
 */
namespace SyriFen.Framework {
	using SyriFen.BootStrapper;

	using System;
	using System.DirectoryServices;
	using System.Security.Principal;
	using System.Collections.Generic;
	using System.Runtime.Serialization.Formatters.Soap;
	using System.Windows.Forms;
	
	using System.IO;
	using System.Runtime.CompilerServices;
	using System.Runtime.Serialization.Formatters.Binary;
	using SyriFen.Library;

	[Bootable(BootableType.Service)]
	[Prerequisite("SyriFen.Framework.StoreService")]
	public class RingtoneService : StandardService, IBootable{
		/// <summary>
		/// The directory paths end in a backslash because file names are appended to them by plain
		/// concatenation.
		/// </summary>
		public static readonly string DistributedRingtonesDirectory = System.Windows.Forms.Application.StartupPath + @"\ringtones\";
		public static readonly string CustomRingtonesDirectory = Win32Utility.RoamableUserDataDirectory + @"\ringtones\";

		public static readonly string DefaultRingtonesDirectory = System.Windows.Forms.Application.StartupPath + @"\sounds\";

		private static RingtoneService instance = null;

	    public event EventHandler RingtonesChanged;
		private StoreService storeService;
		/// <summary>
		/// Starts as the constructor's StoredDictionary and is replaced in Initialize when a stored
		/// copy exists.
		/// </summary>
		private Dictionary<string, Ringtone> associatedRingtones;

		public Ringtone GetAssociatedRingtone(string dn)
		{

			// Returns null both when no association exists and when the associated file no longer
			// passes IsValidRingtone, for example after it was deleted; the stale association
			// itself is kept.
			if (associatedRingtones.ContainsKey(dn) && IsValidRingtone(associatedRingtones[dn].FilePath))
			{
				return associatedRingtones[dn];
			}
			else
			{
				return null;
			}
		}


		public void AssociateRingtone(string dn, Ringtone ringtone)
		{
			// The indexer overwrites an existing association for the same key instead of throwing
			// as Add would.
			associatedRingtones[dn] = ringtone;
		}

		public void DisassociateRingtone(string dn)
		{
			associatedRingtones.Remove(dn);
		}

		public Dictionary<string, Ringtone> GetAssociatedRingtones()
		{
			// Returns a copy of the map, so callers cannot add or remove entries, though the
			// Ringtone objects are shared.
			return new Dictionary<string, Ringtone>(associatedRingtones);
		}

		public List<Ringtone> GetRingtones()
		{
			// The default entry always comes first, then distributed, then custom; a missing
			// directory adds nothing. Entries carry the file name only, not the full path.
			List<Ringtone> results = new List<Ringtone>();
			// add the default ringtone
			results.Add(new Ringtone("Default", Ringtone.RingtoneType.Default));

			// add the distributed ringtones

			if (Directory.Exists(DistributedRingtonesDirectory))
			{
				string[] distributedRingtones = Directory.GetFiles(DistributedRingtonesDirectory);

				foreach (string ringtone in distributedRingtones)
				{
					if (IsValidRingtone(ringtone))
					{
						results.Add(new Ringtone(new FileInfo(ringtone).Name, Ringtone.RingtoneType.Distributed));
					}
				}
			}

			// add the custom ringtones

			if (Directory.Exists(CustomRingtonesDirectory))
			{
				string[] customRingtones = Directory.GetFiles(CustomRingtonesDirectory);

				foreach (string ringtone in customRingtones)
				{
					if (IsValidRingtone(ringtone))
					{
						results.Add(new Ringtone(new FileInfo(ringtone).Name, Ringtone.RingtoneType.Custom));
					}
				}
			}

			return results;
		}

		public void AddCustomRingtone(string fileName)
		{
			if (!IsValidRingtone(fileName))
			{
				throw new ArgumentException("The specified file is not a valid ringtone");
			}
			
			FileInfo ringtonePath = new FileInfo(fileName);

			if (!Directory.Exists(CustomRingtonesDirectory))
			{
				Directory.CreateDirectory(CustomRingtonesDirectory);
			}

			// Only the source's file name is kept, so C:\a\ring.wav is copied to the custom
			// directory as ring.wav.
			string destinationPath = CustomRingtonesDirectory + ringtonePath.Name;

			// An existing file with that name is refused rather than overwritten.
			if (File.Exists(destinationPath))
			{
				throw new ApplicationException("There is already a ringtone \"" + ringtonePath.Name + "\".");
			}
			else
			{
				try
				{
					File.Copy(fileName, destinationPath);
					// Clears attributes such as read-only on the copy, so a later File.Delete in
					// RemoveCustomRingtone does not fail.
					File.SetAttributes(destinationPath, FileAttributes.Normal);

					if (RingtonesChanged != null)
					{
						RingtonesChanged(this, EventArgs.Empty);
					}
				}
				catch (IOException)
				{
					// Only IOException is wrapped; other exceptions from the copy propagate
					// unchanged.
					throw new ApplicationException("Unable to copy ringtone file to \"" + destinationPath + "\".");
				}				
			}
		}

		public void RemoveCustomRingtone(string fileName)
		{
			FileInfo ringtonePath = new FileInfo(fileName);

			// Only the file name of the argument is used, so this deletes from the custom
			// directory and never from the distributed one.
			string destinationPath = CustomRingtonesDirectory + ringtonePath.Name;

			try
			{
				if (File.Exists(destinationPath))
				{
					File.Delete(destinationPath);
				}

				// Raised even when no file existed to delete.
				if (RingtonesChanged != null)
				{
					RingtonesChanged(this, EventArgs.Empty);
				}
			}
			catch (IOException)
			{
				throw new ApplicationException("Unable to delete ringtone file \"" + destinationPath + "\".");
			}				
		}

		public bool IsValidRingtone(string filePath)
		{
			if (!File.Exists(filePath))
			{
				return false;
			}

			FileInfo ringtoneFile = new FileInfo(filePath);			

			// The extension is lowercased first, so ".WAV" and ".Ogg" are accepted too.
			if (!ringtoneFile.Extension.ToLower().Equals(".wav") && !ringtoneFile.Extension.ToLower().Equals(".ogg"))
			{
				return false;
			}

			if (ringtoneFile.Extension.ToLower().Equals(".wav"))
			{
				if (!WavFile.IsWavFile(filePath))
				{
					return false;
				}

				// A WAV file must be PCM according to its format header; .ogg files pass on the
				// extension alone, with no content check.
				if (WavFile.GetFormatHeader(filePath).audioFormat != (int)WavFile.AudioFormat.WAVE_FORMAT_PCM)
				{
					return false;
				}
			}

			return true;
		}
		
		#region singleton-related methods


		private RingtoneService()
		{
			associatedRingtones = new StoredDictionary<string, Ringtone>();
		}

		public static RingtoneService Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new RingtoneService();
				}
				return instance;
			}
		}
		#endregion

		#region IBootable Members

		string IBootable.ID
		{
			get
			{
				return "Ringtones";
			}
		}

		void IBootable.Initialize()
		{
			// The lock and the started flag make repeated Initialize calls do nothing until
			// Shutdown runs.
			lock(this)
			{
				if (!started)
				{
					storeService = (StoreService)App.ServiceRegistry.Lookup(typeof(StoreService).FullName);

					// The as cast yields null when nothing is stored or the stored value has
					// another type; in either case the constructor's dictionary stays.
					Dictionary<string, Ringtone> storedAssociatedRingtones = storeService[typeof(RingtoneService).FullName + "::associatedRingtones"] as Dictionary<string, Ringtone>;

					if (storedAssociatedRingtones != null)
					{
						associatedRingtones = storedAssociatedRingtones;
					}

					App.ServiceRegistry.Add(GetType().FullName, this);

					started = true;
				}
			}
		}

		void IBootable.Shutdown()
		{
			lock(this)
			{
				if (started)
				{
					if (storeService != null)
					{
						// Saved under the same key read in Initialize; skipped if the registry
						// lookup gave no StoreService.
						storeService[typeof(RingtoneService).FullName + "::associatedRingtones"] = associatedRingtones;
					}

					App.ServiceRegistry.Remove(GetType().FullName);

					started = false;
				}
			}
		}
	
		#endregion

	}
}
