// Stand-in for the login and licence server (YAServer/YALoginService): it answers every login with a
// refusal, as a server that holds no licence for the user does. The client then offers its own demo mode.
using System;
using SyriFen.YA3;

namespace Stubs.YALoginServer
{
	public class RefusingLoginService : MarshalByRefObject, IYALoginService2
	{
		public IYAClientProfile2 Login(IYAClientID clientID)
		{
			Console.WriteLine("Login refused for " + clientID.UserID);
			throw new ApplicationException("No license is held for user " + clientID.UserID + ".");
		}

		public override object InitializeLifetimeService()
		{
			return null;
		}
	}
}
