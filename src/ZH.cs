/*
 * Runs configured SQL against a database and serves the results to ASP.NET pages and to
 * client-side select lists. ZH owns one ADO.NET connection, which it opens and closes around every
 * command, and it also holds static text and query-string helpers. ZHXml loads SQL templates and
 * lookup lists from cached XML files under the application's Xml folder. It collects their
 * @parameter names into a SqlPar and can wrap them in paging or transaction scripts. GetCacheArray
 * caches a FOR XML dump of a code table under a SqlCacheDependency and answers parent, sibling and
 * child lookups, where each level of a code adds two characters. Two handlers serve embedded
 * script files, or answer POSTs with child lists built through GetCacheArray using MultiBottom.
 */
using System;
using System.IO;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Caching;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Xml;
using System.Xml.XPath;
using System.Data;
using System.Data.Common;
using System.Configuration;
using System.Globalization;

namespace CyriRo
{
	/// <summary>
	/// 数据库,字符串,请求
	/// </summary>
	public sealed class ZH:IDisposable
	{
		/// <summary>
		/// Invariant culture is used for every format and ToLower call, so SQL text and parameter
		/// names do not change with the server's locale.
		/// </summary>
		public static readonly CultureInfo cinfo=CultureInfo.InvariantCulture;
		public static readonly IFormatProvider format=CultureInfo.InvariantCulture;
		/// <summary>
		/// The trailing separator is trimmed so that callers can append "/Xml/..." without doubling
		/// it.
		/// </summary>
		public static readonly string path=AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/','\\');
		private const string randowchars="ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
		/// <summary>
		/// Random is not thread-safe, so Randow locks on this shared instance while it draws
		/// characters.
		/// </summary>
		private static readonly Random random=new Random();
		/// <summary>
		/// One connection per instance: Read and GetScalar open it and close it around each
		/// command, so an instance runs commands one after another, and Dispose releases it.
		/// </summary>
		private DbConnection conn;

		/// <summary>
		/// Uses the connection string named "DB", the same name that CacheSql relies on through
		/// this constructor.
		/// </summary>
		public ZH():this("DB"){}
		/// <param name="name">web.config连接字符串名</param>
		public ZH(string name)
		{
			ConnectionStringSettings cs=ConfigurationManager.ConnectionStrings[name];
			// An empty provider name falls back to the SqlClient factory; the paging template
			// below uses SQL Server syntax (top, row_number).
			conn=DbProviderFactories.GetFactory(string.IsNullOrEmpty(cs.ProviderName)?"System.Data.SqlClient":cs.ProviderName).CreateConnection();
			conn.ConnectionString=cs.ConnectionString;
		}

		/// <summary>
		/// Draws n characters uniformly from the 62-character set; n of 0 gives an empty string,
		/// and a negative n throws when the array is created.
		/// </summary>
		public static string Randow(int n)
		{
			char[] c=new char[n];
			lock(random)
			{
				for(int i=0;i<n;i++)
					c[i]=randowchars[random.Next(randowchars.Length)];
			}
			return new string(c);
		}
		/// <summary>
		/// AppointLen("abcdef",4,"...") gives "abcd..."; a text no longer than length comes back
		/// unchanged, with no suffix.
		/// </summary>
		public static string AppointLen(string text,int length,string more)
		{
			return text.Length>length?text.Substring(0,length)+more:text;
		}
		public static string WipeHtml(string text)
		{
			// Strips everything from a "<" to the next ">"; a lone "<" with no closing ">" is left
			// in place.
			return Regex.Replace(text,"<[^>]*>","");
		}
		public static string ToHtml(string text)
		{
			// CRLF is first reduced to LF so a Windows line break becomes exactly one "<br />"
			// with no stray carriage return; a lone "\r" is left as it is.
			return text.Replace("\r\n","\n").Replace("\n","<br />");
		}
		/// <param name="name">QueryString</param>
		/// <param name="type">int,bool,string</param>
		public static object GetValue(string name,string type)
		{
			string value=HttpContext.Current.Request.QueryString[name];
			int i;
			bool b;
			switch(type)
			{
				case "int":
					return int.TryParse(value,NumberStyles.Integer,format,out i)?i:-1;
				case "bool":
					return bool.TryParse(value,out b)&&b;
				default:
					return value;
			}
		}
		/// <summary>
		/// false maps to "string", which falls through to the default branch and returns the raw
		/// value.
		/// </summary>
		public static object GetValue(string name,bool isint)
		{
			return GetValue(name,isint?"int":"string");
		}

