using System;
using SyriFen.Library;
using System.Diagnostics;

namespace SyriFen.YA3.Services.DashboardService
{
	/// <summary>
	/// Action handler that starts a program and uses different arguments.
	/// The parameter is assumed to the program name and path.
	/// Quotes indicate the name of the program, following the exact path.
	/// Everything outside of those quote are command line arguments.
	/// </summary>
	class RunProgramAction : IDashboardAction
	{
	
		public string Id
		{
			get { return "RunProgram"; }
		}
		public void PerformAction(string parameter)
		{
			try
			{
				Process proc = new Process();

				// An empty parameter starts nothing and raises nothing; a null parameter throws
				// NullReferenceException, which the catch below does not handle.
				if (parameter.Length > 0)
				{
					// arguments start after a quote
					if (parameter[0] == '\"')
					{
						// If the closing quote is missing, IndexOf returns -1 and Substring throws
						// ArgumentOutOfRangeException, which is not caught as Win32Exception.
						proc.StartInfo.FileName = parameter.Substring(1, parameter.IndexOf("\"", 1) - 1);
						proc.StartInfo.Arguments = parameter.Substring(parameter.IndexOf("\"", 1) + 1);
						// Only the quoted form turns off shell execution, so the unquoted form may
						// still open documents or URLs through the shell.
						proc.StartInfo.UseShellExecute = false;
					}

					// if string is without quotes the application name is the greedy full string
					else
					{
						proc.StartInfo.FileName = parameter;
					}

					proc.Start();
				}
			}
			catch (System.ComponentModel.Win32Exception e)
			{
				throw new ApplicationException("Unable to run specified program: \"" + parameter + "\".", e);
			}
		}

		public TargetType TargetType
		{
			get { return TargetType.ProgramPath; }
		}

		public string Description
		{
			get
			{
				return LocalizationHelper.LoadString("dashboardaction_rundescription",
					ResourceHelper.GetResourceManager());
			}
		}

		public string Verb
		{
			get
			{
				return LocalizationHelper.LoadString("dashboardaction_runverb",
					ResourceHelper.GetResourceManager());
			}
		}
	}
}
