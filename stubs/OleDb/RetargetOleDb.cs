// Build task of the Jet stand-in (see OleDbRetarget.targets): points the references to
// System.Data.OleDb types of an assembly at the stand-in types of Stubs.dll.
using System;
using System.IO;
using System.Linq;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using Mono.Cecil;

public class RetargetOleDb : Task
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
		bool changed = false;
		using (ModuleDefinition module = ModuleDefinition.ReadModule(new MemoryStream(image), new ReaderParameters { AssemblyResolver = resolver }))
		{
			AssemblyNameReference stubs = module.AssemblyReferences.FirstOrDefault(a => a.Name == "Stubs");
			foreach (TypeReference type in module.GetTypeReferences())
			{
				if (type.Namespace != "System.Data.OleDb" || type.Scope.Name != "System.Data")
					continue;
				if (stubs == null)
				{
					stubs = new AssemblyNameReference("Stubs", new Version(0, 0, 0, 0));
					module.AssemblyReferences.Add(stubs);
				}
				type.Namespace = "Stubs.OleDb";
				type.Scope = stubs;
				changed = true;
			}
			if (!changed)
				return true;
			foreach (MemberReference member in module.GetMemberReferences())
			{
				if (member.DeclaringType.Namespace == "Stubs.OleDb" && member.Resolve() == null)
					Log.LogError("The Jet stand-in lacks {0}", member.FullName);
			}
			if (Log.HasLoggedErrors)
				return false;
			module.Write(Assembly);
		}
		Log.LogMessage(MessageImportance.Normal, "Pointed the OLE DB references of {0} at Stubs.dll", Assembly);
		return true;
	}
}
