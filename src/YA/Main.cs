/*
 * Migrates a user's settings from an older version-named folder to a plain YA folder at startup,
 * and supplies a cached resource manager for localized messages. Update looks one level above the
 * roamable user data directory. If YA\ya.cfg is already there it does nothing; otherwise it hands
 * the newest of the YA4.1, YA4.0 and YA3.3 folders to UpdateFrom. UpdateFrom moves that folder and
 * rewrites old paths and phone-type names in ya.cfg and ya.cfg.bak when PersistData.IsSoap reports
 * the config as SOAP. It then repoints recording paths in the ya.mdb call log and renames the
 * language file, turning any exception into a return code of -1.
 */
using System;
using System.Data;
using System.Data.OleDb;
using SyriFen.YA3;
using SyriFen.Library;
using SyriFen.Database;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;

namespace SyriFen.YA
{
	public class UpdateSettings
    {
        public static int Update()
        {
            string dest = Win32Utility.RoamableUserDataDirectory;

            // Drops the last path segment, so the YA folders are looked for beside the roamable
            // user data directory rather than inside it; e.g. ...\Roaming\App becomes ...\Roaming.
            dest = dest.Substring(0, dest.LastIndexOf(Path.DirectorySeparatorChar));

            // An existing ya.cfg in the target folder is taken as already migrated, so 0 is
            // returned without touching any older folder.
            if (File.Exists(dest + @"\YA\ya.cfg"))
                return 0;

            // Checks run newest first, so if several folders exist, only the newest is migrated.
            if (Directory.Exists(dest + @"\YA4.1"))
                return UpdateFrom(dest, "4.1");

            if (Directory.Exists(dest + @"\YA4.0"))
                return UpdateFrom(dest, "4.0");

            if (Directory.Exists(dest + @"\YA3.3"))
                return UpdateFrom(dest, "3.3");

            // No known older folder was found; nothing is migrated and this is also reported as 0.
            return 0;
        }

