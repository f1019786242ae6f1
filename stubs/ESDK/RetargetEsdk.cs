// Build task of the ESDK stand-in (see ESDKRetarget.targets): replaces each "new ESDK.ESDKXClass()" of
// an assembly by a call of Stubs.ESDK.ESDKControl.Create, cast to the control's interface ESDK.IESDKX.
using System.IO;
using System.Linq;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using Mono.Cecil;
using Mono.Cecil.Cil;

public class RetargetEsdk : Task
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
			TypeDefinition control = module.GetType("ESDK.IESDKX");
			if (control == null)
				return true;
			AssemblyDefinition stubs = resolver.Resolve(module.AssemblyReferences.First(a => a.Name == "Stubs"));
			MethodReference create = module.ImportReference(stubs.MainModule.GetType("Stubs.ESDK.ESDKControl").Methods.First(m => m.Name == "Create"));
			foreach (MethodDefinition method in module.Types.SelectMany(t => new[] { t }.Concat(t.NestedTypes)).SelectMany(t => t.Methods).Where(m => m.HasBody))
			{
				ILProcessor il = method.Body.GetILProcessor();
				foreach (Instruction instruction in method.Body.Instructions.ToList())
				{
					MethodReference target = instruction.Operand as MethodReference;
					if (instruction.OpCode != OpCodes.Newobj || target == null || target.DeclaringType.FullName != "ESDK.ESDKXClass")
						continue;
					instruction.OpCode = OpCodes.Call;
					instruction.Operand = create;
					il.InsertAfter(instruction, il.Create(OpCodes.Castclass, control));
					replaced++;
				}
			}
			if (replaced == 0)
				return true;
			module.Write(Assembly);
		}
		Log.LogMessage(MessageImportance.Normal, "Pointed {0} creations of ESDK.ESDKXClass in {1} at Stubs.dll", replaced, Assembly);
		return true;
	}
}
