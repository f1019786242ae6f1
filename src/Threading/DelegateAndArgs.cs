using System;

namespace SyriFen.Threading
{
	/// <summary>
	/// Internal class to associate a delegate with its arguments
	/// </summary>
	internal class DelegateAndArgs
	{


		System.Delegate del;
		object[] args;

		/// <summary>
		/// The args array is stored as given and handed to the delegate unchanged when it is
		/// invoked.
		/// </summary>
		public DelegateAndArgs(System.Delegate d, params object[] args)
		{
			this.del = d;
			this.args = args;
		}

		public System.Delegate Delegate
		{
			get
			{
				return this.del;
			}
		}

		public object[] GetArgs()
		{
			return this.args;
		}
	}
}
