/*
 * Carries a received message's numeric id and raw bytes to handlers. The id is boxed as object, so
 * readers convert it back.
 */
using System.Runtime.InteropServices;

namespace TelephonyProxy
{
	[ComVisible(false)]
	public class IPCMessageEventArgs
	{
		private byte[] message;
		private int msgID;
		public IPCMessageEventArgs(int id, ref byte[] msg)
		{
			message = msg;
			msgID = id;
		}
		public byte[] MessageData
		{
			get
			{
				return message;
			}
			set
			{
				message = value;
			}
		}
		public object MessageID
		{
			get
			{
				return msgID;
			}
		}
	}
}