        /// <summary>
        /// Returns 0 on success and -1 if any step throws, including the database update; steps
        /// finished before the failure, such as the folder move, are not rolled back.
        /// </summary>
        private static int UpdateFrom(string root, string oldVersion)
        {
            try
            {
                // Built with this system's separator, so the paths replaced in ya.cfg below are
                // written as the store holds them.
                string newVer = Path.DirectorySeparatorChar + "YA";
                // For oldVersion "4.0" on Windows this gives \YA4.0, so source is root\YA4.0 and
                // dest is root\YA.
                string oldVer = Path.DirectorySeparatorChar + "YA" + oldVersion;

                string source = root + oldVer;
                string dest = root + newVer;

                // Directory.Move fails when the destination exists, so a YA folder without ya.cfg
                // is deleted with all its contents before the move.
                if (Directory.Exists(dest))
                    Directory.Delete(dest, true);

                Directory.Move(source, dest);

                string config = dest + @"\ya.cfg";

                // One format check decides the rewriting of both ya.cfg and ya.cfg.bak, so the
                // backup is judged by the main file's format.
                bool isSoap;
                using (FileStream reader = new FileStream(config, FileMode.Open, FileAccess.Read))
                {
                    isSoap = PersistData.IsSoap(reader);
                    reader.Close();
                }

                if (File.Exists(config))
                {
                    if (isSoap)
                    {
                        string data;
                        using (TextReader reader = File.OpenText(config))
                        {
                            data = reader.ReadToEnd();
                        }

                        // Plain text replacement: every occurrence of the old folder path becomes
                        // the new one, e.g. root\YA4.0\rec becomes root\YA\rec, and then the two
                        // phone-type names are renamed.
                        data = data.Replace(source, dest);
                        data = data.Replace(@"HardPhone", @"Deskphone");
                        data = data.Replace(@"SoftPhone", @"Softphone");

                        using (TextWriter writer = File.CreateText(config))
                        {
                            writer.Write(data);
                        }
                    }
                }

                config = dest + @"\ya.cfg.bak";

                if (File.Exists(config))
                {

                    if (isSoap)
                    {
                        // Same rewrite for the backup copy of the config, so restoring it later
                        // does not bring back the old folder path.
                        TextReader reader = File.OpenText(config);

                        string data = reader.ReadToEnd();
                        reader.Close();

                        data = data.Replace(source, dest);
                        data = data.Replace(@"HardPhone", @"Deskphone");
                        data = data.Replace(@"SoftPhone", @"Softphone");

                        TextWriter writer = File.CreateText(config);
                        writer.Write(data);
                        writer.Close();

                    }
                }

                // Fix up the Recording paths
                UpdateRecordingPathTimeFormat(source, dest, false);

                // The old language file takes the new name; File.Move throws if yalang.txt already
                // exists, and UpdateFrom then returns -1.
                string tempLang = dest + @"\ya30lang.txt";

                if (File.Exists(tempLang))
                    File.Move(tempLang, dest + @"\yalang.txt");
            }
            catch
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Copies the entries of Src into Dst, creating Dst if needed and overwriting files with
        /// the same name. Dst first gets a trailing separator so entry names can be appended
        /// directly.
        /// </summary>
        public static void CopyDirectory(string Src, string Dst, bool recursive)
        {
            if (Dst[Dst.Length - 1] != Path.DirectorySeparatorChar)
                Dst += Path.DirectorySeparatorChar;

            if (!Directory.Exists(Dst))
                Directory.CreateDirectory(Dst);

            string[] fileEntries = Directory.GetFileSystemEntries(Src);
            foreach (string entry in fileEntries)
            {
                if (recursive &&  Directory.Exists(entry))
                    CopyDirectory(entry, Dst + Path.GetFileName(entry), recursive);
                else
                    File.Copy(entry, Dst + Path.GetFileName(entry), true);
            }
        }

        /// <summary>
        /// Rewrites the recording column of every CALLLOG row in desLocation\ya.mdb so that paths
        /// under srcLocation point under desLocation; with updateTimeFormat it also converts
        /// calldate to UTC. The command builder generates the update command that dbAdapter.Update
        /// uses to write the changed rows back.
        /// </summary>
        private static void UpdateRecordingPathTimeFormat(string srcLocation, string desLocation, bool updateTimeFormat)
        {
            System.Data.OleDb.OleDbConnection dbConnection = null;
            System.Data.OleDb.OleDbDataAdapter dbAdapter = null;

            try
            {
                //The database
                DbSettings dbSettings = new DbSettings();
                dbSettings.Path = desLocation + @"\ya.mdb";
                dbSettings.DBType = 0;

                //Open a database connection
                dbConnection = DbTools.OpenDatabaseConnection(dbSettings);
                dbAdapter = new OleDbDataAdapter("SELECT * FROM CALLLOG", dbConnection);
                OleDbCommandBuilder aCmdBldr = new OleDbCommandBuilder(dbAdapter);
                DataTable dt = new DataTable();
                dbAdapter.Fill(dt);

                foreach (DataRow row in dt.Rows)
                {
                    if (updateTimeFormat)
                    {
                        DateTime calldate = (DateTime)row["calldate"];
                        row["calldate"] = calldate.ToUniversalTime();
                    }

                    string path = row["recording"] as string;

                    // The as cast turns DBNull into null, so rows with no recording or an empty
                    // one are left unchanged.
                    if (path != null && path != string.Empty)
                    {
                        // srcLocation is used as a regex pattern, so each backslash is doubled to
                        // match literally; e.g. C:\A\YA4.0 becomes the pattern C:\\A\\YA4.0.
                        string regExpression = System.Text.RegularExpressions.Regex.Replace(srcLocation, @"\\", @"\\");
                        row["recording"] = System.Text.RegularExpressions.Regex.Replace(path, regExpression, desLocation);
                    }
                }
                dbAdapter.Update(dt);
            }
            finally
            {
                // Cleanup runs even when opening or updating fails; the exception still reaches
                // UpdateFrom, which turns it into -1.
                if (dbConnection != null)
                {
                    dbConnection.Close();
                }

                if (dbAdapter != null)
                {
                    dbAdapter.Dispose();
                }
            }
        }
    }

    internal class ResourceHelper
    {
        private static System.Resources.ResourceManager rm;

        private ResourceHelper()
        {
        }

        /// <summary>
        /// Created on the first call and cached in rm for later calls; it reads the
        /// SyriFen.YA.Messages resources from this assembly.
        /// </summary>
        public static System.Resources.ResourceManager GetResourceManager()
        {
            if (rm == null)
            {
                rm = new System.Resources.ResourceManager("SyriFen.YA.Messages", System.Reflection.Assembly.GetExecutingAssembly());
            }

            return rm;
        }
    }
}
