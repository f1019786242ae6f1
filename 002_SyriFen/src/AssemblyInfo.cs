using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
#if DEBUG
[assembly: AssemblyTitle("ClientCoreDEBUG.dll")]
[assembly: AssemblyProduct("ClientCoreDEBUG.dll")]
#else
[assembly: AssemblyTitle("ClientCore.dll")]
[assembly: AssemblyProduct("ClientCore.dll")]
#endif
