// Build task of the tunnel stand-in (see MiSslTunnelRetarget.targets): MiSslTunnelLib's Module methods are native
// bodies with no IL, so each call of one of them in an assembly is pointed at the method of the same
// name in Stubs.MiSslTunnel.Module (Stubs.dll).
using System.IO;
using System.Linq;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using Mono.Cecil;
using Mono.Cecil.Cil;

public class RetargetMiSslTunnel : Task
{
	[Required]
	public string Assembly { get; set; }

	[Required]
	public string[] SearchDirectories { get; set; }

	[Required]
	public string Cecil { get; set; }

	public override bool Execute()
	{
		DefaultAssemblyResolver resolver = new DefaultAssemblyResolver();
		foreach (string directory in SearchDirectories)
			resolver.AddSearchDirectory(directory);
		byte[] image = File.ReadAllBytes(Assembly);
		int replaced = 0;
		using (ModuleDefinition module = ModuleDefinition.ReadModule(new MemoryStream(image), new ReaderParameters { AssemblyResolver = resolver }))
		{
			TypeDefinition native = module.GetType("Module");
			if (native == null)
				return true;
			AssemblyDefinition stubs = resolver.Resolve(module.AssemblyReferences.First(a => a.Name == "Stubs"));
			TypeDefinition standIn = stubs.MainModule.GetType("Stubs.MiSslTunnel.Module");
			foreach (MethodDefinition method in module.Types.SelectMany(t => new[] { t }.Concat(t.NestedTypes)).SelectMany(t => t.Methods).Where(m => m.HasBody))
			{
				foreach (Instruction instruction in method.Body.Instructions)
				{
					MethodReference target = instruction.Operand as MethodReference;
					if (instruction.OpCode != OpCodes.Call || target == null || target.DeclaringType.FullName != "Module")
						continue;
					MethodDefinition replacement = standIn.Methods.FirstOrDefault(m => m.Name == target.Name);
					if (replacement == null)
					{
						Log.LogError("The tunnel stand-in has no Module.{0}, which {1} calls", target.Name, method.FullName);
						return false;
					}
					instruction.Operand = module.ImportReference(replacement);
					replaced++;
				}
			}
			if (replaced == 0)
				return true;
			module.Write(Assembly);
		}
		Log.LogMessage(MessageImportance.Normal, "Pointed {0} calls of the native tunnel library in {1} at Stubs.dll", replaced, Assembly);
		return true;
	}
}