		/// <summary>
		/// Builds a command from the SqlPar's parallel arrays: the name, value and type at index i
		/// describe parameter i. With no names, the command carries no parameters.
		/// </summary>
		private DbCommand Command(SqlPar par)
		{
			DbCommand cmd=conn.CreateCommand();
			cmd.CommandText=par.OutSql;
			object[] names=par.GetParName();
			object[] values=par.GetParValue();
			object[] types=par.GetParType();
			if(names==null)
				return cmd;
			for(int i=0;i<names.Length;i++)
			{
				DbParameter p=cmd.CreateParameter();
				p.ParameterName=names[i].ToString();
				if(types!=null&&i<types.Length)
					p.DbType=(DbType)Enum.Parse(typeof(DbType),types[i].ToString().Trim(),true);
				// A null value is sent as DBNull.Value, which is how ADO.NET passes a SQL NULL.
				p.Value=values[i]??DBNull.Value;
				cmd.Parameters.Add(p);
			}
			return cmd;
		}
		/// <summary>
		/// Calls row once per result row in reader order. The connection must be closed on entry,
		/// because Open throws on an already open connection.
		/// </summary>
		private void Read(SqlPar par,Action<DbDataReader> row)
		{
			conn.Open();
			try
			{
				using(DbCommand cmd=Command(par))
				using(DbDataReader dr=cmd.ExecuteReader())
				{
					while(dr.Read())
						row(dr);
				}
			}
			finally
			{
				// Closing in finally releases the connection even when the command or the row
				// callback throws.
				conn.Close();
			}
		}
		public object[] GetArray(SqlPar par)
		{
			ArrayList rows=new ArrayList(50);
			// Each row becomes its own object[] sized to FieldCount, so the result is an array of
			// arrays; a query with no rows gives an empty array.
			Read(par,delegate(DbDataReader dr){object[] o=new object[dr.FieldCount];dr.GetValues(o);rows.Add(o);});
			return rows.ToArray();
		}
		/// <summary>
		/// Returns the first column of the first row, null when there are no rows, and DBNull when
		/// that value is SQL NULL.
		/// </summary>
		public object GetScalar(SqlPar par)
		{
			conn.Open();
			try
			{
				using(DbCommand cmd=Command(par))
					return cmd.ExecuteScalar();
			}
			finally
			{
				conn.Close();
			}
		}
		/// <summary>for xml 的结果
		/// </summary>
		public XPathNavigator GetXmlString(SqlPar par)
		{
			StringBuilder sb=new StringBuilder(1000);
			// SQL Server may split a FOR XML result across several rows of a single column, so
			// every row's first column is appended before the text is parsed.
			Read(par,delegate(DbDataReader dr){sb.Append(dr.GetValue(0));});
			// An empty result returns null instead of being parsed as an empty XML document.
			if(sb.Length==0)
				return null;
			return new XPathDocument(new StringReader(sb.ToString())).CreateNavigator();
		}
		public void Dispose()
		{
			conn.Dispose();
		}
	}
	/// <summary>
	/// Xml,Path
	/// </summary>
	public sealed class ZHXml
	{
		private const string pagesql="select top(@t1) * from (select top(@t2) row_number() over (order by {1}) as rownumber,{0} order by {1}) _myResults where rownumber>=@t3 ";
		/// <summary>
		/// Group 2 captures the name after each "@" up to the next whitespace, +, comma,
		/// parenthesis, &lt;, &gt;, =, semicolon, backslash or quote. A name at the very end needs
		/// a terminator, which is why callers append a space.
		/// </summary>
		private const string regparname="(.*?)\\@(.*?)(\\s|\\+|,|\\)|\\(|\\<|\\>|\\=|;|\\\\|\")(.*?)";
		private ZHXml(){}

		/// <summary>
		/// Quotes s as an XPath literal: single quotes if s has none, else double quotes if s has
		/// none of those, else concat() of pieces. For example, a'b"c becomes
		/// concat('a',"'",'b"c'); null is treated as empty.
		/// </summary>
		private static string XPathLiteral(string s)
		{
			if(s==null)
				s="";
			if(s.IndexOf('\'')<0)
				return "'"+s+"'";
			if(s.IndexOf('"')<0)
				return "\""+s+"\"";
			return "concat('"+s.Replace("'","',\"'\",'")+"')";
		}


