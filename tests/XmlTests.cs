/*
 * Tests ZHXml lookups against the default XML and its SQL builders. Each group of calls runs
 * inside Site.Run and is joined into one string, so a single assertion covers all results. Show
 * flattens a SqlPar into its SQL, parameter names and parameter types, separated by pipes.
 */
using System;
using Xunit;

namespace CyriRo.Tests
{
    public class XmlTests
    {
        /// <summary>
        /// Null name or type arrays become empty, so builders that declare no types end with an
        /// empty segment after the last pipe.
        /// </summary>
        static string Show(SqlPar par)
        {
            return par.OutSql + "|" + string.Join(",", par.GetParName() ?? new object[0]) + "|" + string.Join(",", par.GetParType() ?? new object[0]);
        }

        [Fact]
        public void LookupsReadTheDefaultXml()
        {
            string found = (string)Site.Run(() => string.Join(";",
                ZHXml.GetXmlText("type", "2"), ZHXml.GetXmlText("type", "2", "css"), ZHXml.GetXmlText("type", "9"),
                ZHXml.GetInnerXml("type", "公告"), ZHXml.GetAttributeValue("type", "公告", "css"),
                ZHXml.GetInnerXml("type", "it's \"x\""), ZHXml.GetAttributeValue("type", "无", "css"),
                string.Join(",", Array.ConvertAll(ZHXml.GetXmlArray("color"), o => o.Text + "=" + o.Value)),
                string.Join(",", Array.ConvertAll(ZHXml.GetXmlArray("color", "code"), o => o.Text + "=" + o.Value))));
            // Id 2 maps to its text and css value. Unknown id 9, a quoted text and an unmatched
            // text all give empty results. With "code", the array's Text comes from that attribute
            // instead of the node text.
            Assert.Equal("公告;notice;;2;notice;;;红色=R,绿色=G;#FF0000=R,#00FF00=G", found);
        }

        [Fact]
        public void SqlBuildersMakeTheQueryAndItsParameterNames()
        {
            string[] pars = (string[])Site.Run(() => new[] {
                Show(ZHXml.GetSqlPage("Article", "list")),
                Show(ZHXml.GetSql("Article", "bytype")),
                Show(ZHXml.GetSearchSqlPage("Article", "search", 1)),
                Show(ZHXml.GetSearchSql("Article", "search", 0, 1)),
                Show(ZHXml.GetCirculationSql("Article", "add", 2)) });
            // The paging query takes three untyped parameters, and the row window starts at
            // rownumber>=@t3.
            Assert.Equal("select top(@t1) * from (select top(@t2) row_number() over (order by iordinal) as rownumber,title,typeid,adddate,price from articles order by iordinal) _myResults where rownumber>=@t3 |@t1,@t2,@t3|", pars[0]);
            Assert.Equal("select title,adddate from articles where typeid=@typeid order by iordinal|@typeid|Int32", pars[1]);
            // @typeid is listed between @t2 and @t3, in the order it appears in the SQL.
            Assert.Equal("select top(@t1) * from (select top(@t2) row_number() over (order by adddate desc) as rownumber,title,typeid,adddate,price from articles where typeid>0 and typeid=@typeid order by adddate desc) _myResults where rownumber>=@t3 |@t1,@t2,@typeid,@t3|", pars[2]);
            // With arguments (0, 1), both the @key and @typeid filters appear, whereas the paged
            // call with 1 adds only @typeid.
            Assert.Equal("select title,typeid,adddate,price from articles where typeid>0 and title like @key and typeid=@typeid order by adddate desc|@key,@typeid|", pars[3]);
            // A count of 2 repeats the insert with indexed names @title0 and @title1. The inserts
            // run in a transaction that returns 0 on commit and -1 after a rollback.
            Assert.Equal("begin try\r\n  begin transaction\r\n    insert into articles(title,typeid) values(@title0,1);insert into articles(title,typeid) values(@title1,1);\r\n    commit transaction\r\n  select 0\r\nend try\r\n\r\nbegin catch\r\n  rollback transaction\r\n  select -1\r\nend catch|@title0,@title1|String,String", pars[4]);
        }

        [Fact]
        public void SqlBuilderFailsOnAMissingNode()
        {
            // An unknown node name raises ArgumentException, which propagates out through
            // Site.Run.
            Assert.Throws<ArgumentException>(() => Site.Run(() => ZHXml.GetSql("Article", "none")));
        }
    }
}
