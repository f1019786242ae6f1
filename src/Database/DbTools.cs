using System;
using System.Data.OleDb;
using System.IO;
using System.Text;
using System.Collections;

using ADOX;
using ADODB;

namespace SyriFen.Database
{
	/// <summary>
	/// Database and table related stuff.
	/// </summary>
	public class DbTools
	{
        #region Private Constructor
        
        /// <summary>
		/// Avoids accidental class construction
		/// </summary>
		private DbTools( )
        {

        } // end private DbTools

        #endregion

        #region Public Static Methods       
        /// <summary>
        /// Make connection string for the given Mdb file.
        /// </summary>
        /// <param name="path">MDB file path</param>
        /// <param name="fileName">MDB file name</param>
        /// <returns></returns>
        public static string MakeConnectionString(string path, string fileName)
        {
            return "Provider=Microsoft.JET.OLEDB.4.0;Data Source=" + path + "\\" + fileName;
        }

        /// <summary>
        /// Make connection string for the given database
        /// </summary>
        /// <param name="server"></param>
        /// <param name="userid"></param>
        /// <param name="password"></param>
        /// <param name="database"></param>
        /// <returns></returns>
        public static string MakeConnectionString(string server, string userid, string password, string database)
        {
            // Integrated security is chosen only when both the user id and the password are null
            // or empty. Otherwise the given credentials are used.
            string hasNoUserAndPwd = (userid == null || userid.Length == 0) && (password == null || password.Length == 0)
                ? "yes" : "no";
            // The user id and password are always appended, even when empty, so the string keeps
            // the same shape in both modes.
            return "Provider=SQLOLEDB; Data Source=" + server +
                ";Initial Catalog=" + database + ";Trusted_Connection=" +
                hasNoUserAndPwd + ";User Id = " + userid +
                ";Password=" + password;
        } //end MakeConnectionString
        /// <summary>
        /// Close the given connection.
        /// </summary>
        /// <param name="connection"></param>
        public static void CloseDatabaseConnection(OleDbConnection connection)
        {
            if (connection != null)
            {
                connection.Close();
                connection.Dispose();
            }
        }     //end closedatabase

        /// <summary>
        /// Close the active connection of the given catalog
        /// </summary>
        /// <param name="catalog">catalog object</param>
        /// <exception cref="DbOperationException"></exception>
        public static void CloseCatalog(Catalog catalog)
        {
            if (catalog == null)
            {
                return;
            }
            try
            {
                Connection conn = catalog.ActiveConnection as Connection;
                if (conn != null)
                {
                    conn.Close();
                }

            }
            catch (Exception ex)
            {
                const string err = "Failed to close the active connection for the given catalog";
                throw new DbOperationException(err, ex);
            }
        } //end CloseCatalog

        /// <summary>
        /// Open a connection to the database identified by the given settings.
        /// </summary>
        /// <param name="dbSettings">settings that identify a database</param>
        /// <returns>an open connection on success</returns>
        /// <exception cref="DbOperationException">when any error occurred</exception>
        public static OleDbConnection OpenDatabaseConnection(DbSettings dbSettings)
        {
            switch (dbSettings.DBType)
            {
                case DbTypes.MSAccess:
                    string path = Path.GetDirectoryName(dbSettings.Path);
                    string file = Path.GetFileName(dbSettings.Path);
                    return OpenDatabaseConnection(path, file);
                case DbTypes.SQLServer:
                    return OpenDatabaseConnection(dbSettings.Server, dbSettings.Username, dbSettings.Password, dbSettings.Database);
                default:
                    throw new DbOperationException("The given database is currently not supported.");

            }
        }
        #endregion

        #region Public Static Function For Mdb File
       
