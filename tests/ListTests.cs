/*
 * Tests the List control: Default.aspx renders XML rows through a template with odd and even
 * classes, and posting the form returns the values of the checkbox, radio, text and select cells.
 * The last test builds a List in code inside the site's domain, binds object rows and renders it
 * next to an empty List to compare the exact markup.
 */
using System.IO;
using System.Web.UI;
using Xunit;

namespace CyriRo.Tests
{
    public class ListTests
    {
        [Fact]
        public void PageRendersTheXmlRowsThroughTheTemplate()
        {
            string html = Site.Get("Default.aspx").Text;
            Assert.Contains("<div id=\"Types\" class=\"list\"><ul class=\"odd\">", html);
            Assert.Contains("</ul><ul class=\"even\">", html);
            Assert.Contains("<li>技术..</li>", html);
            Assert.Contains("<li>(未命名)</li>", html);
            Assert.Contains("<li>class: notice</li>", html);
            Assert.Contains("<li><a href=\"Default.aspx?type=2\" target=\"_blank\">公告</a></li>", html);
            // Control names count rows from ctl00, so ctl02 is the third row, whose key is 3.
            Assert.Contains("<input name=\"Types$ctl02$Pick\" type=\"checkbox\" value=\"3\">", html);
            // The radio's name is shared by all rows, making one group, while its id carries the
            // row.
            Assert.Contains("<li><input name=\"Types$One\" id=\"Types$ctl02$One\" type=\"radio\" text=\"选\" value=\"3\">", html);
            Assert.Contains("<li>名称<input name=\"Types$ctl00$Name\" type=\"text\" UserID=\"\" value=\"新闻\"></li>", html);
            Assert.Contains("DataKey: 1,2,3,4", html);
            Assert.Contains("<table id=\"Nodes\"><tr>", html);
            Assert.Contains("<td>node = R</td>", html);
            Assert.Contains("<option value=\"3\">技术文章</option>", html);
            Assert.Contains("<option value=\"G\">绿色</option>", html);
        }

        [Fact]
        public void PostedCellValuesComeBack()
        {
            // Row two's checkbox, row three's radio and a new text in row one are posted together
            // with both selects.
            string html = new Form(Site.Get("Default.aspx"))
                .Field("Types$ctl01$Pick", "2").Field("Types$One", "3").Field("Types$ctl00$Name", "你好")
                .Field("TypeDrop", "3").Field("ColorSelect", "G").Field("Send", "提交")
                .Post("Default.aspx").Text;
            Assert.Contains("<li>1: checked False, radio False, text 你好</li>", html);
            Assert.Contains("<li>2: checked True, radio False, text 公告</li>", html);
            Assert.Contains("<li>3: checked False, radio True, text 技术文章</li>", html);
            Assert.Contains("<li>select: 3 G</li>", html);
            Assert.DoesNotContain("<div> 没有数据</div>", html);
        }

        [Fact]
        public void CellsWipeHtmlBreakLinesAndShowNotTextWhenEmpty()
        {
            string html = (string)Site.Run(() =>
            {
                // KeyField 1 makes DataKey return the second column, k and k2; Alternum 2 with
                // Alternat puts the alt class on the first row only, as the expected markup shows.
                List list = new List { IsTable = true, KeyField = 1, Alternum = 2, Alternat = "alt" };
                list.ListUL = new CompiledTemplateBuilder(c =>
                {
                    // The cell strips the b tags, turns the line break into <br /> and takes its
                    // title from column 2, encoding the quote; the second row's empty title leaves
                    // no title attribute.
                    c.Controls.Add(new LI { Field = "0", WipeHtml = true, Isbr = true, TitleField = "2" });
                    // {0} in the link is filled from column 2 and encoded, so an empty value
                    // leaves b= empty.
                    c.Controls.Add(new Lia { Field = "1", TitleField = "2", Par = "2", LinkA = "?a=1&b={0}" });
                    c.Controls.Add(new LICheckBox { Disabled = true });
                });
                list.SetDataSource(new object[] { new object[] { "<b>a</b>\r\nb", "k", "5\"" }, new object[] { "c", "k2", "" } });
                list.DataBind();
                LICheckBox box = (LICheckBox)list.Items[1].Controls[2];
                // Posting a value with a quote to the second row's box makes it render that value
                // encoded and checked.
                box.LoadPostData(null, new System.Collections.Specialized.NameValueCollection { { box.UniqueID, "a\"b" } });
                // A List with no data renders only its NotText inside its div; both lists have
                // empty ids since none was set.
                List empty = new List { NotText = "none" };
                StringWriter sw = new StringWriter();
                list.RenderControl(new HtmlTextWriter(sw));
                empty.RenderControl(new HtmlTextWriter(sw));
                return sw + " " + string.Join(",", list.DataKey());
            });
            Assert.Equal("<table id=\"\"><tr class=\"alt\"><td title=\"5&quot;\">a<br />b</td><td title=\"5&quot;\"><a href=\"?a=1&amp;b=5&quot;\">k</a></td>" +
                "<td><input name=\"ctl00$ctl02\" type=\"checkbox\" Disabled></td></tr><tr><td>c</td><td><a href=\"?a=1&amp;b=\">k2</a></td>" +
                "<td><input name=\"ctl01$ctl02\" type=\"checkbox\" Disabled value=\"a&quot;b\" checked></td></tr></table><div id=\"\"><div> none</div></div> k,k2", html);
        }
    }
}
