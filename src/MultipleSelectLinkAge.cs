/*
 * Renders a pop-up multi-select picker built from cached option lists for the table named in
 * DataTable. The picker holds a drop-down of top categories, a select-whole-category checkbox, the
 * sub-option checkboxes of the first category, and the boxes already chosen. OnPreRender registers
 * the control for postback and adds the shared client script and style block once per page. Render
 * fills a single format template, and LoadPostData copies the two hidden fields that template
 * writes back into Value and ValueDetail. Client-side functions named in the markup drive the
 * pop-up and keep those hidden fields current.
 */
using System;
using System.Web.UI;
using System.Text;
using System.Collections.Specialized;
using System.Web;
namespace CyriRo
{
    /// <summary>
    /// 链动框（多选）复选框（2012-8-30修订）
    /// </summary>
    [ValidationProperty("Value")]
    public class MultipleSelectLinkAge : Control, IPostBackDataHandler
    {
        private string _str1;
        private string _str2;
        private string _str3;
        private string _cssclass;
        private bool _newline;
        private string _datatable;
        private string _value;
        /// <summary>
        /// Comma-separated texts, matched by position with the options DefaultCheckBox lists for
        /// Value.
        /// </summary>
        private string _valuedetail;
        /// <summary>
        /// 输出标题前的HTML字符串
        /// </summary>
        public string Str1
        {
            get
            {
                return _str1;
            }
            set
            {
                _str1 = value;
            }
        }
        /// <summary>
        /// 输出标题前的HTML字符串
        /// </summary>
        public string Str2
        {
            get
            {
                return _str2;
            }
            set
            {
                _str2 = value;
            }
        }
        /// <summary>
        /// 输出选项下的HTML字符串
        /// </summary>
        public string Str3
        {
            get
            {
                return _str3;
            }
            set
            {
                _str3 = value;
            }
        }
        /// <summary>
        /// 输出div的class类
        /// </summary>
        public string CssClass
        {
            get
            {
                return _cssclass;
            }
            set
            {
                _cssclass = value;
            }
        }

        /// <summary>
        /// 输出框体的布局
        /// </summary>
        public bool NewLine
        {
            get
            {
                return _newline;
            }
            set
            {
                _newline = value;
            }
        }

        /// <summary>
        /// 访问的表
        /// </summary>
        public string DataTable
        {
            get
            {
                return _datatable;
            }
            set
            {
                _datatable = value;
            }
        }
        /// <summary>
        /// 输出的值
        /// </summary>
        public string Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }
        /// <summary>
        /// 输出的值
        /// </summary>
        public string ValueDetail
        {
            get
            {
                return _valuedetail;
            }
            set
            {
                _valuedetail = value;
            }
        }

        /// <summary>
        /// 获取数据
        /// </summary>
        /// <returns></returns>
        private string DataSourceToString()
        {
            // Each cached option becomes one option element for the category drop-down, which
            // Render places at {5} in the template.
            StringBuilder sb = new StringBuilder(1500);
            CacheOption[] t = ZHXml.GetCacheArray("DB", DataTable, "", CacheType.MultiBottom);
            for (int i = 0; i < t.Length; i++)
            {
                sb.AppendFormat(ZH.format, "<option value=\"{0}\">{1}</option>\r\n", t[i].Value, t[i].Text);
            }
            return sb.ToString();
        }

        private string getCheckBoxs(string svalue)
        {
            StringBuilder sb = new StringBuilder(1500);
            
            // svalue chooses which category's sub-options are fetched. Ids take the form
            // UniqueID_value so that each label targets its own box.
            CacheOption[] t = ZHXml.GetCacheArray("DB", DataTable, svalue, CacheType.MultiBottom);
            for (int i = 0; i < t.Length; i++)
            {
                sb.AppendFormat(ZH.format, "<span><input type=\"checkbox\" id=\"{0}_{1}\" /><label for=\"{0}_{1}\">{2}</label></span>\r\n",
                    UniqueID,t[i].Value,t[i].Text);
            }
            return sb.ToString();
        }
        /// <summary>
        /// 获取最左侧栏目
        /// </summary>
        /// <returns></returns>
        private CacheOption getOneCheckBox()
        {
            // Only the first entry is used. When there is none, an empty CacheOption is returned
            // so Render can still read its Value and Text.
            CacheOption[] t = ZHXml.GetCacheArray("DB", DataTable,"", CacheType.MultiOneBottom);
            if (t.Length > 0)
                return t[0];
            else
                return new CacheOption();
        }

