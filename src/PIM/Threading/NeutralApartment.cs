/*
 * Runs each handler directly and synchronously on the calling thread, with no dedicated thread to
 * start or shut down.
 */
using System;

namespace SyriFen.PIM.Threading
{
	public class NeutralApartment : IApartment
	{
		public void Invoke(SimpleHandler handler)
		{
			if (handler == null)
				throw new ArgumentNullException("handler");
			handler();
		}

		public void Close()
		{
		}
	}

	public class NeutralApartmentModel : IApartmentModel
	{
		public IApartment Create(string name)
		{
			return new NeutralApartment();
		}
	}
}
