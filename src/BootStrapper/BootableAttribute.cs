namespace SyriFen.BootStrapper
{
	using System;

	/// <summary>
	/// Specifies a class is bootable.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
	public class BootableAttribute : Attribute
	{
		private readonly BootableType m_type;

		/// <summary>
		/// Set only by the constructor. The one-argument constructor passes false, so loading is
		/// immediate unless a delay is asked for.
		/// </summary>
		private readonly bool lazy;

		/// <summary>
		/// Specifies a class is bootable.
		/// </summary>
		/// <param name="type"></param>
		public BootableAttribute(BootableType type) : this(type, false) { }

		/// <summary>
		/// Specifies a class is bootable along with an option to delay booting.
		/// </summary>
		/// <param name="type"></param>
		/// <param name="delay"></param>
		public BootableAttribute(BootableType type, bool delay)
		{
			this.m_type = type;

			// True defers loading until the module is first needed at run time.
			lazy = delay;
		}

		/// <summary>
		/// Specifies is the module should be loaded immediately or deferred until run-time.
		/// </summary>
		public bool Lazy
		{
			get { return lazy; }
		}

		/// <summary>
		/// Get the type of bootable.
		/// </summary>
		public BootableType Type
		{
			get { return m_type; }
		}
	}
}