        private string DefaultCheckBox()
        {
            StringBuilder sb = new StringBuilder(1500);
            // Options are looked up by the current Value, and each is written already checked with
            // the matching ValueDetail entry in its value attribute.
            CacheOption[] t = ZHXml.GetCacheArray("DB", DataTable, Value,CacheType.ValueOne);
            // A null ValueDetail becomes one empty entry. Positions past the end get an empty
            // value, so ValueDetail a,b with three options leaves the third value empty.
            string[] detal = (ValueDetail ?? "").Split(',');
            for (int i = 0; i < t.Length; i++)
            {
                sb.AppendFormat(ZH.format, 
                    "<span><input id=\"t_{0}_{1}\" type=\"checkbox\" value=\"{2}\" checked=\"true\"/><label for=\"t_{0}_{1}\">{3}</label></span>\r\n",
                    UniqueID, t[i].Value, HttpUtility.HtmlAttributeEncode(i < detal.Length ? detal[i] : ""), t[i].Text);
            }
            return sb.ToString();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // This makes LoadPostData run on every postback, even when the hidden field named
            // UniqueID is absent from the form.
            Page.RegisterRequiresPostBack(this);
            string htmlstr = "<script language=\"JavaScript\" src=\"/MutipleSelectReturn.ashx?JS\"></script>\r\n" +
               "<style type=\"text/css\">@import url(\"/MutipleSelectReturn.ashx?CSS\");</style>\r\n"+
               "<div id=\"MultipleSelectBgDiv\"></div>";
            ClientScriptManager csm = Page.ClientScript;
            // The fixed key means several pickers on one page share a single script and style
            // block.
            if (!csm.IsClientScriptBlockRegistered("xmlHttp_MutipleSelectJScript"))
            {
                csm.RegisterClientScriptBlock(this.GetType(), "xmlHttp_MutipleSelectJScript", htmlstr);
            }
        }
        protected override void Render(HtmlTextWriter writer)
        {
            // The first top-level category supplies the whole-category checkbox value and text at
            // {6} and {7}, and the sub-options preloaded at {8}.
            CacheOption box = getOneCheckBox();
            // This is emitted as {15} only when Value is set, after the markup, so the client
            // function can act on the preselected boxes.
            string htmlscript = "<script language=\"javascript\" type=\"text/javascript\">MultipleSelectCheckSun('{0}');</script>";
            // Placeholders: {0} UniqueID, {1} DataTable, {2} optional class attribute, {3} Str1,
            // {4} Str2, {9} Str3, {10} " hid" when nothing is chosen, {11} and {12} preselected
            // boxes, {13} and {14} encoded hidden values, {16} " fl" unless NewLine. Any literal
            // brace added here must be doubled, or the format call throws.
            string htmlstr = "<div id=\"{0}_Div\" tbname=\"{1}\"{2}>\r\n" +
                "    <a name=\"{0}_Anchor\" href=\"javascript:;\" onclick=\"MultipleSelectShow('{0}')\" class=\"MultipleSelectA{16}\">选择/修改</a>\r\n" +
                "    <input type=\"hidden\" id=\"{0}\" name=\"{0}\" value=\"{13}\" />\r\n" +
               "    <input type=\"hidden\" id=\"{0}_ValueDetal\" name=\"{0}_ValueDetal\" value=\"{14}\" />    \r\n" +
                "    <div class=\"MultipleSelect\" id=\"{0}_mLayer\"><iframe frameborder=\"0\" src=\"about:blank\"></iframe>\r\n" +
                "        <div class=\"MSmTitle\">\r\n" +
                "            <span>{3}(最多可选5项)</span>\r\n" +
                "            <a href=\"javascript:;\" onclick=\"MultipleSelectSetClose('{0}')\">关闭</a>\r\n" +
                "            <a href=\"javascript:;\" onclick=\"MultipleSelectSetValue('{0}')\">确定</a>\r\n" +
                "        </div>\r\n" +
                "        <div id=\"{0}_mLayer0\" class=\"MSmLayer0\">\r\n" +
                "            {4}\r\n"+
                "            <select id=\"{0}_M\" onchange=\"MSChange('{0}')\">\r\n"+
                "                {5}\r\n"+
                "            </select>\r\n" +
                "        </div>\r\n" +
                "        <div id=\"{0}_mLayer1\" class=\"MSmLayer1\">\r\n" +
                "            <input type=\"checkbox\" id=\"{0}_all\" onclick=\"MSi_allClick('{0}')\" value=\"{6}\"/><label for=\"{0}_all\">{7}</label>\r\n" +
                "            <span class=\"red\">(选择此大类,将包括以下全部小类)</span>\r\n" +
                "        </div>\r\n" +
                "        <div id=\"{0}_mLayer2\" class=\"MSmLayer2\">\r\n" +
                "            {8}\r\n" +
                "        </div>\r\n" +
                "        <div class=\"cb\"></div>\r\n" +
                "        <div id=\"{0}_mLayer3\" class=\"MSmLayer3{10}\">{9}</div>\r\n" +
                "        <div id=\"{0}_mLayer4\" class=\"MSmLayer4{10}\">{11}</div>\r\n" +
                "        <div class=\"cb\"></div>\r\n" +
                "    </div>\r\n" +
                "    <div id=\"{0}_Show\" class=\"MSShow{10}{16}\">{12}</div>\r\n" +
                "</div>{15}";
            // DefaultCheckBox is evaluated twice, once for the hidden layer and once for the
            // visible summary, so both start with the same checked boxes.
            writer.Write(htmlstr, UniqueID,
                DataTable,
                string.IsNullOrEmpty(CssClass) ? "" : " class=\"" + CssClass + "\"", Str1, Str2, DataSourceToString(),box.Value,box.Text,
                getCheckBoxs(box.Value), Str3,
                string.IsNullOrEmpty(Value) ? " hid" : "",
                string.IsNullOrEmpty(Value)?"":DefaultCheckBox(),
                string.IsNullOrEmpty(Value) ? "" : DefaultCheckBox(),
                HttpUtility.HtmlAttributeEncode(Value),
                HttpUtility.HtmlAttributeEncode(ValueDetail),
                string.IsNullOrEmpty(Value) ? "" : string.Format(ZH.format,htmlscript,UniqueID),
                NewLine ? "" : " fl"
                );
        }

        #region IPostBackDataHandler 成员
        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            if (postCollection == null) return true;
            // These names must stay in step with the hidden inputs {0} and {0}_ValueDetal in the
            // template; a missing field yields null.
            Value = postCollection[UniqueID];
            ValueDetail = postCollection[UniqueID + "_ValueDetal"];
            // Returning false means RaisePostDataChangedEvent is never requested when form data is
            // present.
            return false;
        }

        public void RaisePostDataChangedEvent()
        {

        }

        #endregion
    }
}