		/// <summary>Xml
		/// </summary>
		/// <param name="name">Xml</param>
		public static XPathNavigator CatchXml(params string[] name)
		{
			string fileName=name.Length>0?name[0]:"ListData";
			if(System.Web.HttpContext.Current.Cache[fileName]!=null)
				return (XPathNavigator)System.Web.HttpContext.Current.Cache[fileName];
			XPathDocument doc=new XPathDocument(ZH.path+@"/Xml/"+fileName+".Config");
			CacheDependency cd=new CacheDependency(ZH.path+"/Xml/");
			System.Web.HttpContext.Current.Cache.Insert(fileName,doc.CreateNavigator(),cd);
			cd.Dispose();
			return (XPathNavigator)System.Web.HttpContext.Current.Cache[fileName];
		}
		/// <summary>SqlSql
		/// </summary>
		/// <param name="xmlname">Xml</param>
		/// <param name="nodename">Node</param>
		/// <returns>SqlPar,Sql,</returns>
		public static SqlPar GetSqlPage(string xmlname,string nodename)
		{
			SqlPar result=new SqlPar();
			ArrayList parname=new ArrayList(20);
			try
			{
				XPathNavigator doc=CatchXml(xmlname);
                XPathNavigator node = doc.SelectSingleNode("/region/" + nodename + "/sql");
				XPathNavigator order=doc.SelectSingleNode("/region/"+nodename+"/orderby");
                // Orders by the column "iordinal" when the node has no <orderby>.
                string order1 = order == null ? "iordinal" : order.InnerXml;
				// InnerXml keeps characters such as "<" escaped as entities, so HtmlDecode
				// restores the real SQL comparison operators after formatting.
				string sql=HttpContext.Current.Server.HtmlDecode(string.Format(ZH.format,pagesql,node.InnerXml.Substring(7),order1));
				
				MatchCollection matchs=Regex.Matches(sql+" ",regparname,RegexOptions.IgnoreCase);
				for(int i=0;i<matchs.Count;i++)
				{
					// Names are lowercased before the case-sensitive IndexOf check, so @Id and @id
					// are listed once.
					if(parname.IndexOf("@"+matchs[i].Groups[2].Value.ToLower(ZH.cinfo))==-1)
						parname.Add("@"+matchs[i].Groups[2].Value.ToLower(ZH.cinfo));
				}
				if(parname.Count>0)
					result.SetParName(string.Join(",",(string[])parname.ToArray(typeof(string))));
				result.OutSql=sql;
			}
			catch(Exception ex)
			{
				throw new ArgumentException(ex.ToString());
			}
			return result;
		}
		/// <summary>Sql
		/// </summary>
		/// <param name="xmlname">Xml</param>
		/// <param name="nodename">Node</param>
		/// <returns>SqlPar,Sql,</returns>
		public static SqlPar GetSql(string xmlname,string nodename)
		{
			SqlPar result=new SqlPar();
			ArrayList parname=new ArrayList(20);
			try
			{
				XPathNavigator doc=CatchXml(xmlname);
                XPathNavigator node = doc.SelectSingleNode("/region/" + nodename + "/sql");
				string sql=HttpContext.Current.Server.HtmlDecode(node.InnerXml);
				
				MatchCollection matchs=Regex.Matches(sql+" ",regparname,RegexOptions.IgnoreCase);
				for(int i=0;i<matchs.Count;i++)
				{
					if(parname.IndexOf("@"+matchs[i].Groups[2].Value.ToLower(ZH.cinfo))==-1)
						parname.Add("@"+matchs[i].Groups[2].Value.ToLower(ZH.cinfo));
				}
				if(parname.Count>0)
					result.SetParName(string.Join(",",(string[])parname.ToArray(typeof(string))));
				result.OutSql=sql;

                node = doc.SelectSingleNode("/region/" + nodename + "/partype");
				// A missing <partype> node leaves node null, and the resulting
				// NullReferenceException is caught to set a null type list, so the provider infers
				// every DbType.
				try
				{
					result.SetParType(node.InnerXml);
				}
				catch(NullReferenceException)
				{
					result.SetParType(null);
				}
			}
			catch(Exception ex)
			{
				throw new ArgumentException(ex.ToString());
			}
			return result;
		}
		/// <summary>Sql
		/// </summary>
		/// <param name="xmlname">Xml</param>
		/// <param name="nodename">Node</param>
		/// <returns>SqlPar,Sql,</returns>
		public static SqlPar GetSearchSqlPage(string xmlname,string nodename,params int[] condition)
		{
			SqlPar result=new SqlPar();
			ArrayList parname=new ArrayList(20);
			StringBuilder sb=new StringBuilder(100);
			int sortint=0;
			try
			{
				XPathNavigator doc=CatchXml(xmlname);
				XPathNavigator node=doc.SelectSingleNode("/region/"+nodename+"/sql");
				sb.Append(node.InnerXml.Substring(7));
				XPathNodeIterator xpni=doc.Select("/region/"+nodename+"/and");
				if(xpni.Count>0)
				{
					while(xpni.MoveNext())
					{
						if(Array.IndexOf(condition,sortint)>-1)
						{
							sb.Append(xpni.Current.InnerXml);
						}
						sortint++;
					}
				}
				XPathNavigator order=doc.SelectSingleNode("/region/"+nodename+"/orderby");
				string order1=order==null?"iordinal":order.InnerXml;
				string sql=HttpContext.Current.Server.HtmlDecode(string.Format(ZH.format,pagesql,sb.ToString(),order1));
				// No space is appended here because the template already ends with a space after
				// @t3.
				MatchCollection matchs=Regex.Matches(sql,regparname,RegexOptions.IgnoreCase);
				for(int i=0;i<matchs.Count;i++)
				{
					if(parname.IndexOf("@"+matchs[i].Groups[2].Value.ToLower(ZH.cinfo))==-1)
						parname.Add("@"+matchs[i].Groups[2].Value.ToLower(ZH.cinfo));
				}
				if(parname.Count>0)
					result.SetParName(string.Join(",",(string[])parname.ToArray(typeof(string))));
				result.OutSql=sql;
			}	
			catch(Exception ex)
			{
				throw new ArgumentException(ex.ToString());
			}
			return result;
		}
		/// <summary>Sql
		/// </summary>
		/// <param name="xmlname">Xml</param>
		/// <param name="nodename">Node</param>
		/// <returns>SqlPar,Sql,</returns>
		public static SqlPar GetSearchSql(string xmlname,string nodename,params int[] condition)
		{
			SqlPar result=new SqlPar();
			ArrayList parname=new ArrayList(20);
			StringBuilder sb=new StringBuilder(100);
			int sortint=0;
			try
			{
				XPathNavigator doc=CatchXml(xmlname);
				XPathNavigator node=doc.SelectSingleNode("/region/"+nodename+"/sql");
				sb.Append(node.InnerXml);
				XPathNodeIterator xpni=doc.Select("/region/"+nodename+"/and");
				if(xpni.Count>0)
				{
					while(xpni.MoveNext())
					{
						if(Array.IndexOf(condition,sortint)>-1)
						{
							sb.Append(xpni.Current.InnerXml);
						}
						sortint++;
					}
				}
				node=doc.SelectSingleNode("/region/"+nodename+"/orderby");
				if(node!=null)
					sb.Append(" order by "+node.InnerXml);
				string sql=HttpContext.Current.Server.HtmlDecode(sb.ToString());
				MatchCollection matchs=Regex.Matches(sql+" ",regparname,RegexOptions.IgnoreCase);
				for(int i=0;i<matchs.Count;i++)
				{
					if(parname.IndexOf("@"+matchs[i].Groups[2].Value.ToLower(ZH.cinfo))==-1)
						parname.Add("@"+matchs[i].Groups[2].Value.ToLower(ZH.cinfo));
				}
				result.OutSql=sql;
				if(parname.Count>0)
					result.SetParName(string.Join(",",(string[])parname.ToArray(typeof(string))));
			}	
			catch(Exception ex)
			{
				throw new ArgumentException(ex.ToString());
			}
			return result;
		}

