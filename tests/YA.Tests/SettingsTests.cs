using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using SyriFen.DesktopAssistant.PIM;
using SyriFen.Framework;
using SyriFen.HidService;
using SyriFen.Library;
using SyriFen.Search.KMSearch;
using SyriFen.Telephony;
using SyriFen.YA;
using SyriFen.YA3;
using SyriFen.YA3.Services.CorporateContactsSynchronizer;
using SyriFen.YA3.Services.DashboardService;
using Xunit;

namespace YA.Tests
{
	public class SettingsTests
	{
		[Fact]
		public void StoreReadsBackTheSettingsItSaved()
		{
			string file = Path.GetTempFileName();
			try
			{
				ContactIndexingSettings indexing = new ContactIndexingSettings();
				indexing.Interval = new TimeSpan(7, 0, 0, 0);
				indexing.Time = DateTime.MinValue.Date.AddHours(22.5);
				KMIndexSettings search = new KMIndexSettings();
				search.IndexOnMSNID = !search.IndexOnMSNID;
				ForwardProfile profile = new ForwardProfile();
				profile.Name = "Away";
				profile.LineForwardInfo = new LineForwardInfo(LineForwardState.Unconditional);
				// A handset's button layout: a dictionary whose keys and values are objects.
				HidButtonsDictionary buttons = new HidButtonsDictionary();
				buttons[HidButtonAction.Answer_Hangup] = new HidButtonControl("Hook Switch", 11, 32);
				HidDeviceConfigurationsDictionary handsets = new HidDeviceConfigurationsDictionary();
				// The name order the Appearance sheet keeps in the application settings.
				object appSettings = Activator.CreateInstance(typeof(AppSettingsService).GetNestedType("Settings", BindingFlags.NonPublic), true);
				appSettings.GetType().GetField("DefaultNameFormat").SetValue(appSettings, SyriFen.Search.NameDisplayFormat.LastFirstMiddle);
				handsets[new HidDeviceInformation(2341, "Example Audio", 4097, "Example Headset", 256)] = buttons;
				// The corporate directory's last update, kept as a DateTime.
				DateTime directoryUpdated = DateTime.Now;
				// The dashboard groups, a dictionary whose values are objects, and a forward-by-caller
				// policy, whose condition (an enum) is in its own data.
				DashboardGroup group = new DashboardGroup("Quick dials", "Quick dials");
				group.Items.Add(new DashboardItem("Bob", "DialNumber", "1003"));
				Dictionary<string, DashboardGroup> groups = new Dictionary<string, DashboardGroup>();
				groups[group.Id] = group;
				Policy policy = new Policy();
				policy.Condition = SyriFen.PolicyBasedForwarding.PolicyConditionEnum.IsOneOf;
				// The import tree, whose node and location refer to each other, the node indexed by the
				// location's key.
				ContactLocation location = new ContactLocation();
				location.FolderPath = @"Personal Folders\Contacts";
				location.Object = SyriFen.PIM.WellKnownObject.RootFolder;
				NodeInfo node = new NodeInfo(location.Key);
				node.Data = location;
				location.Data = node;
				TreeInfo tree = new TreeInfo();
				tree.Nodes.Add(node);
				tree.Cache.Add(node);

				Store saved = new Store(file);
				saved.Load();
				saved["ContactIndexingSettings"] = indexing;
				saved["SyriFen.KMCore.KMService"] = search;
				saved["Profile"] = profile;
				saved["Handsets"] = handsets;
				saved["SyriFen.YA3.AppSettingsService"] = appSettings;
				saved[typeof(CorporateContactsSynchService).FullName] = directoryUpdated;
				saved[typeof(DashboardService).FullName + "::dashboardGroups"] = groups;
				saved["Policy"] = policy;
				saved["ContactImport.TreeInfo"] = tree;
				saved.Save();

				Store loaded = new Store(file);
				loaded.Load();
				ContactIndexingSettings indexingBack = (ContactIndexingSettings)loaded["ContactIndexingSettings"];
				Assert.Equal(indexing.Interval, indexingBack.Interval);
				Assert.Equal(indexing.Time, indexingBack.Time);
				Assert.Equal(search, loaded["SyriFen.KMCore.KMService"]);
				Assert.Equal(profile, loaded["Profile"]);
				Assert.Equal(handsets, loaded["Handsets"]);
				object appSettingsBack = loaded["SyriFen.YA3.AppSettingsService"];
				Assert.Equal(SyriFen.Search.NameDisplayFormat.LastFirstMiddle, appSettingsBack.GetType().GetField("DefaultNameFormat").GetValue(appSettingsBack));
				Assert.Equal(directoryUpdated, loaded[typeof(CorporateContactsSynchService).FullName]);
				Assert.Equal(group, ((Dictionary<string, DashboardGroup>)loaded[typeof(DashboardService).FullName + "::dashboardGroups"])[group.Id]);
				Assert.Equal(policy, loaded["Policy"]);
				Assert.Equal(location.FolderPath, ((ContactLocation)((TreeInfo)loaded["ContactImport.TreeInfo"]).Cache[location.Key].Data).FolderPath);
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void ARingtoneReadBackFromTheStoreIsAmongTheOfferedRingtones()
		{
			// A PCM WAV header (8 kHz, 8 bits, mono, no samples), added as Manage ringtones adds one.
			string wav = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".wav");
			string file = Path.GetTempFileName();
			try
			{
				File.WriteAllBytes(wav, Encoding.ASCII.GetBytes("RIFF$\0\0\0WAVEfmt \x10\0\0\0\x01\0\x01\0@\x1f\0\0@\x1f\0\0\x01\0\x08\0data\0\0\0\0"));
				RingtoneService.Instance.AddCustomRingtone(wav);
				Dictionary<string, Ringtone> links = new Dictionary<string, Ringtone>();
				links["1001"] = new Ringtone(Path.GetFileName(wav), Ringtone.RingtoneType.Custom);
				Store saved = new Store(file);
				saved.Load();
				saved[typeof(RingtoneService).FullName + "::associatedRingtones"] = links;
				saved.Save();

				Store loaded = new Store(file);
				loaded.Load();
				Ringtone back = ((Dictionary<string, Ringtone>)loaded[typeof(RingtoneService).FullName + "::associatedRingtones"])["1001"];
				Assert.Contains(back, RingtoneService.Instance.GetRingtones());
			}
			finally
			{
				RingtoneService.Instance.RemoveCustomRingtone(wav);
				File.Delete(wav);
				File.Delete(file);
			}
		}

		[Fact]
		public void UpgradeMovesAnOlderFolderToTheClientsDataFolder()
		{
			string config = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			string oldConfig = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
			try
			{
				string root = Path.GetDirectoryName(Win32Utility.RoamableUserDataDirectory);
				Directory.CreateDirectory(Path.Combine(root, "YA4.1"));
				// Of several older folders the newest is taken.
				Directory.CreateDirectory(Path.Combine(root, "YA3.3"));
				Store older = new Store(Path.Combine(Path.Combine(root, "YA4.1"), "ya.cfg"));
				older.Load();
				older["ContactShutterSettings:ActiveView"] = "Corporate";
				older.Save();

				UpdateSettings.Update();

				// The folder the client reads is named by YA.exe's product, as Application.ProductName
				// gives it when YA.exe runs.
				string product = typeof(MainYA).Assembly.GetCustomAttribute<AssemblyProductAttribute>().Product;
				Store taken = new Store(Path.Combine(Path.Combine(root, product), "ya.cfg"));
				taken.Load();
				Assert.Equal("Corporate", taken["ContactShutterSettings:ActiveView"]);
				Assert.False(Directory.Exists(Path.Combine(root, "YA4.1")));
			}
			finally
			{
				Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfig);
				Directory.Delete(config, true);
			}
		}

		/// <summary>
		/// The data files of SyriFen.Utilities (the language chosen) read back the values saved, and no
		/// object of a type the program does not keep there.
		/// </summary>
		[Fact]
		public void ADataFileReadsBackItsValuesAndNoObjectOfAnotherType()
		{
			string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "store.dat");
			try
			{
				System.Collections.Hashtable values = new System.Collections.Hashtable();
				values["UserCulture"] = "fr";
				SyriFen.Utilities.DataPersister.Save(file, values);
				Assert.Equal("fr", ((System.Collections.Hashtable)SyriFen.Utilities.DataPersister.Load(file))["UserCulture"]);

				SyriFen.Utilities.DataPersister.Save(file, new Uri("http://example.com/"));
				Assert.Null(SyriFen.Utilities.DataPersister.Load(file));
			}
			finally
			{
				Directory.Delete(Path.GetDirectoryName(file), true);
			}
		}
	}
}
