using System;
using System.Runtime.Serialization;

namespace SyriFen.YA3.Licensing
{
	/// <summary>
	/// Summary description for Authorization.
	/// </summary>
	[Serializable]
	public class Authorization : IAuthorization, ISerializable
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public Authorization( SyriFen.Licensing.ILicense clientLicense, SyriFen.Licensing.ILicense serverLicense )
		{
			// Neither license is checked here, so either may be null and is stored as given.
			this.clientLicense = clientLicense;
			this.serverLicense = serverLicense;
		}
		#region IAuthorization Members
		/// <summary>
		/// Gets the client license in this authorization instance.
		/// </summary>
		public SyriFen.Licensing.ILicense ClientLicense
		{
			get
			{
				return clientLicense;
			}
		}
		/// <summary>
		/// Gets the server license of this authorization instance.
		/// </summary>
		public SyriFen.Licensing.ILicense ServerLicense
		{
			get
			{
				return serverLicense;
			}
		}
		#endregion

		#region ISerializable Members

		/// <summary>
		/// Comes into play when remoting via .net Type is invoked.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// These key names must match the ones read back in the protected constructor below;
			// renaming either side breaks deserialization of an Authorization sent over remoting.
			info.AddValue( "clientLicense", clientLicense );
			info.AddValue( "serverLicense", serverLicense );
		}

		protected Authorization( SerializationInfo info, StreamingContext context )
		{
			// The serialization formatter calls this constructor when an Authorization arrives
			// over remoting. Because the fields are readonly, this is the only place they can be
			// restored.
			clientLicense = (SyriFen.Licensing.ILicense)info.GetValue( "clientLicense", typeof( SyriFen.Licensing.ILicense ) );
			serverLicense = (SyriFen.Licensing.ILicense)info.GetValue( "serverLicense", typeof( SyriFen.Licensing.ILicense ) );
		}
		#endregion

		#region Private members
		// the client license that was checked an by the server
		private readonly SyriFen.Licensing.ILicense clientLicense;
		// the license refering to the licensing server itself.
		private readonly SyriFen.Licensing.ILicense serverLicense;
		#endregion
	}
}
