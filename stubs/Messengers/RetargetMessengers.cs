// Build task of the messenger stand-in (see MessengersRetarget.targets): replaces each "new X()" of a
// COM class X of Communicator or Live Messenger by a call of Stubs.Messengers.MessengerBridge.Create
// with X's coclass interface (the interface whose CoClass attribute names X), cast to that interface,
// and the Marshal.ReleaseComObject calls of the messenger classes (namespace SyriFen.MSN) by
// MessengerBridge.ReleaseComObject. Another stand-in of COM classes names its own Classes, Bridge and
// ReleaseNamespaces (see stubs/WAVEAndSoftphoneLib/WaveRetarget.targets).
using System.IO;
using System.Linq;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using Mono.Cecil;
using Mono.Cecil.Cil;

public class RetargetMessengers : Task
{
	private string[] classes = { "CommunicatorAPI.MessengerClass", "CommunicatorAPI.MessengerNativeClass", "MSNMessenger.MessengerClass" };
	private string bridgeName = "Stubs.Messengers.MessengerBridge";
	private string[] releaseNamespaces = { "SyriFen.MSN" };

	public string[] Classes { get { return classes; } set { classes = value; } }

	public string Bridge { get { return bridgeName; } set { bridgeName = value; } }

	public string[] ReleaseNamespaces { get { return releaseNamespaces; } set { releaseNamespaces = value; } }

	[Required]
	public string Assembly { get; set; }

	[Required]
	public string[] SearchDirectories { get; set; }

	public override bool Execute()
	{
		DefaultAssemblyResolver resolver = new DefaultAssemblyResolver();
		foreach (string directory in SearchDirectories)
			resolver.AddSearchDirectory(directory);
		byte[] image = File.ReadAllBytes(Assembly);
		int replaced = 0;
		using (ModuleDefinition module = ModuleDefinition.ReadModule(new MemoryStream(image), new ReaderParameters { AssemblyResolver = resolver }))
		{
			var coclassInterfaces = module.Types.Where(t => t.IsInterface).SelectMany(t => t.CustomAttributes
				.Where(a => a.AttributeType.FullName == "System.Runtime.InteropServices.CoClassAttribute" && classes.Contains(((TypeReference)a.ConstructorArguments[0].Value).FullName))
				.Select(a => new { Class = ((TypeReference)a.ConstructorArguments[0].Value).FullName, Interface = t })).ToDictionary(c => c.Class, c => c.Interface);
			if (coclassInterfaces.Count == 0)
				return true;
			AssemblyDefinition stubs = resolver.Resolve(module.AssemblyReferences.First(a => a.Name == "Stubs"));
			TypeDefinition bridge = stubs.MainModule.GetType(bridgeName);
			MethodReference create = module.ImportReference(bridge.Methods.First(m => m.Name == "Create"));
			MethodReference release = module.ImportReference(bridge.Methods.First(m => m.Name == "ReleaseComObject"));
			foreach (MethodDefinition method in module.Types.SelectMany(t => new[] { t }.Concat(t.NestedTypes)).SelectMany(t => t.Methods).Where(m => m.HasBody))
			{
				ILProcessor il = method.Body.GetILProcessor();
				foreach (Instruction instruction in method.Body.Instructions.ToList())
				{
					MethodReference target = instruction.Operand as MethodReference;
					TypeDefinition coclassInterface;
					if (instruction.OpCode == OpCodes.Call && target != null && target.FullName == "System.Int32 System.Runtime.InteropServices.Marshal::ReleaseComObject(System.Object)" && releaseNamespaces.Contains((method.DeclaringType.DeclaringType ?? method.DeclaringType).Namespace))
					{
						instruction.Operand = release;
						replaced++;
						continue;
					}
					if (instruction.OpCode != OpCodes.Newobj || target == null || !coclassInterfaces.TryGetValue(target.DeclaringType.FullName, out coclassInterface))
						continue;
					// The newobj itself becomes the ldtoken, so a branch or handler that starts at it starts the new sequence.
					instruction.OpCode = OpCodes.Ldtoken;
					instruction.Operand = coclassInterface;
					il.InsertAfter(instruction, il.Create(OpCodes.Castclass, coclassInterface));
					il.InsertAfter(instruction, il.Create(OpCodes.Call, create));
					replaced++;
				}
			}
			if (replaced == 0)
				return true;
			module.Write(Assembly);
		}
		Log.LogMessage(MessageImportance.Normal, "Pointed {0} creations and releases of {1} in {2} at {3}", replaced, string.Join(", ", classes), Assembly, bridgeName);
		return true;
	}
}
