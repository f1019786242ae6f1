// Stand-in for the error-report server: receives the reports the client posts (ErrorReporter: a
// multipart form with the error, the system, the product and the log file) at
// http://<this machine>:<port>/ErrorReport/ and keeps each one as it was sent, in a file of its own
// in the folder ErrorReports beside this program.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace Stubs.YALoginServer
{
	public static class ErrorReportReceiver
	{
		public static void Start(int port)
		{
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://+:" + port + "/ErrorReport/");
			listener.Start();
			new Thread(delegate() { Receive(listener); }) { IsBackground = true }.Start();
			Console.WriteLine("Error reports are received at http://<this machine>:" + port + "/ErrorReport/");
		}

		private static void Receive(HttpListener listener)
		{
			string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ErrorReports");
			Directory.CreateDirectory(folder);
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				string file = Path.Combine(folder, "report-" + DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + ".txt");
				try
				{
					using (FileStream output = File.Create(file))
					{
						context.Request.InputStream.CopyTo(output);
					}
					Console.WriteLine("Error report kept in " + file);
					byte[] reply = Encoding.UTF8.GetBytes("Report received.");
					context.Response.OutputStream.Write(reply, 0, reply.Length);
					context.Response.Close();
				}
				catch (Exception e) when (e is IOException || e is HttpListenerException)
				{
					// A sender gone before the answer (a client ended while it posted) loses only its
					// own report; the exception, unhandled on this thread, ended the whole server.
					Console.WriteLine("Error report " + file + " broken off: " + e.Message);
				}
			}
		}
	}
}
