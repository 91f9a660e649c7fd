/*
 * Tests the region linkage helpers against the seeded region table, where each level adds two
 * digits to the code (01 广东, 0101 广州, 010101 天河区). It covers ZHXml.GetCacheArray for each
 * CacheType, the cascading selects and the multi-select checkboxes on Default.aspx before and
 * after a postback, and the two .ashx handlers, which answer with the children of a code and also
 * serve their client scripts and styles.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;

namespace CyriRo.Tests
{
    public class LinkAgeTests
    {
        /// <summary>
        /// Each option as text followed by value, joined by commas, so a result compares as one
        /// string.
        /// </summary>
        static string Options(CacheOption[] options)
        {
            return string.Join(",", Array.ConvertAll(options, o => o.Text + o.Value));
        }

        [Fact]
        public void CacheArrayAnswersEachCacheType()
        {
            // The results line up with the expected array below; the order of calls and of
            // expected strings must stay matched.
            string[] found = (string[])Site.Run(() => new[] {
                Options(ZHXml.GetCacheArray("DB", "region", "0101", CacheType.SingleTop)),
                Options(ZHXml.GetCacheArray("DB", "region", "010101", CacheType.MultiTop)),
                Options(ZHXml.GetCacheArray("DB", "region", "0101", CacheType.MultiTop)),
                Options(ZHXml.GetCacheArray("DB", "region", "01", CacheType.MultiOneBottom)),
                Options(ZHXml.GetCacheArray("DB", "region", "", CacheType.MultiBottom)),
                Options(ZHXml.GetCacheArray("DB", "region", "0102", CacheType.MultiMiddle)),
                Options(ZHXml.GetCacheArray("DB", "region", "0102", CacheType.MultiMiddleNotContainingThis)),
                Options(ZHXml.GetCacheArray("DB", "region", "0201", CacheType.OneName)),
                Options(ZHXml.GetCacheArray("DB", "region", "010101", CacheType.OneNameFull)),
                Options(ZHXml.GetCacheArray("DB", "region", "0201,0101", CacheType.ValueOne)),
                Options(ZHXml.GetCacheArray("DB", "region;drop table region", "", CacheType.MultiBottom)) });
            // In order: SingleTop on 0101 gives its parent; MultiTop on 010101 gives the level of
            // its parent, and on 0101 nothing; MultiOneBottom on 01 gives only 广州 of its two
            // children; MultiBottom on an empty value gives the top level; MultiMiddle on 0102
            // gives its level including itself, and NotContainingThis only the other one; OneName
            // gives one name, OneNameFull the whole path joined by " -> "; ValueOne returns the
            // listed codes with 0101 ahead of 0201; a table name carrying more than a name gives
            // nothing.
            Assert.Equal(new[] { "广东01", "广州0101,深圳0102", "", "广州0101", "广东01,浙江02,江苏03", "广州0101,深圳0102", "广州0101",
                "杭州0201", "广东 -> 广州 -> 天河区010101", "广州0101,杭州0201", "" }, found);
        }

        [Fact]
        public void ChosenValuesRenderEachLevelAndComeBackOnPostback()
        {
            string html = Site.Get("Default.aspx").Text;
            // Before any choice only the first level is rendered, with the placeholder option and
            // nothing selected.
            Assert.Contains("<select id=\"Area_Select\" name=\"Area_Select\" onchange=\"LinkAgeChange()\"><option value=\"\">请选择省份</option><option value=\"01\">广东</option><option value=\"02\">浙江</option><option value=\"03\">江苏</option></select></div>", html);
            Assert.Contains("<script language=\"JavaScript\" src=\"/LinkAgeReturn.ashx\"></script>", html);
            Assert.Contains("<input type=\"checkbox\" id=\"Cats_all\" onclick=\"MSi_allClick('Cats')\" value=\"01\"/><label for=\"Cats_all\">广东</label>", html);
            Assert.Contains("<div id=\"Cats_mLayer2\" class=\"MSmLayer2\">\r\n            <span><input type=\"checkbox\" id=\"Cats_0101\" /><label for=\"Cats_0101\">广州</label></span>\r\n<span><input type=\"checkbox\" id=\"Cats_0102\" />", html);

            // The posted text values carry double quotes to check that they come back encoded in
            // attributes and in the chosen span.
            html = new Form(Site.Get("Default.aspx")).Field("Area", "010101").Field("Area_Text", "广东 -> 广州 -> \"天河区\"")
                .Field("Cats", "0101,0201").Field("Cats_ValueDetal", "广州,\"杭州\"").Field("Choose", "提交地区").Post("Default.aspx").Text;
            Assert.Contains("<span id=\"chosen\">Area: 010101 广东 -&gt; 广州 -&gt; &quot;天河区&quot;; Cats: 0101,0201 广州,&quot;杭州&quot;</span>", html);
            Assert.Contains("<input type=\"hidden\" id=\"Area_Text\" name=\"Area_Text\" value=\"广东 -> 广州 -> &quot;天河区&quot;\" onchange=\"TextChange('Area', '')\" /><input type=\"hidden\" id=\"Area\" name=\"Area\" value=\"010101\" />", html);
            Assert.Contains("<option value=\"01\" selected>广东</option>", html);
            // After the postback each level of 010101 gets its own select with the chosen option
            // selected; the ids end in word characters whose count grows by one per level, 9 and
            // then 10.
            Assert.Matches("<select id=\"Area_\\w{9}\" name=\"Area_\\w{9}\" onchange=\"LinkAgeChange\\(\\)\"><option value=\"\">全部广东</option><option value=\"0101\" selected>广州</option><option value=\"0102\">深圳</option></select>" +
                "<select id=\"Area_\\w{10}\" name=\"Area_\\w{10}\" onchange=\"LinkAgeChange\\(\\)\"><option value=\"\">全部广州</option><option value=\"010101\" selected>天河区</option><option value=\"010102\">越秀区</option></select></div>", html);
            // The posted Cats codes and names come back as checked boxes, with the quoted name
            // encoded in value but shown without quotes in the label.
            Assert.Contains("<div id=\"Cats_mLayer4\" class=\"MSmLayer4\"><span><input id=\"t_Cats_0101\" type=\"checkbox\" value=\"广州\" checked=\"true\"/><label for=\"t_Cats_0101\">广州</label></span>\r\n" +
                "<span><input id=\"t_Cats_0201\" type=\"checkbox\" value=\"&quot;杭州&quot;\" checked=\"true\"/><label for=\"t_Cats_0201\">杭州</label></span>\r\n</div>", html);
            Assert.Contains("<input type=\"hidden\" id=\"Cats_ValueDetal\" name=\"Cats_ValueDetal\" value=\"广州,&quot;杭州&quot;\" />", html);
            Assert.Contains("<div id=\"Cats_Show\" class=\"MSShow fl\"><span><input id=\"t_Cats_0101\"", html);
            Assert.Contains("</div><script language=\"javascript\" type=\"text/javascript\">MultipleSelectCheckSun('Cats');</script>", html);
        }

        [Fact]
        public void HandlersAnswerTheChildrenOfAValue()
        {
            // The body is XML naming the type of answer, the parent code and the table; list
            // answers with a script array of the children as name and code pairs.
            Assert.Equal("var list = new Array (new Array(\"广州\",\"0101\"),new Array(\"深圳\",\"0102\"));",
                Site.Post("LinkAgeReturn.ashx", "<r><type>list</type><value>01</value><tbname>region</tbname></r>").Text);
            // 03 has no children, so the array is empty; a body that is not complete XML gives an
            // empty answer.
            Assert.Equal("var list = new Array ();", Site.Post("LinkAgeReturn.ashx", "<r><type>list</type><value>03</value><tbname>region</tbname></r>").Text);
            Assert.Equal("", Site.Post("LinkAgeReturn.ashx", "<r><type>list").Text);
            // setValue answers with one select per level down to 0201, the value's ancestor 02
            // selected in the first and 0201 in the second.
            Assert.Matches("^<select id=\"\\w{8}\" name=\"\\w{8}\"><option value=\"01\">广东</option><option value=\"02\" selected>浙江</option><option value=\"03\">江苏</option></select>" +
                "<select id=\"\\w{9}\" name=\"\\w{9}\"><option value=\"0201\" selected>杭州</option><option value=\"0202\">宁波</option></select>$",
                Site.Post("LinkAgeReturn.ashx", "<r><type>setValue</type><value>0201</value><tbname>region</tbname><default></default></r>").Text);
            // This handler takes parent code and table separated by a bar; a third part makes the
            // answer empty.
            Assert.Equal("var list = new Array (new Array(\"杭州\",\"0201\"),new Array(\"宁波\",\"0202\"));", Site.Post("MutipleSelectReturn.ashx", "02|region").Text);
            Assert.Equal("", Site.Post("MutipleSelectReturn.ashx", "02|region|x").Text);
        }

        [Fact]
        public void LinkAgeReturnServesItsScript()
        {
            // A GET without a body serves the script itself as text/plain.
            Reply script = Site.Get("LinkAgeReturn.ashx");
            Assert.StartsWith("text/plain", script.ContentType);
            Assert.Contains("function LinkAgeChange()", script.Text);
        }

        [Fact]
        public void MutipleSelectReturnServesItsClientFiles()
        {
            // Each row gives the query string, the expected start of the content type and text the
            // file must contain; an empty query serves the main script.
            foreach (string[] file in new[] {
                new[] { "", "application/x-javascript", "function MSChange(id)" }, new[] { "JS", "application/x-javascript", "function MultipleSelectSetValue(id)" },
                new[] { "CSS", "text/css", ".MultipleSelect {" }, new[] { "FHTC", "text/x-component", "MSi_allClick" }, new[] { "FXML", "text/xml", "MSi_allClick" },
                new[] { "SHTC", "text/x-component", "MSi_sunClick" }, new[] { "SXML", "text/xml", "MSi_sunClick" },
                new[] { "MHTC", "text/x-component", "MSi_msgClick" }, new[] { "MXML", "text/xml", "MSi_msgClick" } })
            {
                Reply reply = Site.Get("MutipleSelectReturn.ashx", file[0]);
                Assert.StartsWith(file[1], reply.ContentType);
                Assert.Contains(file[2], reply.Text);
            }
        }
    }
}
