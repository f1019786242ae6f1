using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Xunit;

// Mono's loader can crash when test classes load the client's assemblies on parallel threads
// (a segfault in mono_assembly_load_reference), so the classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace YA.Tests
{
	internal static class TestRun
	{
		/// <summary>
		/// Unloads an application domain a client ran in. Xlib keeps one error handler for the whole process;
		/// Mono's Windows Forms in that domain set theirs, which goes with the domain, so this domain's own
		/// is set again first: the next X error would otherwise call into freed code.
		/// </summary>
		internal static void Unload(AppDomain domain)
		{
			Type x11 = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUIX11");
			if (x11 != null)
			{
				RuntimeHelpers.RunClassConstructor(typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUI").TypeHandle);
				BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static;
				x11.GetMethod("XSetErrorHandler", flags).Invoke(null, new object[] { x11.GetField("ErrorHandler", flags).GetValue(null) });
			}
			AppDomain.Unload(domain);
		}
	}
}
