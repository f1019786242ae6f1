using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
// The product names the user data folder (Application Data\SyriFen\YA), the one UpdateSettings fills.
#if DEBUG
[assembly: AssemblyTitle("ClientCoreDEBUG.dll")]
[assembly: AssemblyProduct("YA")]
#else
[assembly: AssemblyTitle("ClientCore.dll")]
[assembly: AssemblyProduct("YA")]
#endif
