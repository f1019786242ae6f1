using System;
using System.IO;
using System.Collections;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;

namespace SyriFen.Utilities {

	/// <summary>
	/// Class that load/saves a class
	/// </summary>
	public sealed class DataPersister {

		class CustomBinder:SerializationBinder {
			public override Type BindToType(
				string assemblyName, string typeName) {
				return DataPersister.BindToType(assemblyName, typeName);
			}
		}
	
		private class TypeMap {
			public string SourceTypeName;
			public string TargetTypeName;
			public bool OneToOne;
		}

		private class AssemblyMap {
			public string SourceAssemblyName;
			public string TargetAssemblyName;
			public ArrayList TypeMaps = new ArrayList();
		}

		static Hashtable AssemblyMaps = new Hashtable();
	
		private DataPersister() {}

		private static string GetWeakAssemblyName(string assemblyName) {
			string[] parts = assemblyName.Split(new char[] {','});
			return parts[0];
		}

		private static Type BindToType(
			string assemblyName,
			string typeName) {

			string original = assemblyName;

			// do a mapping?
			AssemblyMap map =
				(AssemblyMap)AssemblyMaps[GetWeakAssemblyName(assemblyName)];

			if(map != null) {
				if(map.TargetAssemblyName != null) {
					assemblyName = map.TargetAssemblyName;
				}

				foreach(TypeMap typeMap in map.TypeMaps) {

					if(typeMap.OneToOne) {
						if(typeName == typeMap.SourceTypeName) {
							typeName = typeMap.TargetTypeName;
							assemblyName = map.TargetAssemblyName;
							break;
						}
						else {
							assemblyName = original;
						}
					}
					else {
						Match match = Regex.Match(
							typeName, typeMap.SourceTypeName);
						if(match.Success &&	match.Groups.Count > 1) {
							string className = 
								match.Groups[1].Value;
							typeName = 
								String.Format(typeMap.TargetTypeName,
								className);
						}
					}
				}
			}

			Assembly ass = AppDomain.CurrentDomain.Load(assemblyName);
			System.Type type = ass.GetType(typeName, true);
			if(!IsDataType(type)) {
				throw new SerializationException(typeName);
			}
			return type;
		}

		/// <summary>
		/// The types a data file may hold: the program's own, from its folder, and the framework's
		/// plain values, drawing values and collections of them, as the client's settings hold.
		/// </summary>
		private static bool IsDataType(Type type) {
			if(type.IsArray) {
				return IsDataType(type.GetElementType());
			}
			if(type.IsGenericType) {
				foreach(Type argument in type.GetGenericArguments()) {
					if(!IsDataType(argument)) {
						return false;
					}
				}
			}
			if(type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
				|| type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid)) {
				return true;
			}
			if(type.Namespace == "System.Collections" || type.Namespace == "System.Collections.Generic"
				|| type.Namespace == "System.Collections.Specialized" || type.Namespace == "System.Drawing") {
				return true;
			}
			return Path.GetFullPath(Path.GetDirectoryName(type.Assembly.Location)).TrimEnd(Path.DirectorySeparatorChar)
				== Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory).TrimEnd(Path.DirectorySeparatorChar);
		}

		/// <summary>
		/// Adds a type mapping so that 
		/// obsolete class definitions can be renamed
		/// upon load.
		/// </summary>
		/// <param name="source">The source of the mapping</param>
		/// <param name="target">The new name</param>
		public static void AddAssemblyMap(string source, string target) {
			AssemblyMap map = (AssemblyMap)AssemblyMaps[source];
			if(map == null) {
				map = new AssemblyMap();
				map.SourceAssemblyName = source;
				AssemblyMaps.Add(source, map);
			}
			map.TargetAssemblyName = target;
		}

		public static void AddTypeMap(
			string assembly, string source,
			string target, bool oneToOne) {

			AssemblyMap map = 
				(AssemblyMap)AssemblyMaps[assembly];
			if(map == null) {
				map = new AssemblyMap();
				map.SourceAssemblyName = assembly;
				map.TargetAssemblyName = assembly;
				AssemblyMaps.Add(assembly, map);
			}
			TypeMap typeMap = new TypeMap();
			typeMap.SourceTypeName = source;
			typeMap.TargetTypeName = target;
			typeMap.OneToOne = oneToOne;
			map.TypeMaps.Add(typeMap);
		}
		public static void AddTypeMap(
			string assembly, string source, string target) {
			AddTypeMap(assembly, source, target, false);
		}

		/// <summary>
		/// Loads an object
		/// </summary>
		/// <param name="fileName">The file to load from</param>
		/// <returns>The object or null</returns>
		public static object Load(string fileName) {
			Stream stream = null;
			try {
				if(File.Exists(fileName)) {
				
					stream = new FileStream(
						fileName, FileMode.Open, FileAccess.Read);

					IFormatter formatter = new SoapFormatter();

					formatter.Binder = new CustomBinder();
					
					return formatter.Deserialize(stream);

				}
				else {
					return null;
				}
			}
			catch {
				return null;
			}
			finally {
				if(stream != null) {
					stream.Close();
				}
			}
		}

		/// <summary>
		/// Save an object
		/// </summary>
		/// <param name="fileName">The file to save to</param>
		/// <param name="data">The object to save</param>
		public static void Save(string fileName, object data) {

			// get the path portion of the filename
			if(!Directory.Exists(Path.GetDirectoryName(fileName))) {
				Directory.CreateDirectory(Path.GetDirectoryName(fileName));
			}
			string tempFileName = fileName + ".tmp";

			Stream stream = new FileStream(
				tempFileName, FileMode.Create, FileAccess.Write);

			try {
			
				IFormatter formatter = new SoapFormatter();
				formatter.Serialize(stream, data);
			}
			finally {
				stream.Close();
			}

			// Now delete the old file
			if(File.Exists(fileName)) {
				try {
				File.Delete(fileName);
				}
				catch(UnauthorizedAccessException) {
					File.SetAttributes(fileName, File.GetAttributes(fileName) & ~FileAttributes.ReadOnly);
					File.Delete(fileName);
				}
			}
		
			// Rename the tmp file to the target file
			   
			File.Move(tempFileName, fileName);
		}
	}

}
