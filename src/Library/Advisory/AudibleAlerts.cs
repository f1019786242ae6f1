using System;
using System.Collections;
using System.IO;
using System.Media;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

using Microsoft.Win32;

using SyriFen.Application;
using SyriFen.Audio;

namespace SyriFen.Library.Advisory
{
	/// <summary>
	/// Plays the sounds of the Windows sound scheme that [Sound] marks on windows and their
	/// events, and enters this program's sounds into the scheme so the user can choose them in
	/// the sound control panel. A window that is an ISoundScheme is asked before each of its
	/// sounds plays.
	/// </summary>
	public sealed class AudibleAlerts
	{
		private const string SchemesKey = @"AppEvents\Schemes\Apps";
		private const string LabelsKey = @"AppEvents\EventLabels";
		private const string CurrentKey = ".Current";
		private const string DefaultKey = ".Default";

		private static readonly object playerLock = new object();
		private static SoundPlayer player;

		private AudibleAlerts()
		{
		}

		/// <summary>
		/// The application key of this program's sounds: the name of its executable, as Windows
		/// uses for the sounds an application plays.
		/// </summary>
		public static string ApplicationKey
		{
			get { return Path.GetFileNameWithoutExtension(System.Windows.Forms.Application.ExecutablePath); }
		}

		/// <summary>
		/// Hooks the sounds marked on the window's class and events.
		/// </summary>
		public static void Monitor(object window)
		{
			Type type = window.GetType();
			SoundAttribute classSound = GetSound(type);
			if (classSound == null)
			{
				return;
			}
			if (classSound.HasSound && window is Control)
			{
				new Alert(window, classSound).HookShown((Control) window);
			}
			foreach (EventInfo eventInfo in type.GetEvents(BindingFlags.Instance | BindingFlags.Public))
			{
				SoundAttribute eventSound = GetSound(eventInfo);
				if (eventSound != null && eventSound.HasSound)
				{
					new Alert(window, eventSound).HookEvent(eventInfo);
				}
			}
		}

		/// <summary>
		/// Enters the sounds marked in the calling assembly into the user's sound scheme: each
		/// gets its label and, when it has none yet, its default wave file.
		/// </summary>
		public static void InspectAssembly()
		{
			Assembly assembly = Assembly.GetCallingAssembly();
			try
			{
				Type[] types;
				try
				{
					types = assembly.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				foreach (Type type in types)
				{
					if (type == null || GetSound(type) == null)
					{
						continue;
					}
					Register(assembly, GetSound(type));
					foreach (EventInfo eventInfo in type.GetEvents(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
					{
						SoundAttribute sound = GetSound(eventInfo);
						if (sound != null)
						{
							Register(assembly, sound);
						}
					}
				}
			}
			catch (Exception e)
			{
				Log.LogError("AudibleAlerts", "Could not enter the sounds into the sound scheme", e);
			}
		}

		public static void StopAnySound()
		{
			lock (playerLock)
			{
				if (player != null)
				{
					player.Stop();
					player.Dispose();
					player = null;
				}
			}
		}

		/// <summary>
		/// The wave file the user's scheme gives the sound, or null.
		/// </summary>
		public static string GetSoundFile(string appKey, string soundKey)
		{
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(SchemesKey + "\\" + appKey + "\\" + soundKey + "\\" + CurrentKey))
			{
				string file = key == null ? null : key.GetValue(string.Empty) as string;
				return (file == null || file.Length == 0) ? null : System.Environment.ExpandEnvironmentVariables(file);
			}
		}

		private static void Play(object window, SoundAttribute sound)
		{
			try
			{
				string file = GetSoundFile(sound.AppKey, sound.SoundKey);
				ISoundScheme scheme = window as ISoundScheme;
				if (scheme != null && !scheme.HandlePlaySound(sound.AppKey, sound.SoundKey, file))
				{
					return;
				}
				if (file == null || !File.Exists(file))
				{
					return;
				}
				lock (playerLock)
				{
					if (player != null)
					{
						player.Stop();
						player.Dispose();
					}
					player = new SoundPlayer(file);
					player.Play();
				}
			}
			catch (Exception e)
			{
				Log.LogError("AudibleAlerts", "Could not play the sound " + sound.SoundKey, e);
			}
		}

		private static void Register(Assembly assembly, SoundAttribute sound)
		{
			// Only this program's own sounds are entered; the system's are left as they are.
			if (!sound.HasSound || sound.AppKey != ApplicationKey)
			{
				return;
			}
			using (RegistryKey app = Registry.CurrentUser.CreateSubKey(SchemesKey + "\\" + sound.AppKey))
			{
				if (app.GetValue(string.Empty) == null)
				{
					app.SetValue(string.Empty, System.Windows.Forms.Application.ProductName);
				}
				using (RegistryKey soundKey = app.CreateSubKey(sound.SoundKey))
				{
					foreach (string name in new string[] {CurrentKey, DefaultKey})
					{
						using (RegistryKey file = soundKey.CreateSubKey(name))
						{
							if (file.GetValue(string.Empty) == null)
							{
								file.SetValue(string.Empty, sound.DefaultFile != null ? sound.DefaultFile : string.Empty);
							}
						}
					}
				}
			}
			if (sound.Label != null)
			{
				using (RegistryKey label = Registry.CurrentUser.CreateSubKey(LabelsKey + "\\" + sound.SoundKey))
				{
					label.SetValue(string.Empty, GetLabelText(assembly, sound.Label));
				}
			}
		}

		/// <summary>
		/// The text of a label key from the Messages resources of the assembly; the key itself
		/// when none holds it.
		/// </summary>
		private static string GetLabelText(Assembly assembly, string label)
		{
			foreach (string resource in assembly.GetManifestResourceNames())
			{
				if (!resource.EndsWith(".Messages.resources"))
				{
					continue;
				}
				ResourceManager rm = new ResourceManager(resource.Substring(0, resource.Length - ".resources".Length), assembly);
				try
				{
					string text = rm.GetString(label);
					if (text != null)
					{
						return text;
					}
				}
				catch (MissingManifestResourceException)
				{
				}
			}
			return label;
		}

		private static SoundAttribute GetSound(MemberInfo member)
		{
			object[] attributes = member.GetCustomAttributes(typeof(SoundAttribute), true);
			return attributes.Length > 0 ? (SoundAttribute) attributes[0] : null;
		}

		/// <summary>
		/// One sound of one window.
		/// </summary>
		private class Alert
		{
			private readonly object window;
			private readonly SoundAttribute sound;

			public Alert(object window, SoundAttribute sound)
			{
				this.window = window;
				this.sound = sound;
			}

			public void HookShown(Control control)
			{
				control.VisibleChanged += new EventHandler(OnVisibleChanged);
			}

			public void HookEvent(EventInfo eventInfo)
			{
				Delegate handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, this,
					typeof(Alert).GetMethod("OnRaised", BindingFlags.Instance | BindingFlags.NonPublic), false);
				if (handler != null)
				{
					eventInfo.AddEventHandler(window, handler);
				}
			}

			private void OnVisibleChanged(object sender, EventArgs e)
			{
				if (((Control) sender).Visible)
				{
					Play(window, sound);
				}
			}

			private void OnRaised(object sender, EventArgs e)
			{
				Play(window, sound);
			}
		}
	}
}