        /// <summary>
        /// Check if the specified database exists
        /// </summary>
        /// <param name="path">database path</param>
        /// <param name="file">database file name</param>
        /// <returns>true: the database exists and valid; false: the database doesn't exist or invalid</returns>
        public static bool DatabaseExists(string path, string file)
        {

            // Trailing separators are removed so that joining the path and the file with a
            // backslash does not produce a doubled separator.
            path = (path == null ? string.Empty : path.Trim(' ').TrimEnd(Path.DirectorySeparatorChar));
            if (!File.Exists(path + @"\" + file))
            {
                return false;
            }
            try
            {
                // File existence alone is not trusted. The file counts as a database only if Jet
                // can actually open it.
                using (OleDbConnection connection = new OleDbConnection(MakeConnectionString(path, file)))
                {
                    connection.Open();
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }     //end DatabaseExists



        /// <summary>
        /// Create a database with the given path and file name.
        /// </summary>
        /// <param name="path">full path</param>
        /// <param name="file">file name with extension</param>
        /// <returns>CreationResult enum item</returns>
         public static CreationResult CreateDatabase( string path, string file )
        {
            Catalog catalog = null;
            try
            {
                //remove ending directory separator if any
                path = ( path == null ? string.Empty : path.Trim( ' ' ).TrimEnd( Path.DirectorySeparatorChar ) );

                //Create directory if the specified path doesn't exist
                if ( path.Length > 0 )
                {
                    Directory.CreateDirectory( path );
                }
                //trap Jet engine error here when path and file both exists but not a valid database file.
                if ( File.Exists( path + Path.DirectorySeparatorChar + file ) )
                {
                    try
                    {

                        using ( OleDbConnection connection = new OleDbConnection( MakeConnectionString( path, file ) ) )
                        {
                            connection.Open();
                        }
                        // A file that opens as a Jet database is left untouched and reported as
                        // existing. It is never overwritten.
                        return new CreationResult( CreationResultEnum.OneExisting, file );

                    }
                    catch
                    {      //invalid database file move existing file to different file  
                        // The existing file opened with an error, so it is renamed out of the way
                        // before a new database is created under the same name. An empty result
                        // means the rename failed, and creation stops.
                        string name = MoveFile( path, file );
                        if ( name == "" )
                        {
                            return new CreationResult( CreationResultEnum.Failed, file );
                        }
                    }
                }

               
                catalog = new Catalog( );
                //create an new Jet engine database,
                catalog.Create( MakeConnectionString( path, file ) );
                return new CreationResult( CreationResultEnum.NewOneCreated, file );

            }
            catch
            {
                return new CreationResult( CreationResultEnum.Failed, file );
            }
            finally
            {
                // This runs on every path, including the early returns. CloseCatalog ignores a
                // null catalog, which covers the case where creation never started.
                CloseCatalog( catalog );
            }

        }     // end createdatabase


        /// <summary>
        ///  Delete existing database file.
        /// </summary>
        /// <param name="path">full path</param>
        /// <param name="file">file name with extension</param>
        public static void DeleteDatabase(string path, string file)
        {
            try
            {
                path = path.Trim();
                path = path.TrimEnd('\\');
                if (!File.Exists(path + @"\" + file))
                {
                    return;
                }
              
                File.Delete(path + @"\" + file);
            }
            catch (Exception)
            {
            }
		}     //end deletedatabase

        /// <summary>
        /// Check if the specified table exists
        /// </summary>
        /// <param name="path">database path</param>
        /// <param name="file">database file name</param>
        /// <param name="table">table name</param>
        /// <returns>true: exists; false: doesn't exist</returns>
        public static bool ContainsTable(string path, string file, string table)
        {
            if (path.Length == 0 || file.Length == 0 || table.Length == 0)
            {
                return false;
            }
            using (OleDbConnection connection = new OleDbConnection(MakeConnectionString(path, file)))
            {
                try
                {
                    connection.Open();
                    return ContainsTable(connection, table);
                }
                catch
                {
                    return false;
                }
            }

        }     //end containstable

        /// <summary>
        /// Create a table with the given information
        /// </summary>
        /// <param name="file">a valid database file name with extension</param>
        /// <param name="table">table name</param>
        /// <param name="fields">description of table's fields</param>
        /// <returns>CreationResult enum item</returns>
        public static CreationResult CreateTable(string path, string file, string table, FieldInfo[] fields)
        {

            if (file.Length == 0 || table.Length == 0)
            {
                return new CreationResult(CreationResultEnum.Failed, table);
            }
            try
            {
                using (OleDbConnection connection = new OleDbConnection(MakeConnectionString(path, file)))
                {
                    connection.Open();
                    return CreateTable(connection, table, fields, false);
                }
            }
            catch
            {
                return new CreationResult(CreationResultEnum.Failed, table);
            }
        }     //end createtable

        /// <summary>
        /// Update the table with the given information.
        /// </summary>
        /// <param name="path">database path</param>
        /// <param name="file">database file name</param>
        /// <param name="table">table name</param>
        /// <param name="fields">table fields description</param>
        /// <exception cref="ADODB.Exception">JET engine exception</exception>
        /// <exception cref="DbOperationException">if new data table can not be created</exception>
        public static void UpdateTable(string path, string file, string table, FieldInfo[] fields)
        {
            const string errorMsg = "Database path, file or table is missed";
            if (path == "" || file == "" || table == "")
            {
                throw new ArgumentException(errorMsg, "Path, File, Table");
            }
            string conn = MakeConnectionString(path, file);
            try
            {
                UpdateTable(conn, table, fields, false);

            }
            catch (DbOperationException)
            {
                //change the table name to rename it
                Catalog catalog = OpenCatalog(path, file);
                // If the schema update fails, the old table is kept under a unique name made of
                // the table name, an underscore and a GUID. A fresh table with the requested
                // schema is then built under the original name, so existing rows stay in the
                // renamed table.
                catalog.Tables[table].Name = table + "_" + Guid.NewGuid().ToString();
                // The catalog's connection must be closed before a new OleDb connection works on
                // the same file.
                CloseCatalog(catalog);

                using (OleDbConnection connection = new OleDbConnection(MakeConnectionString(path, file)))
                {
                    connection.Open();
                    CreationResult result = CreateTable(connection, table, fields, false);
                    if (result.Result != CreationResultEnum.NewOneCreated)
                    {
                        const string ex = "Failed to create new table table with updated schema";
                        throw new DbOperationException(ex);
                    }

                }
            }

        }     //end updatetable

        /// <summary>
        /// Get a catalog instance for the given database file.
        /// </summary>
        /// <param name="path">database path</param>
        /// <param name="file">database file name</param>
        /// <returns>a ready-to-use Catalog object</returns>
        /// <exception cref="ArgumentNullException">if an argument is null</exception>
        /// <exception cref="ArgumentException">if an argument is empty</exception>
        /// <exception cref="DbOperationException">if any error occurs</exception> 
        public static Catalog OpenCatalog(string path, string file)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }
            if (file == null)
            {
                throw new ArgumentNullException("file");
            }
            if (path.Length == 0)
            {
                throw new ArgumentException("Argument cannot be an empty string", "path");
            }
            if (file.Length == 0)
            {
                throw new ArgumentException("Argument cannot be an empty string", "file");
            }

            try
            {
                Connection connection = new Connection();
                connection.Open(MakeConnectionString(path, file), "", "", 0);
                Catalog catalog = new Catalog();
                catalog.ActiveConnection = connection;

                return catalog;
            }
            catch (Exception ex)
            {
                const string err = "Failed to open catalog";
                throw new DbOperationException(err, ex);
            }
        }     //end OpenCatalog

        /// <summary>
        /// Open a connection to the given database.
        /// </summary>
        /// <param name="path">database path</param>
        /// <param name="file">database file name</param>
        /// <returns>an existing OleDbConnection object</returns>
        /// <exception cref="DbOperationException">if any error occurs</exception> 
        public static OleDbConnection OpenDatabaseConnection(string path, string file)
        {
            OleDbConnection connection = null;
            try
            {
                connection = new OleDbConnection(MakeConnectionString(path, file));
                connection.Open();

                return connection;
            }
            catch (Exception ex)
            {      //An error occurred; close the object if need
                if (connection != null)
                {
                    connection.Dispose();
                }
                const string errmsg = "Faield to open database connection";
                throw new DbOperationException(errmsg, ex);
            }
        } 
        #endregion

        #region Public Static Function For SQL Server Database

        /// <summary>
        /// Check if the specified database exists
        /// </summary>
        /// <param name="server">sql server name</param>
        /// <param name="userid">user id on the sql server</param>
        /// <param name="password">password </param>
        /// <param name="database">database name</param>
        /// <returns>true: the database exists and valid; false: the database doesn't exist or invalid</returns>
        public static bool DatabaseExists(string server, string userid, string password, string database)
        {
            if (server.Length == 0 || database.Length == 0)
            {
                return false;
            }

            using (OleDbConnection connection = new OleDbConnection())
            {
                // This connects to master, because sysdatabases lists every database on the
                // server. The comparison is case-insensitive, and trailing spaces in stored names
                // are ignored.
                connection.ConnectionString = "Provider=SQLOLEDB;User ID=" + userid + ";PWD=" + password + ";Data Source="
                    + server + ";Initial Catalog=master;" + (userid == null || userid.Length == 0 ? "Integrated Security=SSPI;" : "");
                try
                {
                    connection.Open();

                    OleDbCommand cmd = new OleDbCommand("SELECT name FROM sysdatabases", connection);
                    OleDbDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        if (reader.GetString(0).Trim().ToLower() == database.ToLower())
                        {
                            return true;
                        }
                    }

                }
                catch
                {
                    return false;
                }

            }
            return false;
        }     //end DatabaseExists

        /// <summary>
        /// Create a database with the given path and file name.
        /// </summary>
        /// <param name="server">sql server name</param>
        /// <param name="userid">user id on the sql server</param>
        /// <param name="password">password </param>
        /// <param name="database">database name</param>
        /// <returns>CreationResult enum item</returns>
        public static CreationResult CreateDatabase(string server, string userid, string password, string database)
        {
            if (server == null)
            {
                throw new ArgumentNullException("server");
            }
            if (database == null)
            {
                throw new ArgumentNullException("database");
            }
            if (server.Length == 0)
            {
                throw new ArgumentException("Argument cannot be an empty string", "server");
            }
            if (database.Length == 0)
            {
                throw new ArgumentException("Argument cannot be an empty string", "database");
            }
            userid = userid == null ? String.Empty : userid;
            password = password == null ? String.Empty : password;

            using (OleDbConnection connection = new OleDbConnection())
            {
                // An empty Initial Catalog is used because the target database may not exist yet,
                // or is about to be dropped.
                connection.ConnectionString = "Provider=SQLOLEDB;User ID=" + userid + ";PWD=" + password + ";Data Source="
                    + server + ";Initial Catalog=;" + (userid.Length == 0 ? "Integrated Security=SSPI;" : "");
                try
                {
                    connection.Open();

                    // Closing brackets in the name are doubled so that the name stays inside the
                    // bracketed identifier.
                    OleDbCommand cmd = new OleDbCommand("CREATE DATABASE [" + database.Replace("]", "]]") + "]", connection);
                    cmd.ExecuteNonQuery();
                }
                catch
                {
                    return new CreationResult(CreationResultEnum.Failed, database);
                }

            }
            return new CreationResult(CreationResultEnum.NewOneCreated, database);
        }     //end CreateDatabase

        /// <summary>
        /// Delete existing sql server database
        /// </summary>
        /// <param name="server">sql server name</param>
        /// <param name="userid">user id on the sql server</param>
        /// <param name="password">password </param>
        /// <param name="database">database name</param>
        public static void DeleteDatabase(string server, string userid, string password, string database)
        {
            if (string.Empty == database)
            {
                return;
            }

            using (OleDbConnection connection = new OleDbConnection())
            {
                connection.ConnectionString = "Provider=SQLOLEDB;User ID=" + userid + ";PWD=" + password + ";Data Source="
                    + server + ";Initial Catalog=;" + (userid == null || userid.Length == 0 ? "Integrated Security=SSPI;" : "");
                try
                {
                    connection.Open();

                    OleDbCommand cmd = new OleDbCommand("DROP DATABASE [" + database.Replace("]", "]]") + "]", connection);
                    cmd.ExecuteNonQuery();
                }
                catch (Exception)
                {
                    return;
                }
                finally
                {
                    connection.Close();
                }
            }
        }     //end DeleteDatabase




        /// <summary>
        ///  Check if the specified table exists
        /// </summary>
        /// <param name="server">sql server name</param>
        /// <param name="userid">user id on the sql server</param>
        /// <param name="password">password </param>
        /// <param name="database">database name</param>
        /// <param name="table">table name</param>
        /// <returns>true: exists; false: doesn't exist</returns>
        public static bool ContainsTable(string server, string userid, string password, string database, string table)
        {

            if (server == null)
            {
                throw new ArgumentNullException("server");
            }
            if (database == null)
            {
                throw new ArgumentNullException("database");
            }
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }
            if (server.Length == 0)
            {
                throw new ArgumentException("Argument cannot be an empty string", "server");
            }
            if (database.Length == 0)
            {
                throw new ArgumentException("Argument cannot be an empty string", "database");
            }
            if (table.Length == 0)
            {
                throw new ArgumentException("Argument cannot be an empty string", "table");
            }

            using (OleDbConnection connection = new OleDbConnection())
            {
                connection.ConnectionString = MakeConnectionString(server, userid, password, database);
                try
                {
                    // The connection is never opened here. The private ContainsTable opens its own
                    // ADODB connection from this connection string.
                    return ContainsTable(connection, table);
                }
                catch
                {
                    return false;
                }
            }
        }   //end ContainsTable

        /// <summary>
        /// Create a table with the given information
        /// </summary>
        /// <param name="server">sql server name</param>
        /// <param name="userid">user id on the sql server</param>
        /// <param name="password">password </param>
        /// <param name="database">database name</param>
        /// <param name="table">table name</param>
        /// <param name="fields">description of table's fields</param>
        /// <returns>CreationResult enum item</returns>
        public static CreationResult CreateTable(string server, string userid, string password, string database, string table,FieldInfo[] fields)
        {
            if (server == null)
            {
                throw new ArgumentNullException("server");
            }
            if (database == null)
            {
                throw new ArgumentNullException("database");
            }
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }
            if (server.Length == 0)
            {
                throw new ArgumentException("Argument cannot be an empty string", "server");
            }
            if (database.Length == 0)
            {
                throw new ArgumentException("Argument cannot be an empty string", "database");
            }
            if (table.Length == 0)
            {
                throw new ArgumentException("Argument cannot be an empty string", "table");
            }
            using (OleDbConnection connection = new OleDbConnection())
            {
                connection.ConnectionString = MakeConnectionString(server, userid, password, database);
                try
                {
                    connection.Open();
                    return CreateTable(connection, table, fields, true);
                }
                catch
                {
                    return new CreationResult(CreationResultEnum.Failed, table);
                }
            }
        }     //end createtable


        /// <summary>
        /// Update the table with the given information.
        /// </summary>
        /// <param name="server">sql server name</param>
        /// <param name="userid">user id on the sql server</param>
        /// <param name="password">password </param>
        /// <param name="database">database name</param>
        /// <param name="table">table name</param>
        /// <param name="fields">table fields</param>
        /// <exception cref="ADOX.Exception">OleDb exception occurs</exception>
        /// <exception cref="ArgumentNullException">if any params are null</exception>
        /// <exception cref="ArgumentException">if any params are empty</exception>
        /// <exception cref="DbOperationException">Other exceptions occur</exception>
        public static void UpdateTable(string server, string userid, string password, string database, string table, FieldInfo[] fields)
        {

            if (server == null)
            {
                throw new ArgumentNullException("server");
            }
            if (database == null)
            {
                throw new ArgumentNullException("database");
            }
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }
            if (server.Length == 0)
            {
                throw new ArgumentException("Argument cannot be an empty string", "server");
            }
            if (database.Length == 0)
            {
                throw new ArgumentException("Argument cannot be an empty string", "database");
            }
            if (table.Length == 0)
            {
                throw new ArgumentException("Argument cannot be an empty string", "table");
            }

            string conn = MakeConnectionString(server, userid, password, database);
            try
            {
                UpdateTable(conn, table, fields, true);

            }
            catch (DbOperationException)
            {
                using (OleDbConnection connection = new OleDbConnection(MakeConnectionString(server, userid, password, database)))
                {
                    connection.Open();
                    // This is the SQL Server counterpart of the Access rename: the old table keeps
                    // its data under the name table_GUID, and a new table is created under the
                    // original name.
                    OleDbCommand cmd = new OleDbCommand(
                        "sp_rename " + table + ", '" + table + "_" + Guid.NewGuid().ToString() + "'"
                        , connection);
                    cmd.ExecuteNonQuery();

                    CreationResult result = CreateTable(connection, table, fields, true);
                    if (result.Result != CreationResultEnum.NewOneCreated)
                    {
                        const string err = "Failed to creat data table with updated schema";
                        throw new DbOperationException(err);
                    }

                }



            }
        }

        /// <summary>
        /// Get a catalog instance for the given database file.
        /// </summary>
        /// <param name="server">sql server name</param>
        /// <param name="userid">user id on the sql server</param>
        /// <param name="password">password </param>
        /// <param name="database">database name</param>
        /// <returns>a ready-to-use Catalog object</returns>
        /// <exception cref="ArgumentNullException">if an argument is null</exception>
        /// <exception cref="ArgumentException">if an argument is empty</exception>
        /// <exception cref="DbOperationException">if any error occurs</exception> 
        public static Catalog OpenCatalog(string server, string userid, string password, string database)
        {
            if (server == null)
            {
                throw new ArgumentNullException("server");
            }
            if (database == null)
            {
                throw new ArgumentNullException("database");
            }
            if (server.Length == 0)
            {
                throw new ArgumentException("Argument cannot be an empty string", "server");
            }
            if (database.Length == 0)
            {
                throw new ArgumentException("Argument cannot be an empty string", "database");
            }
            try
            {
                Connection connection = new Connection();
                connection.Open(MakeConnectionString(server, userid, password, database), "", "", 0);
                Catalog catalog = new Catalog();
                catalog.ActiveConnection = connection;
                return catalog;
            }
            catch (Exception ex)
            {
                const string errmsg = "Failed to open catalog";
                throw new DbOperationException(errmsg, ex);
            }
        }     //end OpenCatalog

     
        /// <summary>
        /// Open a connection to the given database.
        /// </summary>
        /// <param name="server">sql server name</param>
        /// <param name="userid">user id on the sql server</param>
        /// <param name="password">password </param>
        /// <param name="database">database name</param>
        /// <returns>an existing OleDbConnection object</returns>
        /// <exception cref="DbOperationException">if an error occurs</exception> 
        public static OleDbConnection OpenDatabaseConnection(string server, string userid, string password, string database )
        {
            OleDbConnection connection = null;
            int retries = 0;

            // The first attempt plus three retries, with one second between attempts, gives at
            // most four tries before DbOperationException is thrown.
            while (true)
            {
                try
                {
                    connection = new OleDbConnection(MakeConnectionString(server, userid, password, database));
                    connection.Open();
                  
                    return connection;
                }
                catch (Exception ex)
                {
                    // On the final failure the half-built connection is not disposed before
                    // throwing.
                    if (retries == 3)
                    {
                        throw new DbOperationException("Unable to open database connection: " + server + "/" + database, ex);
                    }
                    if (connection != null)
                    {
                        connection.Dispose();
                    }
                    System.Threading.Thread.Sleep(1000);
                }
                retries++;
            }
        }

   

        #endregion

        #region Public Static Functions For Data Processing
     
        /// <summary>
        /// Do boolean translation from database boolean to code boolean
        /// </summary>
        /// <param name="o">raw database data</param>
        /// <returns>bool representation of the given raw data</returns>
        public static bool DBBoolToBool( object o )
        {
            if ( o == null || o is DBNull)
            {
                return false;
            }
            return (bool)o;
        }

        /// <summary>
        /// Do integer translation from database integer to code integer
        /// </summary>
        /// <param name="o">raw database data</param>
        /// <returns>int representation of the given raw data</returns>
        public static int DBIntToInt( object o )
        {
            if ( o == null || o is DBNull)
            {
                return 0;
            }
            // This is an unboxing cast, so it only succeeds when the stored value is exactly an
            // Int32. Other numeric column types throw InvalidCastException.
            return (int)o;
        }

        /// <summary>
        /// Do string translation from database string to code string
        /// </summary>
        /// <param name="o">raw database data</param>
        /// <returns>string representation of the given raw data</returns>
        public static string DBStringToString( object o )
        {
            if ( o == null || o is DBNull )
            {//null string as empty string.
                return "";
            }
            return (string)o;
        }

        /// <summary>
        /// Return null if the specified string is null or zero length. 
        /// </summary>
        /// <param name="s">string represented the value to correct</param>
        /// <returns></returns>
        public static string NullIfZeroLength( string s)
        {
            // Null and non-empty strings come back unchanged. Only "" becomes null.
            if ( s == null || s.Length > 0)
            {
                return s;
            }
            else
            {
                return null;
            }
        }
        #endregion

        #region Private Static Functions


        /// <summary>
        /// Check if the given table exists
        /// </summary>
        /// <param name="tablename">table name</param>
        /// <returns>true: the table exists; false: the table doesn't exist</returns>
        /// <exception cref="ADOX.Exception">JET engine exception occurs</exception>
        private static bool ContainsTable( OleDbConnection connection, string tablename )
        {
            bool bContains = false;            
            Connection conn = null;
            try
            {
                conn = new Connection();
                conn.Open( connection.ConnectionString, "", "", 0 );
                Catalog catalog = new Catalog();
                catalog.ActiveConnection = conn;

                // Table names are compared case-insensitively against every catalog table,
                // including system tables.
                tablename = tablename.ToUpper();
                foreach ( Table tbl in catalog.Tables )
                {
                    if ( tbl.Name.ToUpper() == tablename )
                    {
                        bContains = true;
                        break;
                    }
                }

            }
            finally
            {
                if ( conn != null )
                {
                    conn.Close( );
                }
            }
            return bContains;

        }     //end containstable

        /// <summary>
        /// Create a new table with the given table name and fields information
        /// </summary>
        /// <param name="connection">valid open connection reference to the database</param>
        /// <param name="tablename">a valid table name</param>
        /// <param name="fields">table fields description</param>
        /// <returns>CreationResult enum item</returns>
        private static CreationResult CreateTable( OleDbConnection connection, string tablename, FieldInfo[] fields, bool IsSqlServer )
        {
            try
            {
                CreateColumns( connection, tablename, fields, IsSqlServer );
                CreateIndexes( connection, tablename, fields );
                if ( !IsSqlServer )
                {
                    CreateProperties( connection, tablename, fields ); //This step is only for MDB file
                }
            }
            catch
            {
                return new CreationResult( CreationResultEnum.Failed, tablename );
            }
            return new CreationResult( CreationResultEnum.NewOneCreated, tablename );
        }


        /// <summary>
        /// Update the table with updated field information.
        /// </summary>
        /// <param name="connectionstring">connection string used to open a connection</param>
        /// <param name="table">table to update</param>
        /// <param name="fields">FieldInfo array</param>
        /// <exception cref="ADOX.Exception">Jet engine exception occurs</exception>
        /// <exception cref="DbOperationException">DB error occurs</exception>
        /// <exception cref="ArgumentException">connection is null</exception>
        private static void UpdateTable( string connectionString, string table, FieldInfo[] fields, bool IsSqlServer)
        {
            if ( connectionString == null || connectionString == string.Empty || table == string.Empty )
            {
                return;
            }

            using ( OleDbConnection connection = new OleDbConnection( connectionString ) )
            {
                Connection conn = null;

                try
                {
                    conn = new Connection();
                    // Options -1 is passed to the ADODB connection, unlike the 0 used elsewhere in
                    // this class.
                    conn.Open( connection.ConnectionString, "", "", -1 );
                    Catalog catalog = new Catalog( );
                    catalog.ActiveConnection = conn;
                    // Get the columns from the specified table.
                    Columns columns = catalog.Tables[table].Columns;
                    Column column = null;

                    //Get existing column.
                    ArrayList fieldListExisting = new ArrayList( );
                    foreach ( Column existingColumn in columns )
                    {
                        fieldListExisting.Add( existingColumn.Name.ToUpper( ).Trim( ) );
                    }
                    //Need to cater for the following scenarios:

                    // 1. Adding a field
                    // 2. Increasing a field's size
                    // 3. Alowing a field to contain a null value.
                    ArrayList newFields = new ArrayList();
                    ArrayList updatedFields = new ArrayList( );
                    for ( int i = 0; i < fields.Length; ++i )
                    {
                        // Field names are matched case-insensitively with surrounding spaces
                        // trimmed. The columns lookup just below uses the raw name.
                        if ( !fieldListExisting.Contains( fields[i].Name.ToUpper( ).Trim( ) ) )
                        {
                            newFields.Add( fields[i] );
                        }
                        else
                        {
                            column = columns[fields[i].Name];

                            // A column needs altering when its size differs from a positive
                            // requested size, or when a VARCHAR column is being widened to
                            // NVARCHAR.
                            if ( ( column.DefinedSize != fields[i].Size && fields[i].Size > 0 ) ||
                                ( column.Type == DataTypeEnum.adVarChar && fields[i].Type == FieldInfo.DataType.NVARCHAR ))
                            {
                                // In Access, a long text column (defined size 0) already holds
                                // more than 255 characters. Altering it to a size over 255 is
                                // skipped, because it would be a MEMO column again anyway.
                                if ( !IsSqlServer && column.DefinedSize == 0 && ( column.Type == DataTypeEnum.adLongVarWChar ||
                                    column.Type == DataTypeEnum.adLongVarChar ) && fields[i].Size > 255 )
                                {
                                    continue;
                                }
                                updatedFields.Add( fields[i] );
                            }
                        }
                    }
                    if ( newFields.Count == 0 && updatedFields.Count == 0 )
                    {
                        return;
                    }

                    // Create a column for every new or changed field.
                    StringBuilder buffer = new StringBuilder( 256 );
                    OleDbCommand cmd = new OleDbCommand( );
                    cmd.Connection = connection;
                    // The OleDb connection is opened only once it is known that there is work to
                    // do. The earlier return avoids opening it at all.
                    connection.Open( );
                    FieldInfo info =null;
                    //First process new fields.
                    foreach ( Object o in newFields )
                    {
                        buffer.Remove( 0, buffer.Length );
                        buffer.Append( "ALTER TABLE " );
                        buffer.Append( table );

                        info = o as FieldInfo;
                        buffer.Append( " ADD " );
                        buffer.Append( info.Name );
                        buffer.Append( " " );

                        
                        if ( !IsSqlServer && info.Type == FieldInfo.DataType.VARCHAR && info.Size > 255 )
                        {
                            buffer.Append( "MEMO" );
                        }
                        else
                        {
                            buffer.Append( info.Type.ToString( ) );
                            if ( info.Size > 0 )
                            {
                                buffer.Append( "(" + info.Size.ToString( ) + ")" );
                            }
                        }
                        if ( !info.AllowNull )
                        {
                            if ( IsSqlServer )
                            {
                                // SQL Server cannot add a NOT NULL column without a default, so
                                // the column is added as nullable. It is then queued with the
                                // updated fields, where nulls are filled and NOT NULL is applied.
                                updatedFields.Add( info );
                                //Add not null constraints again.
                            }
                            else
                            {
                                buffer.Append( " NOT NULL" );
                            }
                        }
                            
                        cmd.CommandText = buffer.ToString( );
                        cmd.ExecuteNonQuery( );

                    }
                    // Indexes and Access properties are created only for the fields just added.
                    // Updated fields get their indexes rebuilt in the loop below.
                    FieldInfo[] nfields =new FieldInfo[newFields.Count];
                    newFields.CopyTo(nfields,0);

                    CreateIndexes( connection, table, nfields );
                    if ( !IsSqlServer )
                    {
                        CreateProperties( connection, table, nfields );
                    }
                    
                    //Then process updated fields.
                    foreach ( FieldInfo f in updatedFields )
                    {
                        if ( !f.AllowNull )
                        {
                            string v = string.Empty;
                            if ( f.Type == FieldInfo.DataType.INTEGER || f.Type == FieldInfo.DataType.DECIMAL )
                            {
                                // Before NOT NULL is applied, existing nulls are filled with -1
                                // for numeric types and with an empty string for other types.
                                v = "-1";
                            }
                            cmd.CommandText = "UPDATE " + table + " SET " + f.Name + "='" + v + "' WHERE " + f.Name
                                + " IS NULL";
                            cmd.ExecuteNonQuery( );
                        }
                        if ( f.IsIndex )
                        {
                            try
                            {
                                if ( IsSqlServer )
                                {
                                    // The index is dropped before ALTER COLUMN, because the column
                                    // cannot be altered while it is indexed. A missing index is
                                    // ignored.
                                    cmd.CommandText = "Drop INDEX " + table + ".index" + f.Name;
                                }
                                else
                                {
                                    cmd.CommandText = "Drop INDEX index" + f.Name + " On " + table;
                                }
                                cmd.ExecuteNonQuery( );
                            }
                            catch ( OleDbException )
                            {
                                //do nothing;
                            }
                        }

                        buffer.Remove( 0, buffer.Length );
                        buffer.Append( "ALTER TABLE " );
                        buffer.Append( table );
                        buffer.Append( " ALTER COLUMN " );
                        buffer.Append( f.Name );
                        buffer.Append( " " );
                        
                        //Convert large string length to MEMO type.
                        if ( !IsSqlServer && f.Type == FieldInfo.DataType.VARCHAR && f.Size > 255 )
                        {
                            buffer.Append( "MEMO" );
                        }
                        else
                        {
                            buffer.Append( f.Type.ToString( ) );
                            if ( f.Size > 0 )
                            {
                                buffer.Append( "(" + f.Size.ToString( ) + ")" );
                            }
                        }
                        if ( !f.AllowNull )
                        {
                            buffer.Append( " NOT NULL" );
                        }

                        cmd.CommandText = buffer.ToString( );
                        cmd.ExecuteNonQuery( );
                        if ( f.IsIndex )
                        {
                            cmd.CommandText = "CREATE INDEX index" + f.Name + " ON " + table + "(" + f.Name + ")";
                            cmd.ExecuteNonQuery(  );
                        }
                    }
                    FieldInfo[] ufields = new FieldInfo[updatedFields.Count];
                    updatedFields.CopyTo( ufields, 0 );
                    if ( !IsSqlServer )
                    {
                        CreateProperties( connection, table, ufields );
                    }

                }
                catch ( Exception ex )
                {
                    // Callers catch this DbOperationException to fall back to rename-and-recreate.
                    const string errmsg = "Failed to update data table; creating a new one.";
                    throw new DbOperationException( errmsg, ex );
                }
                finally
                {
                    if ( conn != null )
                    {
                        conn.Close( );
                    }

                }
            }
        }

        /// <summary>
        /// Create table columns based on the given table name and fields info.
        /// </summary>
        /// <param name="connection">a valid connection object</param>
        /// <param name="tablename">a valid table name</param>
        /// <param name="fields">database fields and other properties</param>
        /// <exception cref="ADODB.Exception">JET engine exception occurs</exception>
        /// <exception cref="ArgumentException">connection is null</exception>
        private static void CreateColumns( OleDbConnection connection, string tablename, FieldInfo[] fields, bool IsSqlServer )
        {
            StringBuilder buffer = new StringBuilder( 1024 );
            buffer.Append("CREATE TABLE ");
            buffer.Append(tablename);
            buffer.Append(" (");
            if ( fields != null )
            {
                for ( int i = 0; i < fields.Length; ++i )
                {
                    buffer.Append( fields[i].Name );

                    // VARCHAR fields longer than 255 become MEMO in Access. The size is then
                    // omitted, because MEMO takes none.
                    if ( !IsSqlServer && fields[i].Type == FieldInfo.DataType.VARCHAR && fields[i].Size > 255 )
                    {
                        buffer.Append( " MEMO" );
                    }
                    else
                    {
                        buffer.Append( " " + fields[i].Type.ToString( ) );
                        if ( fields[i].Size > 0 )
                        {
                            buffer.Append( " (" + fields[i].Size + ")" );
                        }
                    }
                    if ( fields[i].IsPrimaryKey )
                    {
                        buffer.Append( " PRIMARY KEY " );
                    }
                    if ( !fields[i].AllowNull )
                    {
                        buffer.Append( " NOT NULL" );
                    }
                    buffer.Append( "," );
                }
                // The trailing comma after the last column is trimmed before the closing
                // parenthesis. If fields is null, no table is created at all.
                string query = buffer.ToString( );
                query = query.TrimEnd( ',' );
                query += ")";

                OleDbCommand cmd = new OleDbCommand( query, connection );
                cmd.ExecuteNonQuery( );


            }
        }

        /// <summary>
        /// Create indexs for the given fields whose IsIndex property is true.
        /// </summary>
        /// <param name="connection">valid connection object</param>
        /// <param name="tablename">table name</param>
        /// <param name="fields">fields</param>
        /// <exception cref="ADODB.Exception">JET engine exception occurs</exception>
        /// <exception cref="ArgumentException">connection is null</exception>
        private static void CreateIndexes( OleDbConnection connection, string tablename, FieldInfo[] fields )
        {
            if ( fields != null )
            {
                OleDbCommand cmd = new OleDbCommand( );
                cmd.Connection = connection;
                for ( int i = 0; i < fields.Length; ++i )
                {
                    if ( fields[i].IsIndex )
                    {
                        // Index names are "index" followed by the field name. UpdateTable relies
                        // on this exact form when it drops and recreates indexes.
                        cmd.CommandText = "CREATE INDEX index" + fields[i].Name + " ON " + tablename + "(" + fields[i].Name + ")";
                        cmd.ExecuteNonQuery( );
                    }
                }
            }
        }

        /// <summary>
        /// Set any necessary properties on table columns
        /// </summary>
        /// <param name="connection">valid connection object</param>
        /// <param name="tablename">a valid table name</param>
        /// <param name="fields">database fields and other properties</param>
        /// <exception cref="DbOperationException">if any error occurs</exception>
        /// <exception cref="ADODB.Exception">JET engine exception occurs</exception>
        /// <exception cref="ArgumentExeption">connection is null</exception>
        private static void CreateProperties( OleDbConnection connection, string tablename, FieldInfo[] fields )
        {
            if ( connection == null )
            {
                throw new ArgumentException( "Connection object can not be null", "connection" );
            }
            if ( fields == null )
            {
                return;
            }

            Connection conn = null;

            try
            {
                conn = new Connection();
                conn.Open( connection.ConnectionString, "", "", 0 );
                Catalog catalog = new Catalog();
                catalog.ActiveConnection = conn;

                Table table = catalog.Tables[tablename];
                if ( table == null )
                {
                    throw new DbOperationException( "The given catalog does not contains table named \"" + tablename + "\"" );
                }

                for ( int i = 0; i < fields.Length; ++i )
                {
                    //string fields should contain allow empty length or not.
                    if ( fields[i].Type == FieldInfo.DataType.VARCHAR && fields[i].Size > 0 )
                    {
                        // This Jet-specific column property exists only in Access files, which is
                        // why the callers skip this step for SQL Server.
                        table.Columns[fields[i].Name].Properties["Jet OLEDB:Allow Zero Length"].Value = fields[i].AllowZeroLength;
                    }
                }

            }
            finally
            {
                if ( conn != null )
                {
                    conn.Close( );
                }
            }
        }     //end createprops

        /// <summary>
        /// To move file to other file name.
        /// </summary>
        /// <param name="path">fully qualified path name without file name</param>
        /// <param name="filename">file name to be moved</param>
        /// <returns>the new file name; an empty string if the file could not be moved.</returns>
        private static string MoveFile( string path, string filename )
        {
            // The name must contain a dot. Without one, LastIndexOf returns -1 and Substring
            // throws. With "data.mdb", pureName is "data" and ext is ".mdb".
            string pureName = filename.Substring( 0, filename.LastIndexOf( "." ) );
            string ext = filename.Substring( filename.LastIndexOf( "." ) );

            string name;
            // remove ending dirctory separator char if any.
            path = ( path == null ? string.Empty : path.Trim( ' ' ).TrimEnd( Path.DirectorySeparatorChar ) );
            path += ( @"\" + pureName );
            name = "";

            const string first = "00";
            const string second = "0";
            // Candidate suffixes are zero-padded to three digits: 1..9 become "001".."009", 10..99
            // become "010".."099", and 100..999 stay as they are. For example, "data.mdb" is tried
            // as "data001.mdb" first.
            int n = 1;
            do
            {
                if ( n <= 9 )   //append  '00'
                {
                    if ( File.Exists( path + first + n + ext ) )
                    {
                        // Inside a do-while, continue jumps to the ++n condition, so the next
                        // suffix is tried rather than looping forever.
                        continue;
                    }
                    name = first + n + ext;
                    break;
                }
                if ( n <= 99 )
                {
                    if ( File.Exists( path + second + n + ext ) )
                    {
                        continue;
                    }
                    name = second + n + ext;
                    break;
                }
                if ( !File.Exists( path + n + ext ) )
                {
                    name = "" + n + ext;
                    break;
                }
            } while ( ++n <= 999 );

            // If all 999 names are taken, n ends at 1000. Nothing is moved and the method still
            // returns pureName with an empty suffix, which is not the empty string that callers
            // treat as failure.
            if ( n <= 999 )
            {
                try
                {
                    // path + ext rebuilds the original full file name, and path + name is the same
                    // folder with the padded suffix added before the extension.
                    File.Move( path + ext, path + name );
                }
                catch
                {
                    return "";
                }
            }
            // This returns the base name plus the suffix. For "data.mdb" that is "data001.mdb".
            return pureName + name;
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// These static instances are created when the class is first used, and the methods shown
        /// never read them.
        /// </summary>
        private static ADODB.ConnectionClass bugFixer = new ADODB.ConnectionClass( );
        //one catalog for any purposes. This implies the catalog is never thread safe.
        private static ADOX.Catalog catalog = new Catalog();
 
        #endregion
    }

}