		/// <summary>InnerXml
		/// </summary>
		/// <param name="nodename">Node</param>
		/// <param name="text">Text</param>
		/// <returns>InnerXml</returns>
		public static string GetInnerXml(string nodename,string text)
		{
			string result;
			try
			{
				XPathNavigator doc=CatchXml();
				XPathNavigator xn=doc.SelectSingleNode("/region/"+nodename+"/node[@text="+XPathLiteral(text)+"]");
				result=xn!=null?xn.InnerXml:"";
			}
			catch(Exception ex)
			{
				throw new ArgumentException(ex.ToString());
			}
			return result;
		}
		/// <param name="nodename">Node</param>
		/// <param name="text">Text</param>
		/// <param name="attributename">Name</param>
		public static string GetAttributeValue(string nodename,string text,string attributename)
		{
			string result;
			try
			{
				XPathNavigator doc=CatchXml();
				XPathNavigator xn=doc.SelectSingleNode("/region/"+nodename+"/node[@text="+XPathLiteral(text)+"]");
				result=xn!=null?xn.GetAttribute(attributename,""):"";
			}
			catch(Exception ex)
			{
				throw new ArgumentException(ex.ToString());
			}
			return result;
		}
		/// <summary>key
		/// </summary>
		/// <param name="nodename">Node</param>
		/// <param name="key">key</param>
		public static string GetXmlText(string nodename,string key)
		{
			string result;
			try
			{
				XPathNavigator doc=CatchXml();
				XPathNavigator xn=doc.SelectSingleNode("/region/"+nodename+"/node[text()="+XPathLiteral(key)+"]");
				result=xn!=null?xn.GetAttribute("text",""):"";
			}
			catch(Exception ex)
			{
				throw new ArgumentException(ex.ToString());
			}
			return result;
		}
		/// <param name="nodename">Node</param>
		/// <param name="key">key</param>
		/// <param name="attributename">Name</param>
		public static string GetXmlText(string nodename,string key,string attributename)
		{
			string result;
			try
			{
				XPathNavigator doc=CatchXml();
				XPathNavigator xn=doc.SelectSingleNode("/region/"+nodename+"/node[text()="+XPathLiteral(key)+"]");
				result=xn!=null?xn.GetAttribute(attributename,""):"";
			}
			catch(Exception ex)
			{
				throw new ArgumentException(ex.ToString());
			}
			return result;
		}

		/// <param name="nodename">Node</param>
		public static CacheOption[] GetXmlArray(string nodename)
		{
			XPathNodeIterator xpni=CatchXml().Select("/region/"+nodename+"/node");
			CacheOption[] result=new CacheOption[xpni.Count];
			int i=0;
			while(xpni.MoveNext())
			{
				result[i]=new CacheOption(xpni.Current.GetAttribute("text",""),xpni.Current.InnerXml);i++;
			}
			return result;
		}
		/// <param name="nodename">Node</param>
		/// <param name="attributename">Name</param>
		public static CacheOption[] GetXmlArray(string nodename,string attributename)
		{
			XPathNodeIterator xpni=CatchXml().Select("/region/"+nodename+"/node");
			CacheOption[] result=new CacheOption[xpni.Count];
			int i=0;
			while(xpni.MoveNext())
			{
				result[i]=new CacheOption(xpni.Current.GetAttribute(attributename,""),xpni.Current.InnerXml);i++;
			}
			return result;
		}
		/// <summary>
		/// Adds items to the list's existing items without clearing them, so a second call
		/// duplicates every entry.
		/// </summary>
		public static void SetXmlForList(ListControl list,string nodename)
		{
			if(list==null)
				return;
			XPathNodeIterator xpni=CatchXml().Select("/region/"+nodename+"/node");
			while(xpni.MoveNext())
			{
				list.Items.Add(new System.Web.UI.WebControls.ListItem(xpni.Current.GetAttribute("text",""),xpni.Current.InnerXml));
			}
		}
		public static void SetXmlForList(HtmlSelect list,string nodename)
		{
			if(list==null)
				return;
			XPathNodeIterator xpni=CatchXml().Select("/region/"+nodename+"/node");
			while(xpni.MoveNext())
			{
				list.Items.Add(new System.Web.UI.WebControls.ListItem(xpni.Current.GetAttribute("text",""),xpni.Current.InnerXml));
			}
		}
		public static void SetXmlForList(List mylist,string nodename)
		{
			if(mylist==null)
				return;
			XPathNodeIterator xpni=CatchXml().Select("/region/"+nodename+"/node");
			object[] ds=new object[xpni.Count];
			int i=0;
			while(xpni.MoveNext())
			{
				// Each data item is a two-element array of the text attribute and the inner XML.
				ds[i]=new object[2]{xpni.Current.GetAttribute("text",""),xpni.Current.InnerXml};i++;
			}
			mylist.DataSource=ds;
			mylist.DataBind();
		}

