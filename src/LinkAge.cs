/*
 * Renders a chain of cascading select lists over a hierarchical code table. Each level adds two
 * characters to a code that begins with the Default prefix. The selected code and its display text
 * travel in two hidden inputs. Those inputs are filled by client script loaded from
 * /LinkAgeReturn.ashx and read back in LoadPostData. On a postback with a Value, Render rebuilds
 * one select per level from cached option arrays, with each level's choice preselected.
 */
using System;
using System.Collections.Specialized;
using System.Text;
using System.Web.UI;
using System.Web;

namespace CyriRo
{
    /// <summary>
    /// LinkAge 联动
    /// </summary>
    [ValidationProperty("Value")]
    public class LinkAge : System.Web.UI.Control, IPostBackDataHandler
    {
        /// <summary>
        /// This is the table name passed to ZHXml.GetCacheArray and emitted as the div's tbname
        /// attribute.
        /// </summary>
        string _datatable;
        bool _isfather;
        string _default = "";
        string _fathertext = "";
        string _suntext = "";
        string _function = "";
        string _text;
        string _value;

        public string DataTable
        {
            set { _datatable = value; }
            get { return _datatable; }
        }
        /// <summary>
        /// 是否可以选择 父节类或子类都为某节点
        /// 适用于 子栏目同父栏目的节点。
        /// </summary>
        public bool IsFather
        {
            set { _isfather = value; }
            get { return _isfather; }
        }
        /// <summary>
        /// 默认值
        /// </summary>
        public string Default
        {
            // The code prefix shared by every value. With no Value, it is the key for the first
            // list's options.
            set { _default = value; }
            get { return _default; }
        }
        /// <summary>
        /// 父类默认text
        /// </summary>
        public string FatherText
        {
            set { _fathertext = value; }
            get { return _fathertext; }
        }
        /// <summary>
        /// 子类默认text ’如果IsFather 为False时不起作用‘
        /// </summary>
        public string Suntext
        {
            // A composite format whose {0} receives the parent entry's Text. It is used only for
            // levels above 0 when IsFather is true.
            set { _suntext = value; }
            get { return _suntext; }
        }
        public string Fun
        {
            set { _function = value; }
            // Quotes are backslash-escaped because the value is inserted into a single-quoted
            // JavaScript string in the onchange handler.
            get { return _function.Replace("'", "\\'"); }
        }
        public string Text
        {
            set { _text = value; }
            get { return _text; }
        }
        public string Value
        {
            set { _value = value; }
            // Holds the full code of the deepest selection: Default followed by two characters per
            // level.
            get { return _value; }
        }
        /// <summary>
        /// 选择的值
        /// </summary>
        private string[] FValue()
        {
            if (!string.IsNullOrEmpty(Value))
            {
                // Value must start with Default, and the remainder must have an even length,
                // because the array below holds one slot per two characters.
                string nvalue = Value.Substring(Default.Length);
                int n = nvalue.Length;
                int j = 0;
                // Trace: Default "", Value "010203" gives n = 6, a 3-slot array, and prefixes
                // "010203", "0102" and "01".
                string[] strvalue = new string[n / 2];
                while (n > 0)
                {
                    strvalue[j] = Default + nvalue.Substring(0, n);
                    n -= 2;
                    j++;
                }
                // Reversing puts the shortest prefix first, so index r is the selected code at
                // level r.
                Array.Reverse(strvalue);
                return strvalue;
            }
            return null;
        }
        private string[] FText()
        {
            if (!string.IsNullOrEmpty(Text))
            {
                return Text.Split(new string[] { " -> " }, StringSplitOptions.None);
            }
            return null;
        }
        /// <summary>
        /// 单个下拉的Option
        /// </summary>
        /// <param name="rank">列号0开始</param>
        /// <returns></returns>
        private string getOption(int rank)
        {
            string[] strvalue = FValue();

            StringBuilder sb = new StringBuilder(1000);
            //父选项
            if (rank == 0 && !string.IsNullOrEmpty(FatherText))
            {
                // An empty option value lets the first list stand for "nothing chosen".
                sb.AppendFormat(ZH.format, "<option value=\"\">{0}</option>", FatherText);
            }
            //子选项
            if (rank > 0 && IsFather)
            {
                // The previous level's selected code fetches its own entry, whose Text fills
                // Suntext.
                CacheOption[] father = ZHXml.GetCacheArray("DB", DataTable, strvalue[rank - 1], CacheType.OneName);
                sb.AppendFormat(ZH.format, "<option value=\"\">{0}</option>", string.Format(ZH.format, Suntext, father[0].Text));
            }

            // Options are fetched by the parent's code: Default for a first render, otherwise this
            // level's selection minus its last two characters. For example, "0102" gives parent
            // "01".
            CacheOption[] cos = ZHXml.GetCacheArray("DB", DataTable, string.IsNullOrEmpty(Value) ? Default : strvalue[rank].Substring(0, strvalue[rank].Length - 2), CacheType.MultiBottom);
            for (int I = 0; I < cos.Length; I++)
            {
                // An option is marked selected when its value equals this level's code from
                // FValue.
                sb.AppendFormat(ZH.format, "<option value=\"{0}\"{2}>{1}</option>", cos[I].Value, cos[I].Text, string.IsNullOrEmpty(Value) ? "" : strvalue[rank] == cos[I].Value ? " selected" : "");
            }
            return sb.ToString();
        }
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // This makes LoadPostData run on the next postback, so Value and Text are refreshed
            // from the hidden inputs.
            Page.RegisterRequiresPostBack(this);
            ClientScriptManager cs = Page.ClientScript;
            String script = "<script language=\"JavaScript\" src=\"/LinkAgeReturn.ashx\"></script>";
            // The key makes the script include appear once even when a page holds several LinkAge
            // controls.
            if (!cs.IsClientScriptBlockRegistered("xmlHttp_LinkAgeJScript"))
            {
                cs.RegisterClientScriptBlock(this.GetType(), "xmlHttp_LinkAgeJScript", script);
            }
        }
        protected override void Render(System.Web.UI.HtmlTextWriter writer)
        {
            //第一次
            if (string.IsNullOrEmpty(Value))
            {
                string code = "<div id=\"{0}_Div\" isfather=\"{1}\" suntext=\"{2}\" tbname=\"{3}\" default=\"{4}\"><input type=\"hidden\" id=\"{0}_Text\" name=\"{0}_Text\" onchange=\"TextChange('{0}', '{5}')\" /><input type=\"hidden\" id=\"{0}\" name=\"{0}\" /><select id=\"{0}_Select\" name=\"{0}_Select\" onchange=\"LinkAgeChange()\">{6}</select></div>";
                // On the first render, only the root select exists and the hidden inputs are
                // empty; deeper selects come from the client script.
                writer.Write(code, UniqueID, IsFather.ToString().ToLower(ZH.cinfo), Suntext, DataTable, Default, Fun, getOption(0));
                return;
            }

            StringBuilder sb = new StringBuilder(1000);
            // The loop starts at 1 because level 0 goes into the main template. With Value
            // "010203" it emits selects for levels 1 and 2.
            for (int I = 1; I < Value.Substring(Default.Length).Length / 2; I++)
            {
                // Each extra select's id and name join UniqueID with the result of ZH.Randow(8 +
                // I).
                sb.AppendFormat(ZH.format, "<select id=\"{0}_{1}\" name=\"{0}_{1}\" onchange=\"LinkAgeChange()\">{2}</select>", UniqueID, ZH.Randow(8 + I), getOption(I));
            }

            string htmlstr = "<div id=\"{0}_Div\" isfather=\"{1}\" suntext=\"{2}\" tbname=\"{3}\" default=\"{4}\"><input type=\"hidden\" id=\"{0}_Text\" name=\"{0}_Text\" value=\"{6}\" onchange=\"TextChange('{0}', '{8}')\" /><input type=\"hidden\" id=\"{0}\" name=\"{0}\" value=\"{7}\" /><select id=\"{0}_Select\" name=\"{0}_Select\" onchange=\"LinkAgeChange()\">{5}</select>{9}</div>";
            // Text and Value are attribute-encoded before they go into the hidden inputs' value
            // attributes.
            writer.Write(htmlstr, UniqueID, IsFather.ToString().ToLower(ZH.cinfo), Suntext, DataTable, Default, getOption(0), HttpUtility.HtmlAttributeEncode(Text), HttpUtility.HtmlAttributeEncode(Value), Fun, sb.ToString());

        }
        #region IPostBackDataHandler 成员

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            // Returning true reports a change, but that only reaches the empty
            // RaisePostDataChangedEvent.
            if (postCollection == null) { return true; }
            // The field names match the hidden inputs written by Render; a missing field leaves
            // Value null, so the next render is treated as a first render.
            Value = postCollection[UniqueID];
            Text = postCollection[UniqueID + "_Text"];
            // Returning false means no change event is ever raised for normal postbacks.
            return false;
        }

        public void RaisePostDataChangedEvent()
        {
        }
        #endregion
    }
}
