/*
 * Holds an IP address and port as unparsed strings, set only by the constructor; both getters
 * return an empty string instead of null.
 */
using System;
using System.Net.Sockets;

namespace SyriFen.Library
{
	/*! \brief Stores an ip-address/port pair (mutable) */
	[Serializable()]
	public struct IPPortPair
	{
		private string ip;
		private string port;

		public IPPortPair(string ip,string port)
		{
			this.ip = ip;
			this.port = port;
		}


		public string IP
		{
			get
			{
				// A default-constructed pair leaves both fields null, so this check is what gives
				// it empty strings.
				if(ip == null)
				{
					return string.Empty;
				}
				return ip;
			}
		}

		public string Port
		{
			get
			{
				if(port == null)
				{
					return string.Empty;
				}
				return port;
			}
		}
	}
}
