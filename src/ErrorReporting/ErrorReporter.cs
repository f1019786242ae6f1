using System;
using System.Collections.Specialized;
using System.IO;
using System.Windows.Forms;
using SyriFen.Networking;
using SyriFen.Text;
using SyriFen.Utilities;

namespace SyriFen.ErrorReporting
{
	/// <summary>
	/// Transmits error information and files via HTTP to an error reporting
	/// server.
	/// </summary>
	public sealed class ErrorReporter
	{
		private ErrorReporter()
		{}

		/// <summary>
		/// Sends an error report and relevant files to a server.
		/// </summary>
		/// <param name="serverUri">Server URI.</param>
		/// <param name="applicationInfoBuilder">
		/// Object to construct info about the application.
		/// </param>
		/// <param name="errorInfo">Description of the error to report.</param>
		/// <param name="prompt">
		/// True if the user should be prompted with a dialog before sending the
		/// error.  Otherwise, false.
		/// </param>
		public static void ReportError(Uri serverUri, IApplicationInfoBuilder applicationInfoBuilder, 
			ErrorInfo errorInfo, bool prompt)
		{
			if (applicationInfoBuilder == null)
			{
				throw new ArgumentNullException("applicationInfoBuilder");
			}
			
			if (errorInfo == null)
			{
				throw new ArgumentNullException("errorInfo");
			}

			// Prepare a NameValueCollection to hold key-value pairs
			// containing information about the client's environment.
			NameValueCollection nvc = new NameValueCollection();

			// Load the list of error reports that the user has already
			// reported and do not need to be reported again.
			Store store = new Store(SyriFen.Application.Environment.UserDataDirectory +
				Path.DirectorySeparatorChar + "ErrorReporter.cfg");
			// The mute list lives in a per-user file, so muting by one Windows user does not
			// affect others.
			store.Load();
			
			System.Collections.Hashtable reportHT;
			if (store["dontReportHashtable"]!=null ) {
				reportHT = store["dontReportHashtable"] as System.Collections.Hashtable;
			} else {
				reportHT = new System.Collections.Hashtable();
			}
			
			// Create new application information builder
			ApplicationInfo applicationInfo;
			try
			{
				applicationInfo = applicationInfoBuilder.BuildApplicationInfo();
			}
			catch
			{
				applicationInfo = new ApplicationInfo();
			}

			string key = "";
			if(errorInfo.Exception != null) {
				// Store state about the error condition
				nvc["error_message"] = errorInfo.Exception.Message;
				
				string s = "test";

				nvc["error_method"] = s;
				// Passing full stacktrace
				nvc["error_stacktrace"] = errorInfo.Exception.StackTrace;
				
				// The mute key combines product id, version, message and the method field, so the
				// same error in another version is reported again.
				key = applicationInfo.ProductId+"; "+applicationInfo.ProductVersion+"; "+errorInfo.Exception.Message+"; "+s;
				// Muted errors return before the prompt, so the user is not asked about them
				// again.
				if(reportHT.ContainsKey(key)) {
					// Error already reported by this user, exit
					return;
				}
			}
			
			if (prompt == true)
			{
				UserPromptForm	userPrompt = new UserPromptForm(
					applicationInfo.CompanyName, 
					applicationInfo.ProductName, 
					applicationInfo.CustomPromptText);

				// If user cancels, do not send the report
				if (userPrompt.ShowDialog() == DialogResult.Cancel)
					return;

				errorInfo.UserEmail = userPrompt.Email;
				errorInfo.UserDescription = userPrompt.Description;
			}

			// Store state about the system environment
			nvc["environment_osplatform"]			= 
				SyriFen.ErrorReporting.SystemInfo.OSPlatform;
			nvc["environment_osversion"]			= 
				SyriFen.ErrorReporting.SystemInfo.OSVersion;
			nvc["environment_ieversion"]			= 
				SyriFen.ErrorReporting.SystemInfo.IEVersion;
			nvc["environment_cpu"]					= 
				SyriFen.ErrorReporting.SystemInfo.CpuCaption;
			nvc["environment_cpuspeed"]				= 
				SyriFen.ErrorReporting.SystemInfo.CpuSpeed;
			nvc["environment_cpucount"]				= 
				SyriFen.ErrorReporting.SystemInfo.CpuCount;
			nvc["environment_processvirtualmemory"]	= 
				SyriFen.ErrorReporting.SystemInfo.ProcessVirtualMemory;
			nvc["environment_processphysicalmemory"]	= 
				SyriFen.ErrorReporting.SystemInfo.ProcessPhysicalMemory;
			nvc["environment_physicalmemory"]		= 
				SyriFen.ErrorReporting.SystemInfo.PhysicalMemory;
			nvc["environment_outlookversion"]		= 
				SyriFen.ErrorReporting.SystemInfo.OutlookVersion;
			nvc["environment_dotnetversion"]		= 
				SyriFen.ErrorReporting.SystemInfo.DotNetVersion;
			nvc["environment_adapters"]				= 
				SyriFen.ErrorReporting.SystemInfo.NetworkAdapters;

			// Store application information
			nvc["application_productid"]			= 
				applicationInfo.ProductId;
			nvc["application_productname"]			= 
				applicationInfo.ProductName;
			nvc["application_productversion"]		= 
				applicationInfo.ProductVersion;

			foreach (string customInfoKey in applicationInfo.CustomInfo.Keys)
			{
				nvc["application_custom_" +
					StringTools.CompressBlanks(customInfoKey)] =
					applicationInfo.CustomInfo[customInfoKey].ToString();
			}

			// Store user supplied information
			nvc["error_useremail"]					= 
				errorInfo.UserEmail;
			nvc["error_userdescription"]			= 
				errorInfo.UserDescription;

			// Send the files and metadata to the server
			string			result = NetworkTools.PostMultipart(serverUri, "Upload Tool",
				nvc, applicationInfo.ApplicationFiles, true);

			// The server asks for muting by including this marker in its reply.
			if (result.IndexOf("stop_reporting_error") >= 0)
			{
				// With no exception, the key stays empty, so all such reports share one mute
				// entry.
				reportHT.Add(key, null);
				store["dontReportHashtable"] = reportHT;
				store.Save();
			}
		}

	}
}
