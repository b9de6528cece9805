/*
 * Runs the library's XML lookup, encode and decode round trip, index store and three web calls
 * against a local server that echoes each request, printing every result. It needs three
 * arguments: an XML file, a path into it and a text.
 */
using System;
using SelraRix;
using SelraRix.Stubs;

namespace SelraRix.Example
{
	class Program
	{
		static int Main(string[] args) //xml文件，路径，文本
		{
			if (args.Length < 3) {
				Console.WriteLine("usage: dotnet run --project example -- <xml file> <path> <text>");
				return 1;
			}
			Console.WriteLine("xml:    " + new WJWxml().get_filexml(args[0], args[1]));

			string code = WJWcrypt.evnovex_encode(args[2]);
			Console.WriteLine("encode: " + code + "  decode: " + WJWcrypt.evnovex_decode(code));

			WJWindex index = new WJWindex();
			index["code"] = code;
			Console.WriteLine("index:  " + index["code"]);

			//替身网站，只在127.0.0.1
			string url = WebServer.FreePrefix();
			WebServer server = new WebServer(url);
			WJWweb web = new WJWweb();
			// The text is escaped for the query string so spaces or & stay one value; the POST
			// body below sends it unescaped.
			Console.WriteLine("\n" + web.getWebTxt(url + "get?text=" + Uri.EscapeDataString(args[2]), ""));
			Console.WriteLine("\n" + web.getWebTxt(url + "post", "text=" + args[2]));
			Console.WriteLine("\n" + web.UploadFile(url + "upload", args[0], "name=xml"));
			// Closing the listener makes its GetContext call throw, which ends the serving loop.
			server.Stop();
			return 0;
		}
	}
}