		/// <summary>Sql
		/// </summary>
		/// <param name="xmlname">Xml</param>
		/// <param name="nodename">Node</param>
		/// <returns>SqlPar,SqlBeginCommit</returns>
		public static SqlPar GetCirculationSql(string xmlname,string nodename,params int[] c)
		{
			SqlPar result=new SqlPar();
			ArrayList parname=new ArrayList(20);
			StringBuilder sb=new StringBuilder(200);
			int sortint=0;
			try
			{
				XPathNavigator doc=CatchXml(xmlname);
				XPathNavigator xn=doc.SelectSingleNode("/region/"+nodename+"/sql");
				sb.Append(xn.InnerXml);
				XPathNodeIterator xpni=doc.Select("/region/"+nodename+"/for");
				int n=c.Length>xpni.Count?xpni.Count:c.Length;
				while(sortint<n&&xpni.MoveNext())
				{
					for(int i=0;i<c[sortint];i++)
						sb.Append(xpni.Current.InnerXml.Replace("$",i.ToString(ZH.format)));
					sortint++;
					if(sortint>=n)
						break;
				}
                string sql = HttpContext.Current.Server.HtmlDecode(sb.ToString());

				MatchCollection matchs=Regex.Matches(sql+" ",regparname,RegexOptions.IgnoreCase);
				for(int i=0;i<matchs.Count;i++)
				{
					if(parname.IndexOf("@"+matchs[i].Groups[2].Value.ToLower(ZH.cinfo))==-1)
						parname.Add("@"+matchs[i].Groups[2].Value.ToLower(ZH.cinfo));
				}
				if(parname.Count>0)
					result.SetParName(string.Join(",",(string[])parname.ToArray(typeof(string))));
				// Parameter names were already collected from the bare SQL. The wrapper commits
				// and selects 0, or rolls back and selects -1, so the script's scalar result
				// reports the outcome.
				result.OutSql=string.Format(ZH.format,"begin try\r\n  begin transaction\r\n    {0}\r\n    commit transaction\r\n  select 0\r\nend try\r\n\r\nbegin catch\r\n  rollback transaction\r\n  select -1\r\nend catch",sql);

				xn=doc.SelectSingleNode("/region/"+nodename+"/partype");
				try
				{
					result.SetParType(xn.InnerXml);
				}
				catch(NullReferenceException)
				{
					result.SetParType(null);
				}
			}
			catch(Exception ex)
			{
				throw new ArgumentException(ex.ToString());
			}
			return result;
		}

