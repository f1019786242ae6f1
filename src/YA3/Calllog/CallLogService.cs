/*
 * Logs telephone calls into a CallLog table through OleDb and keeps that table in step with the
 * telephony events of every line on the active and inactive phone. OnNewCall attaches offering,
 * ringback, connected, conferenced and disconnected handlers to each call, and those handlers fill
 * a per-line Call record in callInProgress, indexed the same way as lines. Connect inserts a row,
 * disconnect rewrites it with the duration or adds a missed call, and the public Add, Update and
 * RemoveRange methods change rows and raise Changed asynchronously. Initialize must set up
 * services, the database and the lines before it logs calls that are already connected and starts
 * a background synchronizer. Shutdown saves the in-progress records to the store so that AddSynchs
 * can later match them against the entries the synchronizer returns.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.IO;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using SyriFen.Application;
using SyriFen.Database;
using SyriFen.Framework;
using App = SyriFen.Framework.App;
using static SyriFen.Framework.App;
using SyriFen.Library;
using SyriFen.Telephony.Management;
using SyriFen.YA3;
using SyriFen.YA3.ContactResolver;
using SyriFen.YA3.Services.CallLogService;
using ICall=SyriFen.Telephony.ICall;
using Party = SyriFen.Telephony.Party;
using Phone=SyriFen.Telephony.Phone<SyriFen.Telephony.MitaiLine>;
using PhoneModel = SyriFen.Telephony.PhoneModel;
using LineStatus=SyriFen.Telephony.LineStatus;
using StatusChangeEventArgs=SyriFen.Telephony.StatusChangeEventArgs;
using FieldInfo=SyriFen.Database.FieldInfo;
using SyriFen.Telephony;
using Origin = SyriFen.Telephony.Origin;

namespace SyriFen.YA3.Calllog {
	public class CallLogService : ICallHandler, IDisposable  {
		/// <summary>
		/// Name of the table that CreateTables creates or updates; it also serves as the log
		/// category when that fails.
		/// </summary>
		private const string	tableName = "CallLog";

		/// <summary>
		/// Appended to the full type name to form the store key holding the latest time the client
		/// has accounted for; StartSynchronization reads it and RemoveRange advances it.
		/// </summary>
		private const string ClientUpdateTime = ":ClientUpdateTime";
		/// <summary>
		/// Appended to the full type name to form the store key under which Shutdown saves the
		/// callInProgress array; AddSynchs reads it and then removes it.
		/// </summary>
		private const string LastCallInProgress = ":LastCallInProgress";

		private ContactResolver.ContactResolverService contactResolverSvc;

		private DbSettings dbSettings;
		/// <summary>
		/// Entries returned by the last background synchronization; null until PostSynchronize has
		/// run on its worker thread.
		/// </summary>
		private ICallLogEntry2[] offlineEntries;
		private OfflineService offlineService;
		/// <summary>
		/// One Call per entry of lines at the same index, rebuilt by SubscribeTelephony, so a line
		/// index from GetLineID selects that line's call state.
		/// </summary>
		private Call[] callInProgress;
		/// <summary>
		/// Lines of the active phone, followed by those of the inactive device when one exists.
		/// </summary>
		private IMitaiLine[] lines;
		private bool	disposed;
		/// <summary>
		/// Subscribers of the Changed event; FireChange passes this delegate to Events.FireAsync.
		/// </summary>
		private ChangeHandler ct;

		/// <summary>
		/// Compiled only in DEBUG builds. It queries calllog filtered to the literal id "nothing",
		/// using the reader only for its column names, and walks each name in lower case against
		/// the expected column set.
		/// </summary>
		[Conditional("DEBUG")]
		private void AssertSchema() {
			OleDbDataReader	reader	=null;
			OleDbCommand	cmd		=null;
			using(OleDbConnection cn = DbTools.OpenDatabaseConnection(dbSettings)) {
				try {
					Hashtable	queryNames	=new Hashtable();
					queryNames["annotation"]		=0;
					queryNames["calldate"]			=0;
					queryNames["calltype"]			=0;
					queryNames["dialablenumber"]	=0;
					queryNames["duration"]			=0;
					queryNames["callid"]			=0;
					queryNames["callername"]		=0;
					queryNames["phonenumber"]		=0;
					queryNames["recording"]			=0;
					queryNames["recordinglength"]	=0;
					queryNames["stopwatch"]			=0;
					queryNames["extension"]			=0;

					cmd		=new OleDbCommand("select * from calllog where callid=\"nothing\"",cn);
					reader	=cmd.ExecuteReader();
					for(int fieldNdx=0;fieldNdx<reader.FieldCount;++fieldNdx) {
						queryNames.ContainsKey(reader.GetName(fieldNdx).ToLower());
					}
				}
				finally {
					// Reader and command are released in finally even if ExecuteReader throws; the
					// connection itself is released by the using block.
					if(reader!=null)
						reader.Close();
					if(cmd!=null)
						cmd.Dispose();
				}
			}

		}

		private LanguageService languageService;
		private StoreService storeServ;
		/// <summary>
		/// Set by SubscribeTelephony only when an inactive device exists. When it is USB, connect
		/// and disconnect log a call regardless of which line raised the event.
		/// </summary>
		private PhoneModel activePhoneType = PhoneModel.Unknown;

		/// <summary>
		/// All setup is done by Initialize, which expects the service registry to already hold the
		/// offline, database store, language, store and contact resolver services.
		/// </summary>
		public CallLogService() {
			Initialize();			
		}

		/// <summary>
		/// Creates the calllog table with the twelve listed columns when it is absent, otherwise
		/// passes the same column list to UpdateTable. Any failure is logged and swallowed, so
		/// construction continues without it.
		/// </summary>
		private static void CreateTables(DbSettings settings) {
			try {
				// Create calllog table if it doesn't exist
				FieldInfo[] calllogTable = new FieldInfo[] {
															   new FieldInfo(2048,		"annotation",		FieldInfo.DataType.VARCHAR		,false	,false		,true	,true	,false)
															   ,new FieldInfo(-1,		"calldate",			FieldInfo.DataType.DATETIME		,false	,true		,false	,false	,false)
															   ,new FieldInfo(40,		"callid",			FieldInfo.DataType.VARCHAR		,true	,true		,false	,false	,false)
															   ,new FieldInfo(-1,		"calltype",			FieldInfo.DataType.INTEGER 			,false	,false		,true	,true	,false)
															   ,new FieldInfo(128,		"callername",		FieldInfo.DataType.VARCHAR 		,false	,true		,true	,true	,false)
															   ,new FieldInfo(25,		"dialablenumber",	FieldInfo.DataType.VARCHAR 		,false	,true		,true	,true	,false)
															   ,new FieldInfo(-1,		"duration",			FieldInfo.DataType.INTEGER 			,false	,false		,true	,true	,false)
															   ,new FieldInfo(25,		"phonenumber",		FieldInfo.DataType.VARCHAR 		,false	,false		,true	,true	,false)
															   ,new FieldInfo(255,		"recording",		FieldInfo.DataType.VARCHAR 		,false	,false		,true	,true	,false)
															   ,new FieldInfo(-1,		"recordinglength",	FieldInfo.DataType.INTEGER 			,false	,false		,true	,true	,false)
															   ,new FieldInfo(-1,		"stopwatch",		FieldInfo.DataType.INTEGER			,false	,false		,true	,true	,false)
															   ,new FieldInfo(25,		"extension",		FieldInfo.DataType.VARCHAR		,false	,false		,true	,true	,false)	
														   };

				// DbTools takes the directory and the file name separately, so the configured
				// database path is split here.
				string dir = Path.GetDirectoryName(settings.Path);
				string fileName = Path.GetFileName(settings.Path);
				if(!DbTools.ContainsTable(dir,fileName,tableName)) {
					CreationResult result = DbTools.CreateTable(dir,fileName,tableName,calllogTable);
					if(result.Result == CreationResultEnum.OneExisting)
						return;
				} else {
					DbTools.UpdateTable(dir,fileName,tableName,calllogTable);
				}
			} catch(Exception exc) {
				Log.LogError(tableName, "Error while creating tables", exc);
			}
		}

		/// <summary>
		/// Mutable state of the call on one line, reset by OnDisconnected. It is serializable so
		/// that Shutdown can put an array of these in the store. Only annotation, connected, date,
		/// ignore, name, number and recording path and length are written, and these are the only
		/// fields AddSynchs reads from the restored array.
		/// </summary>
		[Serializable()]
		private class Call : ISerializable {
			internal string			Annotation;
			internal string			CallId;
			internal CallType		CallType;
			/// <summary>
			/// Set once OnConnected has seen the call; disconnect uses it to choose between
			/// updating a logged row and adding a missed call.
			/// </summary>
			internal bool			Connected;
			internal DateTime		Date;
			internal string			Extension;
			/// <summary>
			/// When true the call is tracked but not written: OnConnected skips Add, Update(int,
			/// ICallData) skips Update, and disconnect neither updates nor adds it.
			/// </summary>
			internal bool			Ignore;
			internal string			Number;
			internal string			RecordingPath;
			internal TimeSpan		RecordingLength;
			
			/// <summary>
			/// Raw name set by the handlers; the Name getter hides it once a resolver result is
			/// held.
			/// </summary>
			private string			name;

			private readonly ContactResolver.ContactResolverService contactResolverSvc;

			/// <summary>
			/// Last accepted resolver result; its DisplayName takes precedence over name.
			/// </summary>
			private ContactResolver.Result result;
			/// <summary>
			/// Shared by all Call instances. Empty means not loaded yet, so an empty configured
			/// number is looked up again on every read.
			/// </summary>
			private static string voicemailNumber = string.Empty;

			internal Call(ContactResolver.ContactResolverService contactResolverSvc) {				
				Annotation		= string.Empty;
				CallId			= string.Empty;
				CallType		= CallType.Missed;
				Connected		= false;
				Date			= DateTime.MinValue;
				name			= string.Empty;
				Number			= string.Empty;
				Ignore			= false;
				RecordingPath	= string.Empty;
				RecordingLength	= TimeSpan.Zero;

				this.contactResolverSvc = contactResolverSvc;
			}

			/// <summary>
			/// Loads the number from AppSettingsService on first use and keeps it for later reads.
			/// </summary>
			private static string VoicemailNumber {
				get {
					if (voicemailNumber.Length == 0) {
						var appSettingsService = (AppSettingsService)App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName);
						voicemailNumber = appSettingsService.VoicemailNumber;
					}
					return voicemailNumber;
				}
			}


			/// <summary>
			/// Returns the resolver's display name while a result is held, else the raw name.
			/// Assigning the empty string also drops the result, which the disconnect reset relies
			/// on. A non-empty assignment is stored but stays hidden behind an existing result.
			/// </summary>
			public string Name {
				get {
					return result != null ? result.DisplayName : name;
				}
				set {
					name = value;
					if(name == string.Empty)
						result = null;
				}
			}

			/// <summary>
			/// Resolver callback, possibly on another thread, synchronized on this Call.
			/// Unresolved, ambiguous or voicemail-number results are ignored, so the voicemail
			/// label chosen by OnRingback stays in place.
			/// </summary>
			[MethodImpl(MethodImplOptions.Synchronized)]
			public void OnContactResolved(Result r) {
				if(!r.Resolved || r.MultipleMatches || Number == VoicemailNumber)
					return;
				result = r;
				name = r.DisplayName;
			}

			/// <summary>
			/// Stops further callbacks for this record. ResolveParty and the disconnect reset call
			/// it so that a late result for one call cannot rename the next call on the line.
			/// </summary>
			[MethodImpl(MethodImplOptions.Synchronized)]
			public void UnsubscribeFromContactResolverSvc() {
				contactResolverSvc.Unsubscribe(OnContactResolved);
			}

			#region (De-)Serialisation Code

			public void GetObjectData(SerializationInfo info, StreamingContext context) {
				info.AddValue("Annotation"		,Annotation);
				info.AddValue("Connected"		,Connected);
				info.AddValue("Date"			,Date);
				info.AddValue("Ignore"			,Ignore);
				info.AddValue("name"			,name);
				info.AddValue("Number"			,Number);
				info.AddValue("RecordingPath"	,RecordingPath);
				// Stored as ticks because the deserializing constructor rebuilds the TimeSpan from
				// GetInt64.
				info.AddValue("RecordingLength"	,RecordingLength.Ticks);
			}

			/// <summary>
			/// Each value is read in its own try, so a stored array missing some fields still loads
			/// with defaults. Fields that GetObjectData never writes, including CallId, CallType,
			/// Extension and the resolver reference, keep their type defaults.
			/// </summary>
			protected Call(SerializationInfo info, StreamingContext context) {
				try {
					Annotation		= info.GetString("Annotation");
				} catch (SerializationException) {
					Annotation = string.Empty;
				}
				try {
					Connected		= info.GetBoolean("Connected");
				} catch (SerializationException) {
					// Keep false
				}
				try {
					Date			= info.GetDateTime("Date");
				} catch (SerializationException) {
					Date = DateTime.MinValue;
				}
				try {
					Ignore			= info.GetBoolean("Ignore");
				} catch (SerializationException) {
					// Keep false
				}
				try {
					name			= info.GetString("name");
				} catch (SerializationException) {
					name = string.Empty;
				}
				try {
					Number			= info.GetString("Number");
				} catch (SerializationException) {
					// Keep empty string
				}
				try {
					RecordingPath	= info.GetString("RecordingPath");
				} catch (SerializationException) {
					RecordingPath = string.Empty;
				}
				try {
					RecordingLength	= new TimeSpan(info.GetInt64("RecordingLength"));
				} catch (SerializationException) {
					RecordingLength = TimeSpan.Zero;
				}
				#endregion
			}	

		} // Call	

		#region ICallLogService


		/// <summary>
		/// Inserts the entry through DoAdd, which throws when Id is null or empty, and then raises
		/// an asynchronous Add change carrying that id. Like the other synchronized members, it
		/// locks the service instance, so API calls and telephony handlers do not interleave.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void Add(ICallLogEntry2 entry) {		
			if(entry==null)
				throw new ArgumentNullException("entry");
			
			// Add will set the entry's id
			DoAdd(entry);
			
			FireChange(Status.Add,entry.Id);
		}

		/// <summary>
		/// Written from the synchronizer's callback thread in PostSynchronize; null before that
		/// completes.
		/// </summary>
		public ICallLogEntry2[] OfflineEntries {
			get {
				return offlineEntries;
			}
		}


		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddRange(ICallLogEntry2[] entries) {
			if(entries==null)
				throw new ArgumentNullException("entries");
			if(entries.Length<=0)
				throw new ArgumentException("Empty entry array to AddRange","entries");

			int ndx;
			foreach(ICallLogEntry2 entry in entries) {
				if(entry.Type==CallType.Missed||entry.Duration!=TimeSpan.Zero)
					DoAdd(entry);
				else {
					for(ndx=0;ndx<callInProgress.Length;ndx++) {
						if(callInProgress[ndx].Number==entry.Number&&callInProgress[ndx].Connected) {
							// Call in progress, update date to match database value
							callInProgress[ndx].Date = entry.Date;
							break;
						}
					}
				}
			}
			FireChange(Status.Add,EntriesToIdArray(entries));
		}		

		
		/// <summary>
		/// Get a selection, given a filter and a set of row numbers.
		/// </summary>
		/// <param name="filter">The filter from which the selects will be applied</param>
		/// <param name="selects">The desired interesting rows of the inverted resultset</param>
		/// <returns>The call log entries that match the criteria</returns>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public ICallLogEntry2[] GetSelection(ICallLogFilter filter,Int32[] selects) {
			using(OleDbConnection cn = DbTools.OpenDatabaseConnection(dbSettings)) {
				if(filter==null)
					throw new ArgumentNullException("filter");
				if(selects==null)
					throw new ArgumentNullException("selects");
				if(selects.Length==0)
					throw new ArgumentException("selectes");
							
				OleDbDataAdapter	oldapter	=null;
				DataSet				ds			=null;
				ICallLogEntry2[]	entries		=null;

				try {					
					oldapter=new OleDbDataAdapter(filter.SQLFilter,cn);
					ds = new DataSet();
					oldapter.Fill(ds,filter.SQLFilter);
					entries		=new CallLogEntry2[selects.Length];
					// The rows are copied to an array so that each value in selects can index a
					// row directly.
					DataRow[]	rows=new DataRow[ds.Tables[0].Rows.Count];
					ds.Tables[0].Rows.CopyTo(rows,0);

					int	ndx=0;
					foreach(int row in selects) {
						entries[ndx]=new CallLogEntry2();
						CallLogView.RowToEntry(entries[ndx],rows[row]);
						// Pump the message queue in this thread to grab any queued change events
						System.Windows.Forms.Application.DoEvents();
						ndx++;
					}
				} catch(Exception exc) {
					Log.LogError("CallLogService","Problem getting call log entries",exc);
				} finally {
					if(ds!=null)
						ds.Dispose();
					if(oldapter!=null)
						oldapter.Dispose();
				}				
				return entries;
			} // using
		}


		/// <summary>
		/// Inserts one row by filling an adapter from a query filtered to the literal id "nothing",
		/// which gives the command builder the table schema to generate the insert. Empty, null or
		/// "UNKNOWN" names become the localized unknown string. Errors are logged and rethrown to
		/// the caller.
		/// </summary>
		private void DoAdd(ICallLogEntry2 entry) {			
			if(entry==null)
				throw new ArgumentNullException("entry");
			if(entry.Id==null||entry.Id.Length<=0)
				throw new ArgumentNullException("entry","null entry id to CallLogService.DoUpdate");

			if(entry.Name==null||entry.Name=="UNKNOWN"||entry.Name==string.Empty) {
				// LoadString depends on the thread's language, so that language is set before the
				// string is loaded.
				languageService.SetCurrentLanguageOnThread(Thread.CurrentThread);
				entry.Name = LocalizationHelper.LoadString("unknownsentencecase",ResourceHelper.GetResourceManager());
			}

			OleDbDataAdapter	oldapter	=null;
			DataSet				ds			=null;
			OleDbCommandBuilder	cb			=null;

			try {
				using(OleDbConnection cn = DbTools.OpenDatabaseConnection(dbSettings)) {
					string sql = "select * from calllog where callid = \"nothing\"";				
					oldapter=new OleDbDataAdapter(sql,cn);
					cb=new OleDbCommandBuilder(oldapter);
					ds=new DataSet();
					oldapter.Fill(ds,"calllog");

					DataRow	row					=	ds.Tables["calllog"].NewRow();
					// NullIfZeroLength is applied to the text fields, but extension is stored as
					// given.
					row["annotation"]			=	DbTools.NullIfZeroLength(entry.Annotation);
					row["calldate"]				=	entry.Date;
					row["calltype"]				=	entry.Type;
					row["dialablenumber"]		=	DbTools.NullIfZeroLength(entry.DialableNumber);
					// TimeSpans are stored as their total seconds in the integer columns.
					row["duration"]				=	entry.Duration.TotalSeconds;
					row["callid"]				=	DbTools.NullIfZeroLength(entry.Id);
					row["callername"]			=	DbTools.NullIfZeroLength(entry.Name);
					row["phonenumber"]			=	DbTools.NullIfZeroLength(entry.Number);
					row["recording"]			=	DbTools.NullIfZeroLength(entry.Recording);
					row["recordinglength"]		=	entry.RecordingLength.TotalSeconds;
					row["stopwatch"]			=	entry.StopWatch.TotalSeconds;
					row["extension"]			=	entry.Extension;

					ds.Tables["calllog"].Rows.Add(row);
					oldapter.Update(ds,"calllog");
				}
			} catch(Exception exc) {				
				Log.LogError("CallLogService","DoAdd",exc);
				throw;
			} finally {
				if(oldapter!=null)
					oldapter.Dispose();
				if(ds!=null)
					ds.Dispose();
				if(cb!=null)
					cb.Dispose();
			}
		}

		/// <summary>
		/// First copies annotation and recording into the connected in-progress call with the same
		/// number, then normalizes the name as DoAdd does. It then loads the row by id and
		/// overwrites every column. Exactly one matching row is required; zero or several rows
		/// raise an ApplicationException, which is logged and rethrown.
		/// </summary>
		private void DoUpdate(ICallLogEntry2 entry) {			
			if(entry==null)
				throw new ArgumentNullException("entry");
			if(entry.Id==null||entry.Id.Length<=0)
				throw new ArgumentNullException("entry", "null entry id to CallLogService.DoUpdate");
			
			// Update the cached call in progress so we don't fetch recording data on disconnected
			for(int ndx=0;ndx<callInProgress.Length;ndx++) {
				if(callInProgress[ndx].Connected&&callInProgress[ndx].Number==entry.Number) {
					callInProgress[ndx].Annotation		= entry.Annotation;
					callInProgress[ndx].RecordingPath	= entry.Recording ?? string.Empty;
					callInProgress[ndx].RecordingLength	= entry.RecordingLength;
					break;
				}
			}

			if(entry.Name==null||entry.Name=="UNKNOWN"||entry.Name==string.Empty) {
				languageService.SetCurrentLanguageOnThread(Thread.CurrentThread);
				entry.Name = LocalizationHelper.LoadString("unknownsentencecase",ResourceHelper.GetResourceManager());
			}

			OleDbDataAdapter	oldapter	=null;
			DataSet				ds			=null;
			OleDbCommandBuilder	cb			=null;

			try {				
				using(OleDbConnection cn = DbTools.OpenDatabaseConnection(dbSettings)) {
					// The id literal is formed by SQLFormatter.StringToSQLString.
					string sql = "select * from calllog where callid = "+SQLFormatter.StringToSQLString(entry.Id);
					oldapter=new OleDbDataAdapter(sql,cn);
					cb=new OleDbCommandBuilder(oldapter);
					ds=new DataSet();
					oldapter.Fill(ds,"calllog");
					if(ds.Tables["calllog"].Rows.Count==1) {
						DataRow	row					=	ds.Tables["calllog"].Rows[0];
						row["annotation"]			=	DbTools.NullIfZeroLength(entry.Annotation);
						row["calldate"]				=	entry.Date;
						row["calltype"]				=	entry.Type;
						row["dialableNumber"]		=	DbTools.NullIfZeroLength(entry.DialableNumber);
						row["duration"]				=	entry.Duration.TotalSeconds;
						row["callid"]				=	DbTools.NullIfZeroLength(entry.Id);
						row["callername"]			=	DbTools.NullIfZeroLength(entry.Name);
						row["phonenumber"]			=	DbTools.NullIfZeroLength(entry.Number);
						row["recording"]			=	DbTools.NullIfZeroLength(entry.Recording);
						row["recordinglength"]		=	entry.RecordingLength.TotalSeconds;
						row["stopwatch"]			=	entry.StopWatch.TotalSeconds;		
						row["extension"]			=	entry.Extension;
						oldapter.Update(ds,"calllog");
					}
					else {
						throw new ApplicationException("Error. Can't update nonexistant item in call log. Id="+entry.Id);
					}
				}
			} catch(Exception exc) {						
				Log.LogError("CallLogService","DoUpdate",exc);
				throw;
			} finally {
				if(oldapter!=null)
					oldapter.Dispose();
				if(ds!=null)
					ds.Dispose();
				if(cb!=null)
					cb.Dispose();
			}
		}
		
		/// <summary>
		/// Both overloads hand the ct delegate to Events.FireAsync; subscribers receive only ids,
		/// and the single-id form wraps its id in an array.
		/// </summary>
		private void FireChange(Status status,string ids) {
			SyriFen.Library.Events.FireAsync(ct,this,new ChangeEventArgs(status,new string[] {ids})); 
		}
		private void FireChange(Status status,string[] ids) {
			SyriFen.Library.Events.FireAsync(ct,this,new ChangeEventArgs(status,ids)); 
		}
		
		/// <summary>
		/// Builds a CallLogView over a connection that is disposed as soon as Get returns; callers
		/// dispose the view.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public ICallLogView Get(ICallLogFilter filter) {		
			if(filter==null)
				throw new ArgumentNullException("filter");
			
			using(OleDbConnection cn = DbTools.OpenDatabaseConnection(dbSettings)) {
				return new CallLogView(filter,cn);
			}
		}
		
		/// <summary>
		/// Returns null when no row has the id. Otherwise the cursor is moved to the start and one
		/// row is read into a new entry through MoveNext.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public ICallLogEntry2 GetCall(string id) {
			ICallLogView view = null;
			ICallLogCursor cursor = null;
			try {
				ICallLogFilter filter = new CallLogFilter();
				filter.Id = id;
				view = Get(filter);
				if(view == null || view.GetLength() < 1L)
					return null;

				ICallLogEntry2 entry = new CallLogEntry2();
				cursor = view.GetCursor();
				cursor.MoveFirst();
				cursor.MoveNext(entry);
				return entry;
			} finally {
				view.Dispose();
				if(cursor != null)
					cursor.Dispose();
			}			
		}

		/// <summary>
		/// True when at least one row has the id. Each call opens its own view, so one telephony
		/// event can query the database several times.
		/// </summary>
		private bool IsCallLogged(string callId) {
			ICallLogView view = null;
			try {
				ICallLogFilter filter = new CallLogFilter();
				filter.Id = callId;
				view = Get(filter);				
				long items = view.GetLength();
				return items > 0;
    		} finally {
				view.Dispose();
			}
		}

		#endregion
		
		/// <summary>
		/// Matches by reference against lines and returns -1 for a line not in the list.
		/// </summary>
		private int GetLineID(IMitaiLine l) {
			for(int i=0;i<lines.Length;i++) {
				if(l==lines[i])
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Also handles Conferenced. For a call not yet logged, it fills the line's state, types
		/// the entry by origin and adds it unless ignored. On a non-USB model, it also requires
		/// that the event came from this line and that the call is not with a softphone call. For
		/// an already-logged call, it only revives one marked Ignore and refreshes its row.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		private void OnConnected(object sender, StatusChangeEventArgs args){	
			var call = (ICall) sender;
			var lineId=GetLineID(call.Line);
			try {					
				var callData = args.CallData;					
					
				if(!IsCallLogged(callData.CallID)) {
					if(callData.Parties.Length>0) {												

						// Only resolve the party if we don't already have a number
						// Handles outgoing calls via RingTransactions (i.e., call is already in
						// SelectCallScreen, and switches to OutgoingCallScreen)
						if(callInProgress[lineId].Number.Length == 0 ||
							 callInProgress[lineId].Number == args.CallData.Parties[0].Number )
							ResolveParty(lineId, callData.Parties[0]);
						
						callInProgress[lineId].CallId = callData.CallID;
						
						if(callInProgress[lineId].Number.Length <= 0)
							callInProgress[lineId].Number = callData.Parties[0].Number;

						// The above workarounds will allow the call to
						// to be logged at all stages of the call, but won't
						// create a new DB entry for the most common
						// cases.  Could remove these work arounds, but the
						// minor overhead wouldn't be much gain.
						callInProgress[lineId].Connected = true;
						callInProgress[lineId].Date = callData.TimeOfCall;	

						ICallLogEntry2 entry = new CallLogEntry2();
						entry.Id = callData.CallID;							
						entry.Date = callData.TimeOfCall;
						entry.Name=callInProgress[lineId].Name;

						// The telephony layer marks a call the user originated with Origin.Park.
						if(callData.Origin == Origin.Park) {
							entry.Type = CallType.Outgoing;
							entry.Number = callInProgress[lineId].Number;							
							callInProgress[lineId].Extension = call.Extension;
							callInProgress[lineId].CallType = CallType.Outgoing;
						} else {
							entry.Type = CallType.Incoming;
							entry.Number = callInProgress[lineId].Number;							
							// Incoming calls take the active phone's extension, while outgoing
							// calls take the call's own extension.
							callInProgress[lineId].Extension = ((Phone)YAApplication.Phone).Extension;
							callInProgress[lineId].Number = entry.Number;
							callInProgress[lineId].CallType = CallType.Incoming;
						}

						entry.Extension = callInProgress[lineId].Extension;
						if(!callInProgress[lineId].Ignore && (activePhoneType==PhoneModel.USB || ( args.Line==lineId && !InSoftHardConference(args.CallData))))
							Add(entry);
							
					}
				} else {					
					// Check for held call taken off hold
					if(callInProgress[lineId]!=null && callInProgress[lineId].Ignore) {
						callInProgress[lineId].Connected	= true;
						callInProgress[lineId].Ignore		= false;

						Update(lineId,callData);
					}
				}
			} catch(Exception exc) {				
				Log.LogError("CallLogService","Connected",exc);				
			}			
		}

		/// <summary>
		/// Applies only when the softphone is the default device and exists. It returns true when
		/// any party number equals the extension of an active softphone call, and OnConnected then
		/// does not add the call from this line.
		/// </summary>
		private static bool InSoftHardConference(ICallData callData) {
			var appSettingsService = (AppSettingsService) App.ServiceRegistry.Lookup("SyriFen.YA3.AppSettingsService");
			var deviceType = appSettingsService.DefaultDevice;
			if(deviceType == DeviceType.SoftPhone) {
				var softphoneDevice = YAApplication.SoftPhone;
				if(softphoneDevice == null)
					return false;
				ICall[] softphoneCalls = ((Phone)softphoneDevice).GetActiveCalls();
				foreach(Party party in callData.Parties) {
					foreach(ICall call in softphoneCalls) {
						if(party.Number == call.Extension)
							return true;
					}
				}
				return false;
			}
			return false;			
		}

		/// <summary>
		/// When the status detail is None and the origin is Unknown, the line went back to ready
		/// without a call. Otherwise, a tracked call that was connected, logged and not ignored has
		/// its row rewritten with a duration; one never connected and not logged is added as
		/// Missed. The outer finally resets the line state on every path, even after errors.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		private void OnDisconnected(object sender, StatusChangeEventArgs args ) {		
			var call = (ICall) sender;
			var lineId=GetLineID(call.Line);
			try {								
				// Detail and origin still at their defaults: the line went back to ready without a call.
				if( args.StatusDetail==LineStatusDetail.None && args.CallData.Origin==Origin.Unknown ) {
					// Phone returned to 'Ready' state after handling a message
					// Clear the call in progress arrays
					callInProgress[lineId].CallId=string.Empty;
					callInProgress[lineId].UnsubscribeFromContactResolverSvc();					
				} else {
					ICallLogView view = null;
					try {															

						if(callInProgress[lineId].CallId.Length>0) {							
							ICallLogFilter filter;
							if(callInProgress[lineId].Connected) {
								// if the line was connected, call should be logged
								// if the call log entry has been written to the database, call completed
								// normally and should be updated.  Else, do not call-log the call because
								// the call was probably aborted

								if(IsCallLogged(callInProgress[lineId].CallId) && !callInProgress[lineId].Ignore && (activePhoneType==PhoneModel.USB || (args.Line==lineId))) {
									filter = new CallLogFilter();
									filter.Id = callInProgress[lineId].CallId;
									view = Get(filter);
									// The existing row is read so that values written meanwhile by
									// the call's annotation or DoUpdate are carried into the
									// rewrite.
									ICallLogEntry2[] entries = view.GetWindow(0,(int) view.GetLength());

									ICallLogEntry2 entry = new CallLogEntry2();
									entry.Id = callInProgress[lineId].CallId;	
									entry.Name = callInProgress[lineId].Name;
									entry.Number = callInProgress[lineId].Number;
									entry.Extension=callInProgress[lineId].Extension;
									entry.Type = callInProgress[lineId].CallType;
									entry.Date = callInProgress[lineId].Date;	
									// The call's annotation may have written its note, recording
									// and talk time to the entry already; they are kept.
									if(entries.Length==1) {
										entry.Annotation = entries[0].Annotation;
										entry.Recording = entries[0].Recording;
										entry.RecordingLength = entries[0].RecordingLength;
										entry.StopWatch = entries[0].StopWatch;
									}

									// A stored date that differs from the event's time of call,
									// for example one replaced by AddRange, is measured against
									// UtcNow, and an empty recording or annotation is filled from
									// the line. Example: a stored date of 10:00:00 with a
									// disconnect at 10:02:30 UTC gives 2m30s. Otherwise the
									// stack's duration in seconds is used.
									if(callInProgress[lineId].Date != args.CallData.TimeOfCall) {
										// Disconnect using the last known date
										entry.Duration = DateTime.UtcNow.Subtract(callInProgress[lineId].Date);

										if(entry.Recording==null || entry.Recording.Length==0) {											
											entry.Recording = callInProgress[lineId].RecordingPath;											
											entry.RecordingLength = callInProgress[lineId].RecordingLength;											
										}
										if(entry.Annotation==null || entry.Annotation.Length==0)
											entry.Annotation = callInProgress[lineId].Annotation;
									} else {
										// Date in local clock domain, update with duration
										entry.Duration = TimeSpan.FromSeconds(args.CallData.Duration);									
									}

									// special case for the messages wipedrive...
									// there was a bug in the YA3 protocol stack with messages that triggered a fallback mode that changed state
									// caused no state change event to be raised (no call log entry to be updated)
									// so update name and number here
									if( entries.Length==1 && entry.Number != entries[0].Number ) {
										entry.Name = entries[0].Name;
										entry.Number = entries[0].Number;
									}
									
									Update(entry);
								}								
							} else {
								// if the line was not connected, call should only be logged if connecting state was not detected AND end state is Idle AND entry does not yet exist
								// i.e. 'missed calls' - we see release from connecting without being connected
								// we *do* sometimes see disconnect from DND where we missed ringback state transition and never saw connect+disconnect, so do NOT log that as a call

								if(!IsCallLogged(callInProgress[lineId].CallId)) {									
									// Counts the lines whose tracked id equals the sender's
									// current call id. A missed call is added only when exactly
									// one line holds it.
									int cnt=0;
									foreach(Call c in callInProgress) {
										if(c.CallId == call.CallData.CallID)
											++cnt;
									}
									if(cnt==1 && !callInProgress[lineId].Ignore) {
										ICallLogEntry2 entry = new CallLogEntry2();
										entry.Id = callInProgress[lineId].CallId;										
										entry.Name = callInProgress[lineId].Name;
										entry.Number = callInProgress[lineId].Number;
										entry.Date = args.CallData.TimeOfCall;
										entry.Extension=call.Extension;									
										entry.Type = CallType.Missed;
										Add(entry);
									}
								}							
							}
						}
					} catch(Exception exc) {
						Log.LogError("CallLogService","Disconnected",exc);				
					} finally {
						// Detaches the handlers attached in OnNewCall, Conferenced included; this
						// happens only on this branch, not on the ready-without-call branch.
						call.Connected		-= OnConnected;								
						call.Offering		-= OnOffering;
						call.Ringback		-= OnRingback;
						call.Disconnected	-= OnDisconnected;
						call.Conferenced	-= OnConnected;
						if(view!=null)
							view.Dispose();
					}
				}		
			} finally {
				// Resetting Name to the empty string also drops any resolver result, so the next
				// call on the line starts without a stale name.
				callInProgress[lineId].Annotation		= string.Empty;
				callInProgress[lineId].CallId			= string.Empty;
				callInProgress[lineId].Connected		= false;
				callInProgress[lineId].Date				= DateTime.MinValue;
				callInProgress[lineId].Ignore			= false;
				callInProgress[lineId].Name				= string.Empty;
				callInProgress[lineId].Number			= string.Empty;
				callInProgress[lineId].RecordingPath	= string.Empty;
				callInProgress[lineId].RecordingLength	= TimeSpan.Zero;

				callInProgress[lineId].UnsubscribeFromContactResolverSvc();
			}
		}

		/// <summary>
		/// Seeds Name with the party's name, then asks the resolver. A unique synchronous result is
		/// applied at once, while a later asynchronous one arrives through OnContactResolved.
		/// Unsubscribing first keeps only one callback per line.
		/// </summary>
		private void ResolveParty(int lineId, Party party) {
			// Make sure subscibed to contact resolver for the specified line
			callInProgress[lineId].UnsubscribeFromContactResolverSvc();
			callInProgress[lineId].Name = party.Name;

			// Subscribe to the contact resolver, will be notified
			// on async, successful resolve of the party
			var result=contactResolverSvc.ResolveParty(party,callInProgress[lineId].OnContactResolved);
			if(result.Resolved && !result.MultipleMatches) {
				callInProgress[lineId].Name = result.DisplayName;
			}
		}

		/// <summary>
		/// For a ringing call with an id and at least one party, it resolves the first party,
		/// records the id and number, and marks the line not connected. Ignore follows whether the
		/// status detail is IncomingExternal; without an id or parties, nothing changes.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		private void OnOffering(object sender, StatusChangeEventArgs e){			
			try {
				ICallData callData = e.CallData;
				var call = (ICall) sender;
				int lineId = GetLineID(call.Line);	
						
				if(callData.CallID.Length>0 ) {
					if(callData.Parties.Length>0) {					
						// 'cache' the whole phone number somewhere and clip for the name and put here
						ResolveParty(lineId, callData.Parties[0]);
						callInProgress[lineId].CallId	= callData.CallID;
						callInProgress[lineId].Number	= callData.Parties[0].Number;					
						callInProgress[lineId].Connected= false;							                

						callInProgress[lineId].Ignore = callData.StatusDetail == LineStatusDetail.IncomingExternal; 
					}
				}
			} catch(Exception exc) {				
				Log.LogError("CallLogService","Offering",exc);				
			}			
		}

		/// <summary>
		/// Fills number and name only when the line has no number yet, preferring a redirecting
		/// number, for which a bare Party with empty name fields is resolved. The voicemail number
		/// gets the localized voicemail label, and an empty name gets the uppercase unknown label.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		private void OnRingback(object sender, StatusChangeEventArgs e) {			
			try {					
				ICallData callData = e.CallData;					
				var call = (ICall) sender;
				int lineId = GetLineID(call.Line);
				if(callData.CallID.Length>0) {
					if(callData.Parties.Length>0 && callInProgress[lineId].Number.Length<=0) {						
						string name;						
						var appSettingsService = (AppSettingsService) App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName );
						if(callData.Parties[0].RedirectingNumber.Length > 0)
						{
							callInProgress[lineId].Number = callData.Parties[0].RedirectingNumber ;
							name = callData.Parties[0].RedirectingName  ;
							var p = new Party(callData.Parties[0].RedirectingNumber , string.Empty,string.Empty, string.Empty, LineStatus.Unknown)  ;
							ResolveParty(lineId, p);
						}
						else
						{
							callInProgress[lineId].Number = callData.Parties[0].Number;							
							ResolveParty(lineId, callData.Parties[0]);							
							name = callData.Parties[0].Name;
						}
						if(callInProgress[lineId].Number == appSettingsService.VoicemailNumber) {
							// Resolve party does not except the display message for voicemail (maybe
							// it should resolve these???) until resolve is fixed, force the call log name here							
							languageService.SetCurrentLanguageOnThread(Thread.CurrentThread);
							name = LocalizationHelper.LoadString("voicemail",ResourceHelper.GetResourceManager());
						} else if(name.Length==0)
						{
							languageService.SetCurrentLanguageOnThread(Thread.CurrentThread);
							name = LocalizationHelper.LoadString("unknownuppercase",ResourceHelper.GetResourceManager());
						}
						// Replaces the name stored by ResolveParty; a resolver result received
						// through OnContactResolved still takes precedence in the Name getter.
						callInProgress[lineId].Name = name;
					}

					// Ignore is evaluated again on every ringback, even when the number was
					// already set.
					callInProgress[lineId].Ignore = callData.StatusDetail == LineStatusDetail.IncomingExternal; 
				}
			} catch(Exception exc){				
				Log.LogError("CallLogService","Ringback",exc);				
			}
		}
	
		/// <summary>
		/// Unless keepRecording is set, it deletes each entry's recording file, logging per-file
		/// errors and continuing. It then delegates by id to the other overload.
		/// </summary>
		public void RemoveRange(ICallLogEntry2[] entries, bool keepRecording) {
			if(!keepRecording) {
				foreach(ICallLogEntry2 entry in entries) {
					try {
						if(entry.Recording!=null && entry.Recording.Length>0 && File.Exists(entry.Recording))
							File.Delete(entry.Recording);
					} catch(Exception exc) {
						Log.LogError("CallLogService","RemoveRange: removing recording files",exc);
					}
				}				
			}
			string[] ids = EntriesToIdArray(entries);			
			RemoveRange(ids,keepRecording);
		}

		/// <summary>
		/// Returns without an event when ids is empty. Without keepRecording, it deletes each id's
		/// default recording file or else the path stored in its row, logging failures as already
		/// deleted. It then advances the client update time, deletes the rows in batches and raises
		/// Remove.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveRange(string[] ids,bool keepRecording) {
			if(ids==null)
				throw new ArgumentNullException("ids");
			if(ids.Length<=0)
				return;

			if(!keepRecording) {
				// Default recording location: the roamable user data directory, then Recorded
				// Calls, then the id with a .wav extension.
				string path = SyriFen.Library.Win32Utility.RoamableUserDataDirectory+"\\Recorded Calls\\";

				foreach(string id in ids) {

					string recordingPath = path + id  + ".wav";
					try {
						if(File.Exists(recordingPath)) {
							File.Delete(recordingPath);
						} else {
							ICallLogFilter filter;
							filter = new CallLogFilter();
							filter.Id = id;
							ICallLogView view = Get(filter);
							ICallLogEntry2[] entries = view.GetWindow(0,(int) view.GetLength());
							if(entries != null && entries.Length == 1) {
								recordingPath = entries[0].Recording;
								if(recordingPath != null && recordingPath.Length > 0 && File.Exists(recordingPath)) {
									File.Delete(recordingPath);
								}
							}
						}
					} catch {
						Log.LogWarning("CallLogService","RemoveRange, recording file has already been deleted");
						continue;
					}
				}

				// Runs before the delete, so the newest entry may be one being removed. The stored
				// time only moves forward: a stored 09:00 and a newest call at 09:10 lasting 5
				// minutes store 09:15. A value under the bare type name is moved to the suffixed
				// key.
				ICallLogEntry2[] entry = GetLastEntry();

				// Must be called when offline to update offline clients
				if(entry.Length == 1) {
					string type = GetType().FullName;
					var time = DateTime.MinValue;
					if(storeServ[type+ClientUpdateTime]!=null) {
						time = (DateTime) storeServ[type+ClientUpdateTime];
					} else if(storeServ[type]!=null) {
						time = (DateTime) storeServ[type];
						storeServ.Remove(type);
					}
					if(entry[0].Date.Add(entry[0].Duration) > time)
						time = entry[0].Date.Add(entry[0].Duration);

					storeServ[type+ClientUpdateTime] = time;
				}
			}

			// This is done is a batch of (theoretically) 40 per SQL statement because
			// the server limits the statemments to 4K in length, and the size of call
			// ids is different for every logger connection...  40 seems to work out for
			// the 40 character calllog
			int offset = 0;
			int itemsLeft = ids.Length;
			int maxRecordsPerSQL = 40;			
			try {
				using(OleDbConnection cn = DbTools.OpenDatabaseConnection(dbSettings)) {
					while(itemsLeft>0) {				
						using(OleDbCommand cmd = cn.CreateCommand()) {
							// Example with 95 ids: the batches are 40, 40 and 15, at offsets 0, 40
							// and 80.
							maxRecordsPerSQL = Math.Min(maxRecordsPerSQL,itemsLeft);
							cmd.CommandText=FormatDelete(ids,offset,Math.Min(maxRecordsPerSQL,itemsLeft));
							cmd.ExecuteNonQuery();
							itemsLeft-=maxRecordsPerSQL;
							offset+=maxRecordsPerSQL;
						}
					}
				}
				// Raised only after every batch succeeds. A failure part way leaves earlier
				// batches deleted and is logged and rethrown.
				FireChange(Status.Remove,ids);
			} catch(Exception exc) {
				Log.LogError("CallLogService","Error while deleting records",exc);
				throw;
			}			
		}
		/// <summary>
		/// Builds "delete from calllog where callid=a or callid=b ..." for ids[start] through
		/// ids[start+length-1]. The first id is appended unconditionally, so length must be at
		/// least 1.
		/// </summary>
		private static string	FormatDelete(string[] ids,int start,int length) {
			StringBuilder sql = new StringBuilder(2048);
			sql.Append(@"delete from calllog where ");
			sql.Append("callid=");
			sql.Append(SQLFormatter.StringToSQLString(ids[start]));
			for(int ndx=start+1;ndx<start+length;ndx++) {
				sql.Append(" or callid=");
				sql.Append(SQLFormatter.StringToSQLString(ids[ndx]));
			}										
			return sql.ToString();
		}
		/// <summary>
		/// Keeps the entries' order; ids are copied as they are, including null.
		/// </summary>
		private static string[] EntriesToIdArray(ICallLogEntry2[] entries) {
			string[] ids=new string[entries.Length];
			for(int ndx=0;ndx<entries.Length;ndx++)
				ids[ndx] = entries[ndx].Id;
			return ids;
		}


		#region ICallLogService

		/// <summary>
		/// Rewrites the row through DoUpdate, which throws when no single row matches, and then
		/// raises an Update change for the id.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void Update(ICallLogEntry2 entry) {			
			if(entry==null)
				throw new ArgumentNullException("entry");
			if(entry.Id==null||entry.Id.Length<=0)
				throw new ArgumentNullException("entry", "null entry id to CallLogService.Update");

			DoUpdate(entry);
			FireChange(Status.Update,entry.Id);
		}
		
		/// <summary>
		/// Each entry is updated separately. A failure stops the loop with earlier rows already
		/// changed and raises no event.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void UpdateRange(ICallLogEntry2[] entries) {		
			if(entries==null)
				throw new ArgumentNullException("entries");
			if(entries.Length<=0)
				throw new ArgumentException("Empty entry array to AddRange","entries");
		
			foreach(ICallLogEntry2 entry in entries)			
				DoUpdate(entry);			
			FireChange(Status.Update,EntriesToIdArray(entries));
		}

		/// <summary>
		/// Add and remove lock the service instance, the same lock used by the synchronized
		/// mutators that read ct.
		/// </summary>
		public event ChangeHandler Changed	{									
			[MethodImpl(MethodImplOptions.Synchronized)]
			add		{ ct	+= value;	}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove	{ ct	-= value;	}
		}

		/// <summary>
		/// OnDisconnected removes these handlers again; Conferenced is routed to OnConnected.
		/// </summary>
		public void OnNewCall(ICall call) {
			call.Connected		+= OnConnected;
			call.Offering		+= OnOffering;
			call.Ringback		+= OnRingback;
			call.Disconnected	+= OnDisconnected;
			call.Conferenced	+= OnConnected;
		}

		public bool DefaultPhoneOnly {
			get {
				return false;
			}
		}

		#endregion

		/// <summary>
		/// The order matters. contactResolverSvc must be set before SubscribeTelephony, because
		/// each new Call captures it. dbSettings must be set before LogCallsInProgress, because it
		/// queries the database. The service registers itself before logging existing calls and
		/// starting synchronization.
		/// </summary>
		private void Initialize() {
			
			offlineService = (OfflineService)App.ServiceRegistry.Lookup(typeof(OfflineService).FullName);
			offlineService.Change += OnOfflineServiceChanged;

			var dbSs = (DatabaseStoreService) App.ServiceRegistry.Lookup(typeof(DatabaseStoreService).FullName);
			languageService=(LanguageService)App.ServiceRegistry.Lookup(typeof(LanguageService).FullName);
			storeServ = (StoreService)App.ServiceRegistry.Lookup(typeof(StoreService).FullName);

			CreateTables(dbSs.GetSettings());

			try {
				// Failures reading the settings surface as an ApplicationException that stops
				// construction.
				dbSettings = dbSs.GetSettings();
			} catch {
				// catch errors caused trying to convert to
				// OleDb Databse
				throw new ApplicationException("Unable to open call log database");
			}		

			
			contactResolverSvc = (ContactResolver.ContactResolverService) App.ServiceRegistry.Lookup(typeof(ContactResolverService).FullName);

			//	handle call events on active and inactive phones
			((Phone)YAApplication.Phone).LinesChanged+=OnPhoneLinesChanged;
			// Lines of the inactive device are watched too, reached by casting it through object
			// to Device and then to Phone.
			if(YAApplication.Phone.InactiveDev!=null)
				((Phone)((object)YAApplication.Phone.InactiveDev as Device)).LinesChanged+=OnPhoneLinesChanged;

			SubscribeTelephony();

			App.ServiceRegistry.Add(GetType().FullName,this);
			LogCallsInProgress();

			StartSynchronization();
		}

		/// <summary>
		/// Unsubscribes the old records from the resolver, then rebuilds lines and callInProgress,
		/// discarding in-progress state. It then replays connected calls, and OnConnected skips
		/// those already logged because the fresh records are not marked Ignore.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		private void OnPhoneLinesChanged(object sender, SyriFen.Telephony.LinesChangedEventArgs<SyriFen.Telephony.MitaiLine> e) {
			// Lines have changed, subscribe the telephony and log calls currently in progress		
			if(lines!=null) {
				// Unsubscribe from the contact resolver service
				for(int ndx=0;ndx<lines.Length;ndx++)
					callInProgress[ndx].UnsubscribeFromContactResolverSvc();
			}

			SubscribeTelephony();
			LogCallsInProgress();
		}

		/// <summary>
		/// Going offline, each connected call's row is rewritten with the current duration and the
		/// line is marked not connected. Disconnect then takes the missed-call path, which adds
		/// nothing because the id is already logged. Coming online, OnConnected later clears the
		/// Ignore flag set below when the call reconnects.
		/// </summary>
		private void OnOfflineServiceChanged() {
			if(offlineService.GetOffline()) {
				for(int i=0; lines!=null && i < lines.Length; i++) {
					if(lines[i].Call != null) {
						ICallData callData = lines[i].Call.CallData;
						if(callData != null && callData.Status == LineStatus.Connected && callData.Parties.Length > 0) {
							Update(i,callData);				
							callInProgress[GetLineID(lines[i])].Connected = false;
						}
					}
				}
			} else {
			// Set calls that are not yet logged as ignore to prevent double logging on disconnect
			for(int ndx=0; lines!=null && ndx < lines.Length; ndx++){								
				var c = callInProgress[GetLineID(lines[ndx])];
					if(!lines[ndx].IsIdle && c.Extension == lines[ndx].Extension) {
						c.Connected	= true;
						c.Ignore		= true;
					}
				}
			}
		}

		/// <summary>
		/// Refreshes the row of a connected, logged call on the line with the stack's duration. It
		/// keeps the row's original date, and its name and number when the number differs. Ignored
		/// calls are read but not written, and errors are logged, not thrown.
		/// </summary>
		private void Update(int line, ICallData callData) {
			ICallLogView view = null;
			try {				
				if(callInProgress[line].CallId.Length > 0 && callInProgress[line].Connected && IsCallLogged(callInProgress[line].CallId)) {
					ICallLogFilter filter = new CallLogFilter();					
					filter.Id = callInProgress[line].CallId;
					view = Get(filter);
					ICallLogEntry2[] entries = view.GetWindow(0,(int) view.GetLength());
				
					ICallLogEntry2 entry = new CallLogEntry2();
					entry.Id = callInProgress[line].CallId;	
					entry.Name = callInProgress[line].Name;
					entry.Number = callInProgress[line].Number;
					entry.Type = callInProgress[line].CallType;
					entry.Extension=callInProgress[line].Extension;					
					entry.Duration = TimeSpan.FromSeconds(callData.Duration);	
					entry.Date = callData.TimeOfCall;

					// If the call did not make it to the call log, then when reconnected, we will have a new callid 
					// and the call duration will only be part of the call.  Prehaps the server needs to extend 
					// the length of the calllog.callid field > 19 so that we can find the orginal call and call it
					// a single call.
					// In an effort to make this, simple, always using the lengths from the orginal call if logged...

					// Can't use orginal date, since in some cases the date changes after a call is resumed...

					// Update name and number incase these were changed outside the client
					// before this code was added, i.e. server though xferred a call because
					// the extension was busy, etc.
					if(entries.Length==1) {
						entry.Date = entries[0].Date;
						if(entry.Number != entries[0].Number) {
							entry.Name = entries[0].Name;
							entry.Number = entries[0].Number;
						}
					}

					if(!callInProgress[line].Ignore)
						Update(entry);
					}
				} catch(Exception exc) {
					Log.LogError("CallLogService","Update",exc);
			} finally {
				if(view!=null)
					view.Dispose();
			}
		}

		//	desstroy this object
		public void Shutdown()
		{
			// Unregisters the service, detaches line events and saves each active annotation into
			// its row. It then collects connected tracked calls that are already logged, removes
			// their rows while keeping recordings, and stores callInProgress. When the
			// synchronizer returns those calls, AddSynchs can enrich or drop them.
			var name = GetType().FullName;
			App.ServiceRegistry.Remove(name);
			
			//	stop handling the 'Connect' messages from the telephony stack
			((Phone)YAApplication.Phone).LinesChanged-=OnPhoneLinesChanged;
			if(YAApplication.Phone.InactiveDev!=null)
				((Phone)((object)YAApplication.Phone.InactiveDev as Device)).LinesChanged-=OnPhoneLinesChanged;

			
			// Calls with no row are skipped; for the rest, the annotation's data is copied into
			// the entry and saved through Update.
			foreach(CallAnnotation annotation in CallAnnotation.GetActiveAnnotations()) {
				ICallLogEntry2 entry=GetCall(annotation.Call.CallData.CallID);
				if(entry==null)
					continue;
				annotation.UpdateCallLogEntry(entry,true);
				Update(entry);
			}

			offlineService.Change -= OnOfflineServiceChanged;

			ArrayList activeCalls = new ArrayList();
			bool keepRecording = false;
			for(int i=0; i < callInProgress.Length; i++) {					
				if(callInProgress[i].CallId != string.Empty && callInProgress[i].Connected) {
					if(IsCallLogged(callInProgress[i].CallId))
						activeCalls.Add(callInProgress[i].CallId);
					if(callInProgress[i].RecordingPath.Length > 0)
						keepRecording = true;
				}
			}

			// When any connected call has a recording on a non-USB model, the last line whose
			// number is the default extension and whose extension is the softphone extension is
			// marked Ignore. Because the array is then stored, AddSynchs drops the matching synced
			// entry.
			if(keepRecording) {				
				for(int i=callInProgress.Length-1; i >= 0; i--) {
					if(activePhoneType!=PhoneModel.USB && 
								callInProgress[i].Number==AppSettingsService.Instance.DefaultExtension &&
								callInProgress[i].Extension==AppSettingsService.Instance.SPExtension) {
						// Prevent spinning this call up with neither log data or recording data
						// that may have been retrieved while in the client.				
						callInProgress[i].Ignore=true;
						break;
					}
				}
			}

			if(activeCalls.Count > 0) {
				string[] ids = new String[activeCalls.Count];
				activeCalls.CopyTo(ids);
				// With keepRecording true, RemoveRange deletes no files and does not touch the
				// update time.
				RemoveRange(ids,true);

				storeServ[name+LastCallInProgress] = callInProgress;
			}
		}

		/// <summary>
		/// Runs only when online. The start time is the later of the stored client update time and
		/// the end of the newest local entry. For example, a stored 09:00 and a local call at 10:00
		/// lasting 120 s give 10:02. Synchronize then runs through the delegate's BeginInvoke, with
		/// PostSynchronize as the callback.
		/// </summary>
		private void StartSynchronization() {
			if(!((OfflineService)App.ServiceRegistry.Lookup(typeof(OfflineService).FullName)).GetOffline()) {
				string type = GetType().FullName;
				var time = DateTime.MinValue;
				if(storeServ[type+ClientUpdateTime]!=null) {
					time = (DateTime) storeServ[type+ClientUpdateTime];
				} else if(storeServ[type]!=null) {
					time = (DateTime) storeServ[type];
					storeServ.Remove(type);
				}
				ICallLogEntry2[] entry = GetLastEntry();
				DateTime mostRecent=DateTime.MinValue;
				if(entry.Length == 1)
					mostRecent = entry[0].Date.Add(entry[0].Duration);
				if(time > mostRecent)
					mostRecent = time;

				Synchronizer callSynch = new Synchronizer(CallLogSynchronizer.Synchronize);
				callSynch.BeginInvoke(string.Empty,mostRecent,PostSynchronize,callSynch);
			}
		}

		/// <summary>
		/// Sorted by call date descending with a window of one, so the result holds zero or one
		/// entry.
		/// </summary>
		private ICallLogEntry2[] GetLastEntry() {
			ICallLogFilter filter = new CallLogFilter();
			filter.SortOrder = new SortOrder[]{ SortOrder.calldatetime };
			filter.Ascending = false;
			ICallLogView view = Get(filter);
			ICallLogEntry2[] entry = view.GetWindow(0,1);
			view.Dispose();
			return entry;
		}

		/// <summary>
		/// Runs on the asynchronous worker. The language is set because DoAdd may load localized
		/// strings there, and EndInvoke rethrows any exception from the synchronizer.
		/// </summary>
		private void PostSynchronize(IAsyncResult result) {
			languageService.SetCurrentLanguageOnThread(Thread.CurrentThread);
			var task = (Synchronizer)result.AsyncState;
			offlineEntries = task.EndInvoke(result);
			if(offlineEntries != null && offlineEntries.Length > 0) {
				Log.LogInfo("CallLogService", "Adding "+offlineEntries.Length+" entries that were logged while client was offline");
				AddSynchs(offlineEntries);
			}
		}

		/// <summary>
		/// Entries matching a saved shutdown call by date, number and connected state are dropped
		/// when that call was ignored, otherwise given its name, annotation and recording.
		/// Zero-duration entries matching a running line that has a number but no date give the
		/// line its date and type and are not added. Whatever remains goes to AddRange.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		private void AddSynchs(ICallLogEntry2[] entries) {
			string type = GetType().FullName;
			// The as cast yields null when nothing was saved, which skips the first matching pass.
			var calls = storeServ[type+LastCallInProgress] as Call[];	
			ArrayList callsToAdd = new ArrayList(entries);
			
			if(calls!=null) {		
				for(int i=0;i < calls.Length;i++) {		
					foreach(ICallLogEntry2 entry in entries) {
						if(calls[i].Date.Equals(entry.Date) && calls[i].Number == entry.Number && calls[i].Connected) {
							if(calls[i].Ignore) {
								callsToAdd.Remove(entry);
								break;
							}

							// Correlation succeeded, one call in serial
							entry.Name = calls[i].Name;
							entry.Annotation = calls[i].Annotation;
							entry.Recording = calls[i].RecordingPath;
							entry.RecordingLength = calls[i].RecordingLength;
							break;
						}
					}
				}
				storeServ.Remove(type+LastCallInProgress);
			}

			for(int i=0; i < callInProgress.Length; i++) {
				// Correlate names of current calls that have been sync'ed to local db, maintain
				// other call's data.
				if(callInProgress[i].Number.Length > 0 && callInProgress[i].Date == DateTime.MinValue) {
					foreach(ICallLogEntry2 entry in entries) {
						if(entry.Number == callInProgress[i].Number && entry.Duration == TimeSpan.Zero) {
							// Correlation succeeded; assumes no calls with the same number during in progess time
							callInProgress[i].Date = entry.Date;
							callInProgress[i].CallType = entry.Type;

							callsToAdd.Remove(entry);

							break;
						}	
					}
				}
			}

			if(callsToAdd.Count > 0) {
				ICallLogEntry2[] entriesToAdd;
				// When nothing was removed, the original array is passed on unchanged.
				if(callsToAdd.Count < entries.Length) {
					entriesToAdd = new ICallLogEntry2[callsToAdd.Count];
					callsToAdd.CopyTo(entriesToAdd);
				}
				else {
					entriesToAdd = entries;
				}
				AddRange(entriesToAdd);
				FireChange(Status.Add, EntriesToIdArray(entriesToAdd));
			}	
		}

		/// <summary>
		/// For each line with a connected call that has parties, it builds event arguments carrying
		/// the line's index and feeds them to OnConnected. This logs calls that were connected
		/// before startup or before the lines changed.
		/// </summary>
		private void LogCallsInProgress() {			
			for(var i=0;i < lines.Length;i++) {
				var line = (MitaiLine) lines[i];	
				if(line.Call != null) {
					var callData = line.Call.CallData;
					if(callData != null && callData.Status == LineStatus.Connected && callData.Parties.Length > 0) {						
						var args = new StatusChangeEventArgs(i , callData.Status ,callData, false);
						OnConnected(line.Call,args);						
					}
				}
			}
		}


		/// <summary>
		/// lines holds the active phone's lines, then the inactive device's. activePhoneType is set
		/// only when an inactive device exists, otherwise it keeps its previous value. Every line
		/// gets a fresh Call bound to the resolver, so earlier state is lost.
		/// </summary>
		private void SubscribeTelephony() {
			var phone=YAApplication.Phone;
			var lineList=new ArrayList(((Phone)phone).GetLines());			
			if(phone.InactiveDev!=null) {
				activePhoneType = phone.ModelNumber;
				lineList.AddRange( ((Phone)(Device)phone.InactiveDev).GetLines() );
			}
			lines= (IMitaiLine[]) lineList.ToArray(typeof(IMitaiLine));
			callInProgress = new Call[lines.Length];
			for ( int i=0;i<lines.Length;i++ )
 				callInProgress[i] = new Call(contactResolverSvc);
		}

		/// <summary>
		/// Only records disposal and suppresses finalization; releasing subscriptions and saving
		/// state are left to Shutdown.
		/// </summary>
		void IDisposable.Dispose() {
			if(!disposed) {
				disposed = true;
				GC.SuppressFinalize(this);
			}
		}
	}
}
