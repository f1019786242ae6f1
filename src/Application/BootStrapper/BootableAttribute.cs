namespace SyriFen.Application.BootStrapper
{
	using System;

	/// <summary>
	/// This attribute identifies types that are Bootable
	/// Useful for code injection, so code can identify
	/// Bootable types that have this attribute.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited=true, AllowMultiple=false)]
	public sealed class BootableAttribute : Attribute
	{
		/// <summary>
		/// The type decides the list an entry joins: services boot first, by prerequisite order,
		/// and modules boot after them, by name.
		/// </summary>
		private readonly BootableType type;

		public BootableAttribute(BootableType type) 
		{
			this.type = type;
		}

		public BootableType Type
		{
			get
			{
				return type;
			}
		}
	}
}