		/// <summary>
		/// Caches under "dbname_tbname" regardless of par, so any query for the same table shares
		/// one entry. On a miss it runs par through a new "DB" connection and caches the result
		/// until SQL Server reports a change to that table.
		/// </summary>
		public static XPathNavigator CacheSql(SqlPar par,string dbname,string tbname)
		{
			string cachename=string.Format(ZH.format,"{0}_{1}",dbname,tbname);
			if(HttpContext.Current.Cache[cachename]!=null)
				return (XPathNavigator)(HttpContext.Current.Cache[cachename]);
			using(ZH zh=new ZH())
			{
				XPathNavigator doc=zh.GetXmlString(par);
				SqlCacheDependency d=new SqlCacheDependency(dbname,tbname);
				HttpContext.Current.Cache.Insert(cachename,doc,d);
				d.Dispose();
				return doc;
			}
		}
		public static CacheOption[] GetCacheArray(string dbname,string tbname,string value,CacheType ct)
		{
			// tbname is concatenated into the SQL, so anything other than word characters and dots
			// returns an empty result before any query runs.
			if(!string.IsNullOrEmpty(tbname)&&!Regex.IsMatch(tbname,@"^[\w\.]+$"))
				return new CacheOption[0];
			// Each row with shid=0 becomes a row element with attributes a (name), b (code), c and
			// d (pinyin) and l (code length), under a region root.
			XPathNavigator doc=CacheSql(new SqlPar("select sname as a,snumber as b,spinyin as c,sallpinyin as d,len(snumber) as l from "+tbname+" where shid=0 for xml raw, root('region')",null,null,null),dbname,tbname);
			if(doc==null)
				return new CacheOption[0];
			int n=0;
			switch(ct)
			{
				case CacheType.SingleTop:
				{
					// SingleTop finds the parent: "110101" drops its last two characters and
					// matches b=1101 numerically, so leading zeros do not count. A value shorter
					// than two characters throws.
					XPathNavigator xn=doc.SelectSingleNode(string.Format(ZH.format,"/region/row[@b=number({0})]",XPathLiteral(value.Substring(0,value.Length-2))));
					if(xn!=null){return new CacheOption[1]{new CacheOption(xn.GetAttribute("a",""),xn.GetAttribute("b",""))};}
					break;
				}
				case CacheType.MultiTop:
				{
					if(value.Length>4) 
					{
						// MultiTop finds the parent's siblings: for "110101" it selects every
						// four-character code starting with "11". It applies only to values longer
						// than four characters.
						XPathNodeIterator xpni=doc.Select(string.Format(ZH.format,"/region/row[starts-with(@b,{0}) and @l={1}]",XPathLiteral(value.Substring(0,value.Length-4)),value.Length-2));
						if(xpni.Count>0)
						{
							CacheOption[] ck=new CacheOption[xpni.Count];
							while(xpni.MoveNext())
							{
								ck[n]=new CacheOption(xpni.Current.GetAttribute("a","")
									,xpni.Current.GetAttribute("b",""));n++;
							}
							return ck;
						}
					}
					break;
				}
				case CacheType.MultiOneBottom:
				{
					// MultiOneBottom finds the first child, a code that starts with value and is
					// two characters longer.
					XPathNavigator xn=doc.SelectSingleNode(string.Format(ZH.format,"/region/row[starts-with(@b,{0}) and @l={1}]",XPathLiteral(value),value.Length+2));
					if(xn!=null)
					{
						return new CacheOption[1]{new CacheOption(xn.GetAttribute("a",""),xn.GetAttribute("b",""))};
					}
					break;
				}
				case CacheType.MultiBottom:
				{
					// MultiBottom finds all children: "11" yields every four-character code
					// starting with "11".
					XPathNodeIterator xpni=doc.Select(string.Format(ZH.format,"/region/row[starts-with(@b,{0}) and @l={1}]",XPathLiteral(value),value.Length+2));
					if(xpni.Count>0)
					{
						CacheOption[] ck=new CacheOption[xpni.Count];
						while(xpni.MoveNext())
						{
							ck[n]=new CacheOption(xpni.Current.GetAttribute("a","")
								,xpni.Current.GetAttribute("b",""));n++;
						}
						return ck;
					}
					break;
				}
				case CacheType.MultiMiddle:
				{
					// MultiMiddle finds the siblings, including value itself: "1101" yields every
					// four-character code under "11".
					XPathNodeIterator xpni=doc.Select(string.Format(ZH.format,"/region/row[starts-with(@b,{0}) and @l={1}]",XPathLiteral(value.Substring(0,value.Length-2)),value.Length));
					if(xpni.Count>0)
					{
						CacheOption[] ck=new CacheOption[xpni.Count];
						while(xpni.MoveNext())
						{
							ck[n]=new CacheOption(xpni.Current.GetAttribute("a","")
								,xpni.Current.GetAttribute("b",""));n++;
						}
						return ck;
					}
					break;
				}
				case CacheType.MultiMiddleNotContainingThis:
				{
					XPathNodeIterator xpni=doc.Select(string.Format(ZH.format,"/region/row[starts-with(@b,{0}) and @l={1} and @b!={2}]",XPathLiteral(value.Substring(0,value.Length-2)),value.Length,XPathLiteral(value)));
					if(xpni.Count>0)
					{
						CacheOption[] ck=new CacheOption[xpni.Count];
						while(xpni.MoveNext())
						{
							ck[n]=new CacheOption(xpni.Current.GetAttribute("a","")
								,xpni.Current.GetAttribute("b",""));n++;
						}
						return ck;
					}
					break;
				}
				case CacheType.OneName:
				{
					// OneName returns the name, with Value echoing the input string as given.
					XPathNavigator xn=doc.SelectSingleNode(string.Format(ZH.format,"/region/row[@b=number({0})]",XPathLiteral(value)));
					if(xn!=null)
					{
						return new CacheOption[1]{new CacheOption(xn.GetAttribute("a",""),value)};
					}
					break;
				}
				case CacheType.OneNameFull:
				{
					// OneNameFull builds one XPath per ancestor: "110101" gives the codes 110101,
					// 1101 and 11. The union returns the matching rows in document order, and
					// their names are joined with " -> ".
					n=value.Length;
					int j=0;
					string[] strvalue=new string[n/2];
					while(n>0)
					{
						strvalue[j]="/region/row[@b="+XPathLiteral(value.Substring(0,n))+"]";
						n-=2;
						j++;
					}
					Array.Reverse(strvalue);
					XPathNodeIterator xpni=doc.Select(string.Join(" | ",strvalue));
					if(xpni.Count>0)
					{
						j=0;
						while(xpni.MoveNext())
						{
							strvalue[j]=xpni.Current.GetAttribute("a","");j++;
						}
						// Only the first j entries are joined, because codes with no matching row
						// leave their slots unfilled.
						return new CacheOption[1]{new CacheOption(string.Join(" -> ",strvalue,0,j),value)};
					}
					break;
				}
				case CacheType.ValueOne:
				{
					// ValueOne looks up comma-separated codes by exact string match. Results come
					// back in document order, not input order, and unmatched or duplicate codes
					// leave trailing entries with null Text and Value.
					string[] strvalue=value.Split(',');
					string[] strvalue2=new string[strvalue.Length];
					CacheOption[] ck=new CacheOption[strvalue.Length];
					for(int i=0;i<strvalue.Length;i++)
					{
						strvalue2[i]="/region/row[@b="+XPathLiteral(strvalue[i])+"]";
					}
					XPathNodeIterator xpni=doc.Select(string.Join(" | ",strvalue2));
					if(xpni.Count>0)
					{
						n=0;
						while(xpni.MoveNext())
						{
							// ck holds structs, and an array element is a variable, so setting
							// fields through ck[n] updates the stored element in place.
							ck[n].Text=xpni.Current.GetAttribute("a","");
							ck[n].Value=xpni.Current.GetAttribute("b","");
							n++;
						}
						return ck;
					}
					break;
				}
			}
			return new CacheOption[0];
		}
	}
	/// <summary>
	/// Name/code pair; a default instance has both fields null.
	/// </summary>
	public struct CacheOption
	{
		private string _text;
		private string _value;
		public string Text{get{return _text;}set{_text=value;}}
		public string Value{get{return _value;}set{_value=value;}}
		public CacheOption(string stext,string svalue)
		{_text=stext;_value=svalue;}
	}


