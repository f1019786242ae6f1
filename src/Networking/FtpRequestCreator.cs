/*
 * Acts as a factory that turns each URI into a new FtpRequest, through the IWebRequestCreate
 * interface WebRequest uses.
 */
using System;
using System.Net;

namespace SyriFen.Networking
{
	public class FtpRequestCreator : IWebRequestCreate
	{
		public FtpRequestCreator()
		{
		}

		/// <summary>
		/// Builds a fresh FtpRequest for every call, passing the uri unchanged.
		/// </summary>
		public WebRequest Create( Uri uri )
		{
			return new FtpRequest( uri );
		}
	}
}
