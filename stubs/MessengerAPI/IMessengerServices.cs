// Stand-in for MessengerAPI.IMessengerServices (Windows Messenger automation): the services the
// messenger is signed in to.
using System.Collections;
using System.Collections.Generic;

namespace MessengerAPI
{
	public class IMessengerServices : IEnumerable
	{
		private readonly List<IMessengerService> services = new List<IMessengerService>();

		public int Count
		{
			get { lock (services) return services.Count; }
		}

		public object Item(int Index)
		{
			lock (services) return services[Index];
		}

		internal void Add(IMessengerService service)
		{
			lock (services) services.Add(service);
		}

		public IEnumerator GetEnumerator()
		{
			lock (services) return services.ToArray().GetEnumerator();
		}
	}
}
