/*
 * Forces a garbage collection and then asks Windows to trim the current process's working set
 * through a kernel32 call.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace SyriFen.Utilities {

	/// <summary>
	/// Defines garbage collection Tools
	/// </summary>
	public sealed class GCTools {

		// Private nested class for encapsulating native methods
		private class NativeMethods {
			/// <summary>
			/// Passing -1 for both the minimum and the maximum asks the system to remove as many
			/// pages as possible from the working set; the returned bool is ignored by the caller.
			/// </summary>
			[System.Runtime.InteropServices.DllImportAttribute(
			 "kernel32.dll")]
			public static extern bool SetProcessWorkingSetSize(
				IntPtr proc, int min, int max);

			private NativeMethods() {}
		}

		private GCTools() {}
		
		/// <summary>
		/// Forces the System to collect garbage and reduce the working set size
		/// </summary>
		public static void EmptyProcessWorkingSetSize() {
			// Ask the GC to take out the garbage
			GC.Collect();

			// From within using block for guaranteed disposal
			using(Process p = Process.GetCurrentProcess()) {
				// Pass the process handle to the API call
				NativeMethods.SetProcessWorkingSetSize(
					p.Handle, -1, -1);
			}
		}
	}
}
