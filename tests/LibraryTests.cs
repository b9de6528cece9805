/*
 * Checks the index, XML and crypt helpers. Each XML test builds a fresh document from the shared
 * string, so edits in one test never reach another.
 */
using System.IO;
using System.Xml;
using SelraRix;
using Xunit;

namespace SelraRix.Tests
{
	public class LibraryTests
	{
		/// <summary>
		/// Three b elements: ids 1 and 2 under a, id 3 under c. The tests expect [1] to pick "two",
		/// so indexes count from zero.
		/// </summary>
		private const string XML = "<root><a><b id=\"1\">one</b><b id=\"2\">two</b></a><c><b id=\"3\">three</b></c></root>";

		private static WJWxml load()
		{
			WJWxml x = new WJWxml();
			x.read_xmlBuff(XML);
			return x;
		}

		[Fact]
		public void Index_ReadsBackByName()
		{
			WJWindex index = new WJWindex();
			index["name"] = "old";
			// A second write to the same key must replace the first value, not add another.
			index["name"] = "值";
			Assert.Equal("值", index["name"]);
		}

		[Fact]
		public void Xml_LoadsFromStringAndFile_SavesChange()
		{
			string file = Path.GetTempFileName(), saved = Path.GetTempFileName();
			load().write_xmlfile(file);
			WJWxml x = new WJWxml(file);
			Assert.Equal("two", x.get_xml("a/b[1]"));
			x.read_xmlfile(file);
			Assert.True(x.set_xml("a/b[1]", "changed"));
			x.write_xmlfile(saved);
			Assert.Equal("changed", new WJWxml().get_filexml(saved, "a/b[1]"));
		}

		[Fact]
		public void Xml_GetByPath()
		{
			WJWxml x = load();
			XmlNode c = x.NodeHandle("c");
			Assert.Equal("one", x.get_xml("a/b"));
			Assert.Equal("two", x.get_xml("a->b[1]"));
			Assert.Equal("two", x.get_xml("a/b[id=2]"));
			// No a or c prefix is given here, yet the test expects the b under c to be found.
			Assert.Equal("three", x.get_xml("b@id=3"));
			// Passing node c makes the path start from c instead of the root.
			Assert.Equal("three", x.get_xml("b", c));
			// A path that matches nothing is expected to give an empty string rather than throw.
			Assert.Equal("", x.get_xml("a/x"));
			x.read_xmlBuff("<root><多媒体><图片 属性1=\"23\" 属性2=\"40\"><阿>wrong</阿></图片><图片 属性1=\"23\" 属性2=\"43\"><阿>right</阿></图片></多媒体></root>");
			// Comma-separated conditions must all hold; both 图片 have 属性1=23, but only the second
			// has 属性2=43.
			Assert.Equal("right", x.get_xml("多媒体/图片[属性1=23,属性2=43]/阿"));
			Assert.Equal("right", x.get_xml("多媒体/图片@属性1=23,属性2=43/阿"));
		}

		[Fact]
		public void Xml_GetAttribute()
		{
			WJWxml x = load();
			XmlNode c = x.NodeHandle("c");
			Assert.Equal("2", x.get_xml("a/b[1]", "id"));
			Assert.Equal("3", x.get_xml("b", "id", c));
		}

		[Fact]
		public void Xml_Set()
		{
			WJWxml x = load();
			// The name=>value form is expected to set an attribute, which is read back through a
			// different path to the same node.
			Assert.True(x.set_xml("a/b[1]", "lang=>zh"));
			Assert.Equal("zh", x.get_xml("a/b[id=2]", "lang"));
			Assert.True(x.set_xml("c", "<i>x</i>"));
			Assert.Equal("<i>x</i>", x.get_xml("c"));
			// Each missing step (last node, first node, out-of-range index) must return false; the
			// check below confirms the document is unchanged.
			Assert.False(x.set_xml("a/x", "y"));
			Assert.False(x.set_xml("x/b", "y"));
			Assert.False(x.set_xml("a/b[5]/i", "y"));
			Assert.Equal("one", x.get_xml("a/b"));
		}

		[Fact]
		public void Xml_NodeValueArray()
		{
			WJWxml x = load();
			var values = x.get_NodeValueArray(x.NodeHandle("a/b[1]"));
			Assert.Equal("2", values["id"]);
			// Element text is expected under the key A_value, next to the attribute values.
			Assert.Equal("two", values["A_value"]);
		}

		[Fact]
		public void Crypt_RoundTripAndKnownAnswer()
		{
			string text = "加密 text";
			Assert.Equal(text, WJWcrypt.evnovex_decode(WJWcrypt.evnovex_encode(text, "key"), "key"));
			Assert.Equal(text, WJWcrypt.evnovex_decode(WJWcrypt.evnovex_encode(text)));
			// "AB" with "ab": ~0x41 ^ 'a' = 0xDF, ~0x42 ^ ('b' >> 1) = 0x8C
			Assert.Equal("34w=", WJWcrypt.evnovex_encode("AB", "ab"));
		}
	}
}
