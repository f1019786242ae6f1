using System;
using System.Collections;

namespace SyriFen.BootStrapper
{
    /// <summary>
    /// Thrown when a bootable item fails to initialize; lists the items booted so far.
    /// </summary>
    public class BootManagerException : Exception
    {
        readonly ArrayList bootedServices;

        public BootManagerException(ArrayList ar, string message, Exception inner)
            : base(message, inner)
        {
            bootedServices = ar;
        }

		/// <summary>
		/// The report gives the message, then the inner exception, then one ID per line for every
		/// item booted before the failure.
		/// </summary>
		public override string ToString()
		{
			string strError = Message + Environment.NewLine;
			strError += InnerException + Environment.NewLine;

			strError += "Services successfully booted:" + Environment.NewLine;

			// Each element is cast to string, which matches the IDs that BootManager adds.
			foreach (string s in bootedServices)
			{
				strError += s + Environment.NewLine;
                }
            return strError;

		}
    }
}
