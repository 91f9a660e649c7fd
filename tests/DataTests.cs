/*
 * Tests the example site's data pages through in-process requests: paging and the pager's markup
 * on Default.aspx, keyword search, and Pager.aspx, where several pager forms render over one
 * result. The last test posts the form that runs the two-insert batch, once with both titles and
 * once with one, and then reads the table directly inside the site's domain. Every expected title,
 * count and page number comes from the database that Site rebuilds before the first request, so
 * changing that seed data means changing these strings.
 */
using System;
using System.Text.RegularExpressions;
using System.Linq;
using System.Web;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CyriRo.Tests
{
    /// <summary>
    /// All test classes share one hosted site and one database, and parallel runs are switched off
    /// by the assembly attribute so that rows the batch test inserts and deletes can't show up in
    /// another test's counts.
    /// </summary>
    public class DataTests
    {
        /// <summary>
        /// Takes the table whose id is list (the lazy match stops at the first closing table tag)
        /// and joins each number cell with the link text after it, so a row
        /// "&lt;td&gt;4&lt;/td&gt;&lt;td&gt;&lt;a href=..&gt;春节放假安排&lt;/a&gt;" gives "4春节放假安排".
        /// </summary>
        static string Titles(string html, string list)
        {
            string table = Regex.Match(html, "<table id=\"" + list + "\".*?</table>", RegexOptions.Singleline).Value;
            return string.Join(",", Regex.Matches(table, "<td>(\\d+)</td>\\s*<td><a href=\"[^\"]*\">([^<]*)</a>").Cast<Match>().Select(m => m.Groups[1].Value + m.Groups[2].Value));
        }

        [Fact]
        public void ArticlesArePagedWithTheirPager()
        {
            // Page 2 lists items 4 to 6 of 8, so pages hold three rows and page 3 holds only 7 and
            // 8.
            string html = Site.Get("Default.aspx", "Page=2").Text;
            Assert.Equal("4春节放假安排,5年度报告,6缓存的用法", Titles(html, "Articles"));
            Assert.Matches("<td>公告</td>\\s*<td>2026-01-20</td>\\s*<td>￥0.00</td>", html);
            Assert.Contains("<div id=\"Pager\" class=\"pager\"><a href=\"/Default.aspx?Page=1\">首页</a> <a href=\"/Default.aspx?Page=1\">上一页</a> <a href=\"/Default.aspx?Page=1\" title=\"第1页\">1</a>  <span>2</span>  <a href=\"/Default.aspx?Page=3\" title=\"第3页\">3</a>  <a href=\"/Default.aspx?Page=3\">下一页</a> <a href=\"/Default.aspx?Page=3\">末页</a> 第2/3页 共8条</div>", html);
            Assert.Contains("<li>数据库索引入门 (2026-01-08)</li>", html);
            Assert.Equal("7门店搬迁,8分页查询", Titles(Site.Get("Default.aspx", "Page=3").Text, "Articles"));
        }

        [Fact]
        public void SearchFindsTheKeyword()
        {
            string html = Site.Get("Default.aspx", "key=" + HttpUtility.UrlEncode("的")).Text;
            Assert.Equal("1缓存的用法", Titles(html, "Articles"));
            Assert.Contains("首页 上一页 <span>1</span>  下一页 末页 第1/1页 共1条", html);
            // A key that matches nothing renders the empty-list text instead of a table.
            Assert.Contains("<div> 没有文章</div>", Site.Get("Default.aspx", "key=none").Text);
        }

        [Fact]
        public void TopMaxCapsTheLastPageAndPagerFormsFollowTheirSettings()
        {
            // The rows and pager text here follow Pager.aspx's own settings: 3/4 pages over 8
            // rows, and 下二页 written without a link on page 3 of 4.
            string html = Site.Get("Pager.aspx", "key=x&Page=3").Text;
            Assert.Contains("<div id=\"Capped\"><ul><li>5:年度报告</li></ul><ul><li>6:缓存的用法</li></ul><ul><li>7:门店搬迁</li></ul></div>", html);
            Assert.Contains("[3/4|<a href=\"/Pager.aspx?key=x&amp;Page=1\">首页</a> |<a href=\"/Pager.aspx?key=x&amp;Page=1\">上二页</a>| <a href=\"/Pager.aspx?key=x&amp;Page=2\" title=\"第2页\">2</a>  <span>3</span>  <a href=\"/Pager.aspx?key=x&amp;Page=4\" title=\"第4页\">4</a> | 下二页| <a href=\"/Pager.aspx?key=x&amp;Page=4\">末页</a>|8]", html);
            Assert.Contains("[ <a href=\"PagerP1.aspx\" title=\"第1页\">1</a>  <a href=\"PagerP2.aspx\" title=\"第2页\">2</a>  <span>3</span> ]", html);
            Assert.Contains("[ <a href=\"javascript:go(1,'&key=x')\" title=\"第1页\">1</a>  <a href=\"javascript:go(2,'&key=x')\" title=\"第2页\">2</a>  <span>3</span> ]", html);
            // The path info listP2.shtml makes the page links listP1.shtml and listP3.shtml.
            Assert.Contains("[ <a href=\"listP1.shtml\" title=\"第1页\">1</a>  <span>2</span>  <a href=\"listP3.shtml\"", Site.Get("Pager.aspx/listP2.shtml", "Page=2").Text);
        }

        [Fact]
        public void BatchAddsBothRowsOrNone()
        {
            try
            {
                Reply page = Site.Get("Default.aspx");
                // Both posts reuse the hidden state of the one page got above; with two titles the
                // batch reports 0.
                Assert.Contains("<span id=\"added\">0</span>", new Form(page).Field("Title1", "批量一").Field("Title2", "批量二").Field("Add", "添加两篇").Post("Default.aspx").Text);
                // With only one title the batch reports -1, and the check below shows that 批量三 was
                // not kept either.
                Assert.Contains("<span id=\"added\">-1</span>", new Form(page).Field("Title1", "批量三").Field("Add", "添加两篇").Post("Default.aspx").Text);
                Assert.Equal("批量一,批量二", Site.Run(() =>
                {
                    // KeyField 0 makes DataKey return the first column, here the titles in order.
                    List list = new List { KeyField = 0 };
                    list.SetDataSource("DB", new SqlPar("select title from articles where title like @t order by title", new object[] { "@t" }, new object[] { "批量%" }, null));
                    return string.Join(",", list.DataKey());
                }));
            }
            finally
            {
                // Removes the batch's rows, found by typeid 1 and a null adddate, so later tests
                // see only the seeded articles.
                Site.Run(() => new ZH().GetScalar(new SqlPar("delete from articles where typeid=1 and adddate is null", null, null, null)));
            }
        }
    }
}