	/// <summary>
	/// A POST body of the form "value|tbname" returns the children of value as a JavaScript array.
	/// Any other request picks an embedded resource by its query string. The handler keeps no
	/// instance state, which is what lets IsReusable return true.
	/// </summary>
	class MutipleSelectReturn:IHttpHandler
	{
		#region IHttpHandler 成员

		public bool IsReusable
		{
			// 返回 false(如果你的处理程序保持状态)
			// 否则返回 true(如果每个请求都是完全独立的)。
			// 可重用意味着执行这个动作并不需要改变服务器状态(也就是保持无状态)，
			// 不重用意味着要改变状态。
			get { return true; }
		}

		public void ProcessRequest(HttpContext context)
		{
			if (context == null)
			{
				return;
			}
			byte[] bs = new byte[HttpContext.Current.Request.InputStream.Length];
			HttpContext.Current.Request.InputStream.Read(bs, 0, bs.Length);
			string poststring = System.Text.Encoding.UTF8.GetString(bs);
			string getstring = HttpContext.Current.Request.QueryString.ToString();

			if (!string.IsNullOrEmpty(poststring))
			{
				// A body without exactly one "|" gets an empty response.
				if (poststring.IndexOf('|') < 0) return;
				string[] parts = poststring.Split('|');
				if (parts.Length != 2) return;
				string value = parts[0];
				string tbname = parts[1];
				CacheOption[] co = ZHXml.GetCacheArray("DB", tbname, value, CacheType.MultiBottom);
				string[] cos = new string[co.Length];
				// Each entry becomes new Array("text","value"); the format places argument {1}
				// (Text) first.
				for (int i = 0; i < cos.Length; i++) cos[i] = string.Format(ZH.format, "new Array(\"{1}\",\"{0}\")", co[i].Value, co[i].Text);
				context.Response.Write("var list = new Array (" + string.Join(",", cos) + ");");
				return;
			}


			string fileurl = "";
			string filetype = "";
			// The whole query string is compared, so "?CSS" selects the stylesheet; an unknown
			// string gets an empty response.
			switch (getstring)
			{
				case "":
					fileurl = "CyriRo.Js.MutipleSelectJScript.js";
					filetype = "application/x-javascript";
					break;
				case "JS":
					fileurl = "CyriRo.Js.MutipleSelectJScript.js";
					filetype = "application/x-javascript";
					break;
				case "CSS":
					fileurl = "CyriRo.Css.MultipleSelect.css";
					filetype = "text/css";
					break;
				case "FHTC":
					fileurl = "CyriRo.Js.MultipleSelectFather.htc";
					filetype = "text/x-component";
					break;
				case "FXML":
					fileurl = "CyriRo.Js.MultipleSelectFather.xml";
					filetype = "text/xml";
					break;
				case "SHTC":
					fileurl = "CyriRo.Js.MultipleSelectSun.htc";
					filetype = "text/x-component";
					break;
				case "SXML":
					fileurl = "CyriRo.Js.MultipleSelectSun.xml";
					filetype = "text/xml";
					break;
				case "MHTC":
					fileurl = "CyriRo.Js.MultipleSelectMsg.htc";
					filetype = "text/x-component";
					break;
				case "MXML":
					fileurl = "CyriRo.Js.MultipleSelectMsg.xml";
					filetype = "text/xml";
					break;
				default:
					return;
			}
			System.IO.Stream fs = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(fileurl);
			context.Response.ContentType = filetype;
			StreamReader sr = new System.IO.StreamReader(fs, System.Text.Encoding.Default);
			context.Response.Write(sr.ReadToEnd());
			sr.Close();
		}
		#endregion
	}
	/// <summary>
	/// Answers a POSTed XML element carrying type, value and tbname children, or serves
	/// LinkAgeJScript.js when the request has no body.
	/// </summary>
	public sealed class LinkAgeReturn : IHttpHandler
	{
		#region IHttpHandler 成员

