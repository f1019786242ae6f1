/*
 * Carries the result of a tunnel operation to event handlers: which TunnelOperation ran, whether
 * it succeeded, and a message. The public fields can be filled by the three-argument constructor
 * or set after the empty one.
 */
using System;
using System.Runtime.Remoting.Messaging;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Resources;

using SyriFen.Application;
using SyriFen.Framework;
using static SyriFen.Framework.App;
using SyriFen.BootStrapper;
using SyriFen.Library;
using SyriFen.MiSslTunnelLib;

namespace SyriFen.YA3
{
	public class TunnelEventArgs : EventArgs
	{
		public TunnelOperation Operation;
		public bool Success;
		public string Message;

		public TunnelEventArgs() : base() { }

		public TunnelEventArgs(TunnelOperation op, bool success, string msg) : base()
		{
			Operation = op;
			Success = success;
			Message = msg;
		}
	}
}
