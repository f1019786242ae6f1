using System;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using System.Text;
using System.Threading;
using SyriFen.Library;
using SyriFen.YA3.MailslotClient;
using Xunit;

namespace YA.Tests
{
	// Requests from other programs: the dialler's mailslot and the plug-ins' WM_COPYDATA, each sent
	// by a second process to the client's own receiver in this one (through stubs/Win32).
	public class IpcTests
	{
		// The build's output folder (tests/YA.Tests/bin/Debug/../../../../out): the dialler and the plug-ins with their configs.
		private static readonly string outDir = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../out"));

		// Runs a program of the output folder under Mono, or the C# shell on a statement, and answers its output.
		private static string Run(string file, string arguments, string registry)
		{
			ProcessStartInfo start = new ProcessStartInfo(file, arguments);
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			start.WorkingDirectory = outDir;
			if (registry != null)
				start.EnvironmentVariables["MONO_REGISTRY_PATH"] = registry;
			using (Process process = Process.Start(start))
			{
				string output = process.StandardOutput.ReadToEnd();
				Assert.True(process.WaitForExit(30000));
				return output;
			}
		}

		[Fact]
		public void TheDiallerHandsItsNumberToTheClientsThirdPartyDialMailslot()
		{
			string user = WindowsIdentity.GetCurrent().Name;
			user = user.Substring(user.LastIndexOf(@"\") + 1);
			ClientCommandDispatcher dispatcher = new ClientCommandDispatcher(@"SyriFen\\ThirdPartyDialHandler\\" + user + @"\\Local");
			ManualResetEvent performed = new ManualResetEvent(false);
			dispatcher.Perform += delegate { performed.Set(); };
			string registry = Path.Combine(Path.GetTempPath(), "ya-registry-" + Guid.NewGuid());
			try
			{
				// The install check of the dialler reads what the README's command writes.
				Run("csharp", "-e 'Microsoft.Win32.Registry.SetValue(@\"HKEY_LOCAL_MACHINE\\SOFTWARE\\SyriFen Software\", \"Path\", \"/opt/SyriFen/Your Assistant 5.0\");'", registry);
				Run("mono", "YADialer.exe dialfromya:5551234", registry);

				Assert.True(performed.WaitOne(10000));
				Assert.Equal("Command: dial\r\nToken: 5551234\r\n", dispatcher.Command);
			}
			finally
			{
				dispatcher.Shutdown();
				if (Directory.Exists(registry))
					Directory.Delete(registry, true);
			}
		}

		[Fact]
		public void AMailslotAnotherHolderHasIsASecondInstance()
		{
			string name = "YA.Tests\\" + Guid.NewGuid();
			MailslotStreamServer first = new MailslotStreamServer(name);
			try
			{
				Assert.True(first.IsMailslotCreated);
				Assert.Throws<MailslotStreamServer.AppInstanceDetectedException>(() => new MailslotStreamServer(name));
			}
			finally
			{
				first.Close();
			}
		}

		[Fact]
		public void AMailslotNobodyHoldsIsNotFound()
		{
			IOException e = Assert.Throws<IOException>(() => new MailslotStreamClient("YA.Tests\\" + Guid.NewGuid()));
			Assert.Equal("Could not create mailslot. Error: 2", e.Message);
		}

		[Fact]
		public void AnotherProgramsRequestThroughSharedMemoryReachesTheServersQueue()
		{
			string name = "YA.Tests";
			SharedMem server = new SharedMem(name, 1024);
			server.InitializeServer();
			try
			{
				// The telephony service provider's side, as NHTSP's requests come: length, then the number.
				Run("csharp", "-r:./YA.exe -e 'var m = new SyriFen.Library.SharedMem(\"" + name + "\", 1024); m.InitializeClient(); m.SendToServer(new byte[] { 7, 0, 0, 0, 53, 53, 53, 49, 50, 51, 52 });'", null);

				Assert.Equal(1, server.ReceiveQueue.Count);
				Assert.Equal("5551234", Encoding.ASCII.GetString((byte[])server.ReceiveQueue.Dequeue(), 4, 7));
			}
			finally
			{
				server.Shutdown();
			}
		}

		[Fact]
		public void APluginsDialReachesTheClientsReceivingWindow()
		{
			WMCOPYDATA channel = new WMCOPYDATA("8629f55f-a454-443d-b4aa-b9e61dc31a8f");
			channel.Initialize();
			int id = -1;
			byte[] data = null;
			ManualResetEvent received = new ManualResetEvent(false);
			channel.MessageReceived += delegate(object sender, IPCMessageEventArgs e)
			{
				id = e.MessageID;
				data = e.MessageData;
				received.Set();
				return 0;
			};
			// The window stays, as the client's does (Mono cannot destroy it from another thread).
			string output = Run("csharp", "-r:./PluginProxy.dll -e 'var c = new PluginProxy.CommunicationInitiator(); System.Console.WriteLine(c.IsYARunning()); c.Dial(\"5551234\");'", null);

			Assert.Equal("True", output.Trim());
			Assert.True(received.WaitOne(10000));
			Assert.Equal(0, id);
			Assert.Equal("5551234", Encoding.ASCII.GetString(data));
		}
	}
}
