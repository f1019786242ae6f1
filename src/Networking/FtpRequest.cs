using System;
using System.IO;
using System.Net;

namespace SyriFen.Networking
{
	/// <summary>
	/// WebRequest for ftp: URIs, handed out by FtpRequestCreator. The transfer itself is done by
	/// the framework's FTP client.
	/// </summary>
	public class FtpRequest : WebRequest
	{
		private readonly FtpWebRequest request;

		public FtpRequest( Uri uri )
		{
			this.request = (FtpWebRequest) WebRequest.CreateDefault( uri );
		}

		public override Uri RequestUri
		{
			get { return this.request.RequestUri; }
		}

		public override string Method
		{
			get { return this.request.Method; }
			set { this.request.Method = value; }
		}

		public override ICredentials Credentials
		{
			get { return this.request.Credentials; }
			set { this.request.Credentials = value; }
		}

		public override long ContentLength
		{
			get { return this.request.ContentLength; }
			set { this.request.ContentLength = value; }
		}

		public override int Timeout
		{
			get { return this.request.Timeout; }
			set { this.request.Timeout = value; }
		}

		public override IWebProxy Proxy
		{
			get { return this.request.Proxy; }
			set { this.request.Proxy = value; }
		}

		public override Stream GetRequestStream()
		{
			return this.request.GetRequestStream();
		}

		public override WebResponse GetResponse()
		{
			return this.request.GetResponse();
		}

		public override void Abort()
		{
			this.request.Abort();
		}
	}
}
