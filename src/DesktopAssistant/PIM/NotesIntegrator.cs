using System;
using System.IO;
using Microsoft.Win32;
using SyriFen.Application;

namespace SyriFen.DesktopAssistant.PIM
{
	/// <summary>
	/// Registers the YA sidebar for Lotus Notes 8. YA ships it as an update site
	/// (Notes8\site.xml beside the program); its feature is written into the shared site of the
	/// Notes platform configuration (framework\rcp\eclipse\configuration\org.eclipse.update\
	/// platform.xml under the Notes folder) unless that already lists the same version.
	/// </summary>
	internal class NotesIntegrator
	{
		private const string LogSource = "NotesIntegrator";
		private const string SiteFile = @"Notes8\site.xml";
		private const string PlatformFile = @"framework\rcp\eclipse\configuration\org.eclipse.update\platform.xml";

		public static void IntegrateLotusNotes()
		{
			try
			{
				string site = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SiteFile);
				string notesPath = null;
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\App Paths\notes.exe"))
				{
					if (key != null)
						notesPath = key.GetValue("Path") as string;
				}
				// Without the App Paths entry of notes.exe, Notes is not installed.
				if (string.IsNullOrEmpty(notesPath) || !File.Exists(site))
					return;

				string platform = Path.Combine(notesPath, PlatformFile);
				if (!File.Exists(platform))
				{
					// Notes before version 8 has no platform configuration.
					return;
				}

				YANotes8IntegrationFeature newFeature = new YANotes8IntegrationFeature(site);
				YANotes8IntegrationFeature installed = new YANotes8IntegrationFeature(platform, newFeature.Id);
				if (installed.Version != newFeature.Version)
					installed.UpdateFeature(newFeature);
			}
			catch (Exception ex)
			{
				LogError("Lotus Notes 8 integration failed.", ex);
			}
		}

		public static void LogError(string message, Exception ex)
		{
			Log.LogError(LogSource, message, ex);
		}

		public static void LogInfo(string message)
		{
			Log.LogInfo(LogSource, message);
		}
	}
}
