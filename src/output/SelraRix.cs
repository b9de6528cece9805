/*
 * Loads, queries and edits XML through path strings, applies a reversible byte transform carried
 * as Base64 text, and sends HTTP GET, POST and multipart upload requests. WJWxml keeps one
 * XmlDocument plus a public cursor, NOWnode: NodeHandle splits a path into steps and
 * NodeHandle_sub moves the cursor one step at a time, so each public lookup first resets the
 * cursor to the root or to a given node. WJWweb passes one CookieContainer to every request it
 * makes, so cookies from one response go with its later requests. WJWcrypt encodes and decodes
 * with the same routine, core_com.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Xml;
using System.Text;
using System.Text.RegularExpressions;
using System.Net;

namespace SelraRix
{
	/// <summary>
	/// String-keyed table over a Hashtable; reading a key that was never set fails, because the
	/// Hashtable gives null and ToString is then called on it.
	/// </summary>
	public class WJWindex
	{
		private Hashtable name = new Hashtable();

		public string this[string index] {
            get {
				return name[index].ToString();
			}
			set {
				name[index] = value;
			}
		}
	}

	public class WJWxml
	{
		private XmlDocument XMLfile;
		/// <summary>
		/// Search cursor: NodeHandle_sub moves it to each node it finds, so after a lookup it
		/// points at the last node reached.
		/// </summary>
		public  XmlElement NOWnode;

        private string fileName = null; //文件名
		#region WJWxml封装类

		/// <summary>
		/// NOWnode stays null until read_xmlfile or read_xmlBuff loads a document.
		/// </summary>
		public WJWxml() //new函数
		{
		
			XMLfile = new XmlDocument();
		}


		public WJWxml(string xml_file) //new函数，初始化的时候读取文件
		{
			fileName = xml_file;
			XMLfile = new XmlDocument();
			XMLfile.Load(xml_file);
			NOWnode=XMLfile.DocumentElement;
		}

		public void read_xmlfile(string xml_file)
		{
			fileName = xml_file;
			XMLfile.Load(xml_file);
			NOWnode=XMLfile.DocumentElement;
		}
		public void read_xmlBuff(string buff)
		{
			fileName = null;
			XMLfile.LoadXml(buff);
            NOWnode = XMLfile.DocumentElement;
        }

		public void write_xmlfile(string pathFile)
		{
			XMLfile.Save(pathFile);
		}

		/// <summary>
		/// Any failure returns "", including a missing path, since a null node then fails inside
		/// getNodeValue.
		/// </summary>
		public string get_xml(string path_attr) //路径，/树/
		{
			try {
				NOWnode = XMLfile.DocumentElement;
				XmlNode temp_node = NodeHandle(path_attr);

				return getNodeValue(temp_node);
			} catch {
				return "";
			}
		}
		public string get_xml(string path_attr,XmlNode now_hd) //路径，/树/，开始节点
		{
			try {
				// A start node that is not an element fails the cast, and the caller gets "".
				NOWnode = (XmlElement)now_hd;
				XmlNode temp_node = NodeHandle(path_attr);

				return getNodeValue(temp_node);
			} catch {
				return "";
			}
		}

		/// <summary>
		/// Replaces the loaded document; with no try block, a missing path throws instead of
		/// returning "".
		/// </summary>
		public string get_filexml(string path_file_name,string path_attr)//文件名，/树/(多媒体/图片[属性1=23,属性2=43]/阿)
		{
            fileName = null;
			XMLfile.Load(path_file_name);
            NOWnode = XMLfile.DocumentElement;
			XmlNode temp_node = NodeHandle(path_attr);
			
			return getNodeValue(temp_node);
		}

		//为特殊标记添加的
		public string get_xml(string path_attr,string flag) //获得指定节点属性
		{
			// No try block here; GetAttribute returns "" for an absent attribute, but a missing
			// path throws.
			NOWnode = XMLfile.DocumentElement;
			XmlNode temp_node = NodeHandle(path_attr);

			return ((XmlElement)temp_node).GetAttribute(flag);
		}
		public string get_xml(string path_attr,string flag,XmlNode now_hd) //路径，/树/，开始节点
		{
			NOWnode = (XmlElement)now_hd;
			XmlNode temp_node = NodeHandle(path_attr);

			return ((XmlElement)temp_node).GetAttribute(flag);
		}


		//单纯的节点处理部分
		public XmlNode NodeHandle(string path_attr)
		{
			if (path_attr == "" || path_attr == "/") {
				NOWnode = XMLfile.DocumentElement;
				return NOWnode;
			}
			string tag_name="";
			string attr_str="";
			Match m;

			XmlNode tempNode = null;
			// "/", "->" and "." all act as separators, so "a/b->c" and "a.b.c" become the same
			// three steps.
			path_attr = path_attr.Replace("/", ".");
			path_attr = path_attr.Replace("->", ".");
            string[] path_arr = path_attr.Split('.');

			for(int i=0; i<path_arr.Length; ++i) //多媒体/图片[属性1=23,属性2=43]/阿
			{
				// Group 1 is the tag, group 2 follows "@" and group 3 sits inside brackets;
				// "img[w=23,h=43]" gives tag "img" and attributes "w=23,h=43", and "item@2" gives
				// tag "item" and "2".
				m = Regex.Match( path_arr[i] , @"(.*?)(?:$|(?:$|@(.*))|\[(.*?)\])");
				tag_name = m.Groups[1].ToString().Trim();
				attr_str = m.Groups[2].ToString().Trim();
				if (attr_str == "")
					attr_str = m.Groups[3].ToString();

				// Each step searches all descendants of the cursor, not only its direct children,
				// so a step can skip levels.
				tempNode = NodeHandle_sub(tag_name , attr_str);
				// A failed step stops the walk, and the cursor keeps the last node found or the
				// null set by NodeHandle_sub.
				if (tempNode == null) //中间的节点不存在
					return null;
			}
			return tempNode;
		}

		public XmlNode NodeHandle_sub(string tag_name,string attr_str)
		{
			int attr_num = 0;
			if(attr_str == "") attr_num = 0;
			
			try
			{
				// A numeric selector is a zero-based index over matching descendants, so "b[2]"
				// picks the third "b". An out-of-range index makes the list return null, which
				// leaves the cursor null. A non-numeric or empty selector fails Parse and falls
				// through to attribute matching.
				attr_num = Int32.Parse(attr_str); 
				XmlNodeList tempCardList = NOWnode.GetElementsByTagName(tag_name);
				
				NOWnode = (XmlElement)tempCardList[attr_num];
				return NOWnode;
			}
			catch{}
			
			// Each "name=value" pair must equal the element's attribute; with no pairs, mc.Count
			// is 0, so the first element with the tag matches.
			MatchCollection mc = Regex.Matches(attr_str,@"([^,]*?)=([^,]*)"); //属性1=23,属性2=43
			XmlNodeList tempCardList2 = NOWnode.GetElementsByTagName(tag_name);

			foreach (XmlNode tempNode in tempCardList2)
			{
				int ok_num = 0;
				foreach (Match m in mc)
					if (((XmlElement)tempNode).GetAttribute(m.Groups[1].ToString().Trim())==m.Groups[2].ToString().Trim())
						++ok_num;
				// Elements are tried in document order and the first one that meets every pair
				// wins; if none does, the result is null and the cursor is left as it was.
				if (ok_num == mc.Count)
				{
					NOWnode = (XmlElement)tempNode;
					return NOWnode;				
				}
			}
			return null;
		}

		/// <summary>
		/// Returns false only when the path is not found; a value in the form "name=&gt;value",
		/// such as "color=&gt;red", sets an attribute, and any other value replaces the node's
		/// content.
		/// </summary>
		public bool set_xml(string path_attr,string set_str) //包含是否成功，忽略搜索不成功的过程
		{
			string attr_name="";
			string attr_value="";
			NOWnode=XMLfile.DocumentElement;
			XmlNode tempnode= NodeHandle(path_attr) ;
			if (tempnode==null)
				return false;

            Match m = Regex.Match(set_str, @"(.*?)=>(?:(.*))");
			if (m.Length>0)
			{
				attr_name=m.Groups[1].ToString().Trim(); 
				attr_value=m.Groups[2].ToString().Trim();
				((XmlElement)tempnode).SetAttribute(attr_name,attr_value);
			}
			else
			{
				// For elements the value is parsed as markup, so text that is not well-formed XML
				// throws.
				if (tempnode is XmlElement)
					tempnode.InnerXml=set_str;
				else if (tempnode is XmlNode)
					tempnode.InnerText=set_str;
				else if (tempnode is XmlText)
					((XmlText)(tempnode)).Value = set_str;
			}

			return true;
		}

		/// <summary>
		/// The first child decides the result: a text or CDATA child gives only that child's value,
		/// an element child gives the inner markup, and a node with no children gives null.
		/// </summary>
		public string getNodeValue(XmlNode node) //获取节点数据
		{
			XmlNode firstChild = node.FirstChild;
			string v = null;
			if ( firstChild is XmlText ) {
				v = firstChild.Value;
			} else if ( firstChild is XmlCDataSection ) {
				v = firstChild.Value;
			} else if ( firstChild is XmlElement ) {
				v = node.InnerXml;
			} else if ( firstChild is XmlNode ) {
				v = node.InnerText;
			}
			return v;
		}

		/// <summary>
		/// Puts each attribute under its own name, plus the content under "A_value", which
		/// overwrites any attribute with that name.
		/// </summary>
		public NameValueCollection get_NodeValueArray(XmlNode node)//获得一个集合的节点属性数据
		{
			NameValueCollection MyCollection = new NameValueCollection();
			XmlAttributeCollection attrCol = node.Attributes;
			
			foreach (XmlAttribute attr in attrCol)
			{
				MyCollection[attr.Name]=attr.Value;
			}

			//加上数据内容A_value
			if (node is XmlElement)
				MyCollection["A_value"] = node.InnerXml;
			else if (node is XmlNode) //XmlText也是默认继承自XmlNode
				MyCollection["A_value"] = node.InnerText;
			else if (node is XmlText)
				MyCollection["A_value"] = ((XmlText)(node)).Value;

			return MyCollection;
		}
		#endregion
	}
	
	public class WJWcrypt
	{
		#region 简易异或加密
		//简易异或加密
		public static byte[] core_com(byte[] data,byte[] pass,int magicnb)
		{
			int len = pass.Length;
			int data_len = data.Length;
			magicnb %= 8;
			
			for (int i=0; i < data_len; ++i)
			{
				// The key is read backwards from the end of the data; with 3 data bytes, a 2-byte
				// key and magicnb 4, bytes 0, 1 and 2 use key index 1, 0 and 1, shifted right by
				// 0, 1 and 2 bits.
				byte pass_c = pass[(data_len-i) % len];

				// The pass must not be empty, and magicnb must not be a multiple of 8, or the
				// modulo divides by zero.
				byte nb = (byte)(pass_c >> (i%magicnb));
				byte no = (byte)(~data[i]);
				
				// Mask bits depend only on the key and the positions, so running the routine twice
				// on the same data restores it; it also changes the given array in place.
				data[i] = (byte) (nb ^ no);
			}

			return data;
		}


		public static string evnovex_encode(string str,string pass)
		{
			byte[] l_str = Encoding.Default.GetBytes(str);
			byte[] l_pass = Encoding.Default.GetBytes(pass);

			l_str = core_com(l_str,l_pass,4);
			
			return Convert.ToBase64String(l_str);
		}

		public static string evnovex_encode(string str)
		{
			byte[] l_str = Encoding.Default.GetBytes(str);
			byte[] l_pass = Encoding.Default.GetBytes("DEFAULT_KEY_PLACEHOLDER");

			l_str = core_com(l_str,l_pass,4);
			
			return Convert.ToBase64String(l_str);
		}
		
		public static string evnovex_decode(string str,string pass)
		{
			byte[] l_str = Convert.FromBase64String(str);
			byte[] l_pass = Encoding.Default.GetBytes(pass);

			l_str = core_com(l_str,l_pass,4);
			
			return Encoding.Default.GetString(l_str);
		}

		public static string evnovex_decode(string str)
		{
			byte[] l_str = Convert.FromBase64String(str);
			byte[] l_pass = Encoding.Default.GetBytes("DEFAULT_KEY_PLACEHOLDER");

			l_str = core_com(l_str,l_pass,4);
			
			return Encoding.Default.GetString(l_str);
		}
		#endregion
	}

	public class WJWweb
	{
		private HttpWebRequest request;
		private HttpWebResponse response;
		/// <summary>
		/// One container shared by all requests keeps session cookies between calls.
		/// </summary>
		private CookieContainer cc;

		public WJWweb()
		{
			cc = new CookieContainer();
		}
		
		public string getWebTxt(string uri,string data)  //  全部使用UTF-8
		{
			// 这里要转换编码
			string web = "";

			// A null or empty uri returns "" without sending anything.
			if (uri == "" || uri == null)
				return "";
			
			//从GB2312到UTF8的编码转换
			byte[] tempd = Encoding.Default.GetBytes(data);
			tempd = Encoding.Convert(Encoding.Default,Encoding.UTF8,tempd); 
			data = Encoding.UTF8.GetString(tempd); 

			request = (HttpWebRequest)WebRequest.Create(uri);
			request.ContentType = "application/x-www-form-urlencoded";
			request.CookieContainer = cc;
			
			request.Method = "GET";
			// Empty data sends a GET; otherwise a POST whose ContentLength is the UTF-8 byte count
			// of the data.
			if (tempd.Length !=0)
			{
				request.Method = "POST";
				
				request.ContentLength = tempd.Length;
				// StreamWriter writes UTF-8 without a preamble by default, so the bytes it writes
				// match the ContentLength set above.
				StreamWriter sw = new StreamWriter(request.GetRequestStream());
				sw.Write(data);
				sw.Flush();
			}

			response = (HttpWebResponse)request.GetResponse();
			// The body is decoded as UTF-8 whatever charset the server declares.
			web = new StreamReader(response.GetResponseStream(),System.Text.Encoding.UTF8).ReadToEnd();
			response.Close();

			return web;
		}

		public string UploadFile(string url,string uploadfile,string data)
		{
			string fileFormName="Filedata";
			string contenttype="application/octet-stream";
			// Non-empty data is appended to the url as a query string.
			if (data != "" && data != null)
			{
				data = "?"+data;
			}
			//用POST的方式传文件过去

			Uri httpurl=new Uri(url+data);

			string boundary="----------" + DateTime.Now.Ticks.ToString("x");
			HttpWebRequest httpReq=(HttpWebRequest)WebRequest.Create(httpurl);
			httpReq.CookieContainer = cc;
			httpReq.ContentType="multipart/form-data; boundary="+boundary;
			httpReq.Method="POST";
			
			StringBuilder sb = new StringBuilder();
			sb.Append("--");
			sb.Append(boundary);
			sb.Append("\r\n");
			sb.Append("Content-Disposition: form-data; name=\"");
			sb.Append(fileFormName);
			sb.Append("\"; filename=\"");
			sb.Append(Path.GetFileName(uploadfile));
			sb.Append("\"");
			sb.Append("\r\n");
			sb.Append("Content-Type: ");
			sb.Append(contenttype);
			sb.Append("\r\n");
			sb.Append("\r\n");
			string strPostHeader = sb.ToString();
			byte[] postHeaderBytes=Encoding.UTF8.GetBytes(strPostHeader);
			
			byte[] boundaryBytes=Encoding.ASCII.GetBytes("\r\n--"+boundary+"--\r\n");
			FileStream fileStream = new FileStream(uploadfile,FileMode.Open,FileAccess.Read);

			// ContentLength must equal exactly the header, file and trailer bytes written below.
			long length = postHeaderBytes.Length + fileStream.Length + boundaryBytes.Length;

			httpReq.ContentLength = length;
			Stream requestStream = httpReq.GetRequestStream();
			
			requestStream.Write(postHeaderBytes,0,postHeaderBytes.Length);
			// A zero-length file gives a zero-length buffer, so Read returns 0 at once and only
			// the header and trailer are sent.
			byte[] buffer = new Byte[Math.Min(4096, (int)fileStream.Length)];
			int bytesRead = 0;
			while((bytesRead=fileStream.Read(buffer,0,buffer.Length))!=0)
				requestStream.Write(buffer,0,bytesRead);
			fileStream.Close();

			requestStream.Write(boundaryBytes,0,boundaryBytes.Length);
			requestStream.Close();
			
			WebResponse webRespon = httpReq.GetResponse();

			Stream s = webRespon.GetResponseStream();
			StreamReader sr = new StreamReader(s);
      
			string allText= sr.ReadToEnd();
			sr.Close();
			webRespon.Close();

			return allText;
		}
	}
}
