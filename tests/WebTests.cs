/*
 * Runs WJWweb against a local server on a free loopback port that echoes each request. Stopping
 * the server in finally keeps a failed assertion from leaving the listener open. The echoed
 * method, URL, cookie, content type and body let each test check exactly what was sent.
 */
using System.IO;
using SelraRix;
using SelraRix.Stubs;
using Xunit;

namespace SelraRix.Tests
{
	public class WebTests
	{
		[Fact]
		public void GetWebTxt_GetPostAndKeptCookie()
		{
			string url = WebServer.FreePrefix();
			WebServer server = new WebServer(url);
			try {
				WJWweb web = new WJWweb();
				string get = web.getWebTxt(url + "page?a=1", "");
				Assert.StartsWith("GET /page?a=1\nCookie: \n", get);
				string post = web.getWebTxt(url + "page", "name=王五&x=1");
				// The first response set cookie n=1, so seeing it here shows the same WJWweb
				// instance keeps cookies between calls.
				Assert.StartsWith("POST /page\nCookie: n=1\nContent-Type: application/x-www-form-urlencoded\n", post);
				Assert.EndsWith("\n\nname=王五&x=1", post);
				Assert.Equal("", web.getWebTxt("", ""));
			} finally {
				server.Stop();
			}
		}

		[Fact]
		public void UploadFile_SendsFiledataAndQuery()
		{
			string url = WebServer.FreePrefix();
			WebServer server = new WebServer(url);
			string file = Path.Combine(Path.GetTempPath(), "upload.txt");
			File.WriteAllText(file, "file content");
			try {
				string answer = new WJWweb().UploadFile(url + "up", file, "k=v");
				Assert.StartsWith("POST /up?k=v\n", answer);
				Assert.Contains("Content-Type: multipart/form-data; boundary=", answer);
				Assert.Contains("name=\"Filedata\"; filename=\"upload.txt\"\r\nContent-Type: application/octet-stream\r\n\r\nfile content\r\n--", answer);
				Assert.EndsWith("--\r\n", answer);
				// An exclusive open succeeds only if UploadFile has released the file.
				File.Open(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
			} finally {
				server.Stop();
			}
		}
	}
}
