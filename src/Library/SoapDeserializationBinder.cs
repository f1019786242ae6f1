using System;
using System.Collections;
using System.Reflection;
using System.Runtime.Serialization;

namespace SyriFen.Library
{
	/// <summary>
	/// Maps the types listed with AddTypeToList, saved by an older build under another assembly,
	/// to the types of the same name loaded now. Other types bind as saved.
	/// </summary>
	public class SoapDeserializationBinder : SerializationBinder
	{
		private readonly Hashtable types = new Hashtable();

		/// <summary>
		/// typeName is the name inside its namespace, with nested types written Outer.Inner.
		/// </summary>
		public void AddTypeToList(string typeName, string nameSpace, string assemblyName)
		{
			string savedName = nameSpace + "." + typeName.Replace('.', '+');
			types[savedName] = assemblyName;
		}

		public override Type BindToType(string assemblyName, string typeName)
		{
			if (types.ContainsKey(typeName))
			{
				foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type type = assembly.GetType(typeName);
					if (type != null)
					{
						return type;
					}
				}
			}
			return null;
		}
	}
}
