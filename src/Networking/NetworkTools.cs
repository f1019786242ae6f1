using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;

namespace SyriFen.Networking
{
	/// <summary>
	/// HTTP helpers.
	/// </summary>
	public sealed class NetworkTools
	{
		private NetworkTools()
		{
		}

		/// <summary>
		/// Posts the fields and the files as a multipart/form-data request and returns the body
		/// of the server's reply.
		/// </summary>
		/// <param name="uri">Address to post to.</param>
		/// <param name="userAgent">User-Agent header of the request.</param>
		/// <param name="fields">Form fields, sent before the files.</param>
		/// <param name="files">Paths of the files to send; each goes in a part named file0, file1, ...</param>
		/// <param name="skipMissingFiles">True to leave out files that do not exist instead of failing.</param>
		public static string PostMultipart(Uri uri, string userAgent, NameValueCollection fields,
			StringCollection files, bool skipMissingFiles)
		{
			string boundary = "----------" + DateTime.Now.Ticks.ToString("x");
			byte[] newLine = Encoding.ASCII.GetBytes("\r\n");

			HttpWebRequest request = (HttpWebRequest) WebRequest.Create(uri);
			request.Method = "POST";
			request.UserAgent = userAgent;
			request.ContentType = "multipart/form-data; boundary=" + boundary;
			request.AllowWriteStreamBuffering = true;

			using (Stream body = request.GetRequestStream())
			{
				if (fields != null)
				{
					foreach (string name in fields.Keys)
					{
						string part = "--" + boundary + "\r\n" +
							"Content-Disposition: form-data; name=\"" + name + "\"\r\n\r\n" +
							fields[name] + "\r\n";
						byte[] bytes = Encoding.UTF8.GetBytes(part);
						body.Write(bytes, 0, bytes.Length);
					}
				}

				if (files != null)
				{
					int index = 0;
					foreach (string path in files)
					{
						if (skipMissingFiles && !File.Exists(path))
							continue;

						string header = "--" + boundary + "\r\n" +
							"Content-Disposition: form-data; name=\"file" + index + "\"; filename=\"" +
							Path.GetFileName(path) + "\"\r\n" +
							"Content-Type: application/octet-stream\r\n\r\n";
						byte[] bytes = Encoding.UTF8.GetBytes(header);
						body.Write(bytes, 0, bytes.Length);

						using (FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
						{
							byte[] buffer = new byte[8192];
							int read;
							while ((read = file.Read(buffer, 0, buffer.Length)) > 0)
								body.Write(buffer, 0, read);
						}
						body.Write(newLine, 0, newLine.Length);
						index++;
					}
				}

				byte[] trailer = Encoding.ASCII.GetBytes("--" + boundary + "--\r\n");
				body.Write(trailer, 0, trailer.Length);
			}

			using (WebResponse response = request.GetResponse())
			using (StreamReader reader = new StreamReader(response.GetResponseStream()))
			{
				return reader.ReadToEnd();
			}
		}
	}
}
