using System;

namespace SyriFen.ErrorReporting
{
	/// <summary>
	/// Sets up the Error Reporter to receive notification of all unhandled
	/// exceptions within the application.
	/// </summary>
	public sealed class ErrorDetector
	{
		#region Private Fields
		private static Uri						serverUri;
		private static IApplicationInfoBuilder	appInfoBuilder;
		private static bool						prompt;
		private static bool						on;
		#endregion

		private ErrorDetector()
		{}

		/// <summary>
		/// Gets or sets the object responsible for building application
		/// environment state at the time an error had occurred.
		/// </summary>
		public static IApplicationInfoBuilder ApplicationInfoBuilder
		{
			get { return appInfoBuilder; }
			set { appInfoBuilder = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether this ErrorDetector object 
		/// should receive notifications of unhandled exception events.
		/// </summary>
		public static bool On
		{
			get { return on; }
			// Subscribes or unsubscribes only on a real change, so the handler is never attached
			// twice or removed when absent.
			set
			{
				if (value == false)
				{
					if (on == true)
					{
						AppDomain.CurrentDomain.UnhandledException -= 
							new UnhandledExceptionEventHandler(
								OnUnhandledException);
						on = false;
					}
				}
				else
				{
					if (on == false)
					{
						AppDomain.CurrentDomain.UnhandledException += 
							new UnhandledExceptionEventHandler(
								OnUnhandledException);
						on = true;
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether users should be prompted
		/// to send the error report.
		/// </summary>
		public static bool PromptUser
		{
			get { return prompt; }
			set { prompt = value; }
		}

		/// <summary>
		/// Gets or sets the address of the server that will receive the error
		/// report.
		/// </summary>
		public static Uri ServerUri
		{
			get { return serverUri; }
			set { serverUri = value; }
		}

		private static void OnUnhandledException(object sender, 
			UnhandledExceptionEventArgs e)
		{
			// Create the new error info object.
			ErrorInfo errorInfo = new ErrorInfo();

			// Store exception information
			// If ExceptionObject is not of type Exception, the operation will
			// silently fail.
			if(e.ExceptionObject != null && 
				e.ExceptionObject is Exception)
			{
				errorInfo.Exception = e.ExceptionObject as Exception;
			}

			// Report the error using the Error Reporter
			ErrorReporter.ReportError(serverUri, appInfoBuilder, errorInfo, 
				prompt);
		}
	}
}