		public bool IsReusable
		{
			// 返回 false(如果你的处理程序保持状态)
			// 否则返回 true(如果每个请求都是完全独立的)。
			// 可重用意味着执行这个动作并不需要改变服务器状态(也就是保持无状态)，
			// 不重用意味着要改变状态。
			get { return true; }
		}
		public void ProcessRequest(HttpContext context)
		{
			if (context == null)
				return;
			context.Response.ContentType = "text/plain";
			byte[] bs = new byte[HttpContext.Current.Request.InputStream.Length];
			HttpContext.Current.Request.InputStream.Read(bs, 0, bs.Length);
			string poststring = System.Text.Encoding.UTF8.GetString(bs);
			if (!string.IsNullOrEmpty(poststring))
			{
				XmlDocument xd = new XmlDocument();
				// With a null resolver, LoadXml fetches no external DTDs or entities.
				xd.XmlResolver = null;
				try { xd.LoadXml(poststring); }
				catch (XmlException) { return; }
				// The root element must be the first node, because these lookups read its children
				// by name.
				XmlNode xn = xd.FirstChild;
				string df = string.Empty;
				string type = xn["type"].InnerText;
				string value = xn["value"].InnerText;
				string tbname = xn["tbname"].InnerText;
				if (string.IsNullOrEmpty(value)) return;
				if (string.IsNullOrEmpty(tbname)) return;
				// For "setValue" it emits one select per level below the default prefix: df "11"
				// with value "110101" gives (6-2)/2 = 2 selects, each with a random id of 8+i
				// characters.
				if (type == "setValue")
				{
					try{df = xn["default"].InnerText;}
					catch(NullReferenceException){context.Response.Write("");return;}
					StringBuilder sb = new StringBuilder(1000);
					for (int i = 0; i < value.Substring(df.Length).Length / 2; i++)
					{
						sb.AppendFormat(ZH.format, "<select id=\"{0}\" name=\"{0}\">{1}</select>", ZH.Randow(8 + i), getOption(i, value, df, tbname));
					}
					context.Response.Write(sb.ToString());
					return ;
				}
				else 
				{
					// Any other type returns the children of value, in the same format as
					// MutipleSelectReturn.
					CacheOption[] co = ZHXml.GetCacheArray("DB", tbname,value, CacheType.MultiBottom);
					string[] cos = new string[co.Length];
					for (int i = 0; i < cos.Length; i++) cos[i] = string.Format(ZH.format, "new Array(\"{1}\",\"{0}\")", co[i].Value, co[i].Text);
					context.Response.Write("var list = new Array (" + string.Join(",", cos) + ");");
					return; 
				}
			}
			// With no body, the script is served; ContentType is still the text/plain set above.
			Stream fs = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("CyriRo.Js.LinkAgeJScript.js");
			StreamReader sr = new System.IO.StreamReader(fs, System.Text.Encoding.Default);
			context.Response.Write(sr.ReadToEnd());
			sr.Close();
		}
		/// <summary>
		/// Splits the part of value after df into cumulative two-character steps, each with df in
		/// front, shortest first. For df "11" and value "110101" the result is ["1101","110101"].
		/// An empty value returns null.
		/// </summary>
		private string[] FValue(string value,string df)
		{
			if(!string.IsNullOrEmpty(value))
			{
				string nvalue=value.Substring(df.Length);
				int n=nvalue.Length;
				int j=0;
				string[] strvalue=new string[n/2];
				while(n>0)
				{
					strvalue[j]=df+nvalue.Substring(0,n);
					n-=2;
					j++;
				}
				Array.Reverse(strvalue);
				return strvalue;
			}
			else return null;
		}

		private string getOption(int rank,string value,string df,string tbname )
		{
			string[] strvalue=FValue(value,df);
			StringBuilder sb=new StringBuilder(1000);
			// Level rank lists the children of strvalue[rank] minus its last two characters, which
			// are the siblings at that level. For example, rank 0 with "1101" lists the
			// four-character codes under "11".
			CacheOption[] co=ZHXml.GetCacheArray("DB",tbname,string.IsNullOrEmpty(value)?df:strvalue[rank].Substring(0,strvalue[rank].Length-2),CacheType.MultiBottom);
			for(int i=0;i<co.Length;i++)
			{
				// The option whose code equals strvalue[rank] is marked selected, so each select
				// shows the current path.
				sb.AppendFormat(ZH.format,"<option value=\"{0}\"{2}>{1}</option>",co[i].Value,co[i].Text,string.IsNullOrEmpty(value)?"":strvalue[rank]==co[i].Value?" selected":"");
			}
			return sb.ToString();
		}
		#endregion
	}
}
