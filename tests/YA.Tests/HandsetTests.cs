using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using SyriFen.HidService;
using Xunit;

namespace YA.Tests
{
	public class HandsetTests
	{
		/// <summary>
		/// The handset stand-in of stubs/Win32 plugged in with a hook switch; a line written to its
		/// buttons FIFO reaches HidService's device as the action its button is laid out for.
		/// </summary>
		[Fact]
		public void APressOnTheHandsetComesAsTheActionOfItsButton()
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "device"), "2341|Example Audio|4097|Example Headset|256|11:32;11:47\n");
			string buttons = Path.Combine(folder, "buttons");
			Process.Start("mkfifo", buttons).WaitForExit();
			System.Environment.SetEnvironmentVariable("YA_HANDSET", folder);

			HidService service = new HidService();
			service.Initialize();
			try
			{
				IHidDeviceInformation info = Assert.Single(service.ConnectedHidDevicesTable.Keys);
				Assert.Equal(new HidDeviceInformation(2341, "Example Audio", 4097, "Example Headset", 256), info);
				IHidDevice handset = service.GetDevice(service.ConnectedHidDevicesTable[info]);
				HidButtonsDictionary mapping = new HidButtonsDictionary();
				mapping[HidButtonAction.Answer_Hangup] = new HidButtonControl("Hook Switch", 11, 32);
				handset.ButtonsMapping = mapping;
				HidButtonActionEventArgs pressed = null;
				ManualResetEvent arrived = new ManualResetEvent(false);
				handset.ActionRequested += delegate(object sender, HidButtonActionEventArgs args) { pressed = args; arrived.Set(); };

				File.WriteAllText(buttons, "11:32\n");
				Assert.True(arrived.WaitOne(10000));
				Assert.Equal(HidButtonAction.Answer_Hangup, pressed.action);
				Assert.Equal("Hook Switch", pressed.button.Name);
				service.ReleaseDevice(handset);
			}
			finally
			{
				service.Shutdown();
				System.Environment.SetEnvironmentVariable("YA_HANDSET", null);
			}
		}
	}
}
