// Stand-in web site for the tests and the example, not part of SelraRix: an HttpListener on 127.0.0.1 only,
// answering every request with the request itself (method, path and query, Cookie, Content-Type, body);
// the cookie n counts a client's requests.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace SelraRix.Stubs
{
	public class WebServer
	{
		private HttpListener listener = new HttpListener();

		public static string FreePrefix() //http://127.0.0.1:空闲端口/
		{
			TcpListener tcp = new TcpListener(IPAddress.Loopback, 0);
			tcp.Start();
			int port = ((IPEndPoint)tcp.LocalEndpoint).Port;
			tcp.Stop();
			return "http://127.0.0.1:" + port + "/";
		}

		public WebServer(string prefix) //http://127.0.0.1:PORT/
		{
			if (!prefix.StartsWith("http://127.0.0.1:"))
				throw new ArgumentException("127.0.0.1 only");
			listener.Prefixes.Add(prefix);
			listener.Start();
			Task.Run(serve);
		}

		private void serve()
		{
			while (true)
			{
				HttpListenerContext ctx;
				try { ctx = listener.GetContext(); } catch { return; }
				HttpListenerRequest req = ctx.Request;
				string body = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd();
				Cookie n = req.Cookies["n"];
				ctx.Response.SetCookie(new Cookie("n", (n == null ? 1 : int.Parse(n.Value) + 1).ToString()));
				byte[] answer = Encoding.UTF8.GetBytes(req.HttpMethod + " " + req.RawUrl + "\nCookie: " + req.Headers["Cookie"]
					+ "\nContent-Type: " + req.ContentType + "\n\n" + body);
				ctx.Response.OutputStream.Write(answer, 0, answer.Length);
				ctx.Response.Close();
			}
		}

		public void Stop()
		{
			listener.Close();
		}
	}
}
