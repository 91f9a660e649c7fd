/*
 * Renders one cell of a data-bound list as a td or an li, depending on the grandparent List's
 * IsTable flag. Lia wraps the cell text in an anchor whose href comes from row data, while LI
 * writes the text alone. Both expect to sit directly inside a ListItem whose DataItem is an object
 * array. Title, Text and Href return an explicitly set value when there is one. Otherwise they
 * compute it from that row through LI.getFieldText, which reads columns by index, applies
 * per-column fallbacks, XML lookups, formats and truncation, then merges the results through one
 * composite format. Each property read recomputes its value.
 */
namespace CyriRo
{
    /// <summary>
    /// Linked cell: it uses the same column-driven text as LI, plus an anchor built from LinkA, Par
    /// and the A-prefixed properties. Parent must be a ListItem and Parent.Parent a List, because
    /// the property getters and Render cast to those types.
    /// </summary>
    public class Lia : System.Web.UI.Control, System.Web.UI.INamingContainer
    {
        string _cssClass;
        string _width;
        string _field;
        /// <summary>
        /// The default "{0}" shows only the first column listed in Field; any further columns need
        /// their own placeholders here.
        /// </summary>
        string _fieldformat = "{0}";
        string _titleformat = "{0}";
        /// <summary>
        /// FieldNothing, FieldLength, XmlNode and XmlAttribute start as "" rather than null because
        /// getFieldText calls Split on each of them unconditionally.
        /// </summary>
        string _fieldnothing = "";
        string _fieldlength = "";
        string _xmlnode = "";
        string _xmlattribute = "";
        string _title = "";
        /// <summary>
        /// "{0}" counts as no conversion, since getFieldText skips its type-specific formatting for
        /// that exact entry.
        /// </summary>
        string _stringformat = "{0}";
        /// <summary>
        /// These are the link counterparts of _xmlnode and _xmlattribute, used only when Href is
        /// computed from the Par columns.
        /// </summary>
        string _linkxmlnode = "";
        string _linkxmlattribute = "";
        string _text;
        string _titlefield;
        string _url;
        string _par;
        string _AcssClass;
        string _target;
        string _astyle;
        string _href;
        string _style;
        bool _wipehtml;//显示文字滤html
        string _other;

        //*******************************************************************
        //Name：CssClass         /// <summary>        /// 样式表类        /// </summary>        /// <remarks>2008-5-3</remarks>
        //*******************************************************************
        public string CssClass
        {
            set { _cssClass = value; }
            get { return _cssClass; }
        }
        //*******************************************************************
        //Name：Width          /// <summary>        /// 列长度        /// </summary>        /// <remarks>2008-5-3</remarks>
        //*******************************************************************
        public string Width
        {
            set { _width = value; }
            get { return _width; }
        }
        //*******************************************************************
        //Name：Field          /// <summary>        /// 字段 | 用","分割  属性：DataItem        /// </summary>        /// <remarks>2008-5-3</remarks>
        //*******************************************************************
        public string Field
        {
            // Holds comma-separated column indexes into the row array, each read with int.Parse.
            // The i-th index fills placeholder {i} of Fieldformat. For example, "3,1" with "{0}
            // ({1})" gives "row[3] (row[1])".
            set { _field = value; }
            get { return _field; }
        }
        //*******************************************************************
        //Name：FieldFormat         /// <summary>        /// 列格式化        /// </summary>        /// <remarks>2006-11-30</remarks>
        //*******************************************************************
        public string Fieldformat
        {
            // This composite format is applied once to all column values. It may not use a
            // placeholder number at or above the number of columns in Field, or string.Format
            // throws a FormatException.
            set { _fieldformat = value; }
            get { return _fieldformat; }
        }
        //*******************************************************************
        //Name：TitleFormat         /// <summary>        /// 提示文字格式化        /// </summary>        /// <remarks>2008-4-4</remarks>
        //*******************************************************************
        public string Titleformat
        {
            set { _titleformat = value; }
            get { return _titleformat; }
        }
        //*******************************************************************
        //Name：XmlNode         /// <summary>        /// Xml节点，暂时不支持数据库字段,只支持直接 | 用","分割        /// </summary>        /// <remarks>2008-5-3</remarks>
        //*******************************************************************
        public string XmlNode
        {
            // Takes a comma list aligned by position with Field. A nonempty entry i sends column
            // i's text through ZHXml.GetXmlText, and an empty or missing entry leaves that column
            // unchanged.
            set { _xmlnode = value; }
            get { return _xmlnode; }
        }
        //*******************************************************************
        //Name：XmlAttribute         /// <summary>        /// Xml节点属性        /// </summary>        /// <remarks>2008-5-3</remarks>
        //*******************************************************************
        public string XmlAttribute
        {
            // Entry i is consulted only when XmlNode entry i is nonempty; it then selects the
            // three-argument GetXmlText call.
            set { _xmlattribute = value; }
            get { return _xmlattribute; }
        }
        //*******************************************************************
        //Name：LinkXmlNode         /// <summary>        /// Xml节点        /// </summary>        /// <remarks>2008-10-12</remarks>
        //*******************************************************************
        public string LinkXmlNode
        {
            // Plays the same role as XmlNode, but for the Par columns while Href is computed.
            set { _linkxmlnode = value; }
            get { return _linkxmlnode; }
        }
        //*******************************************************************
        //Name：LinkXmlAttribute         /// <summary>        /// Xml节点属性        /// </summary>        /// <remarks>2008-10-12</remarks>
        //*******************************************************************
        public string LinkXmlAttribute
        {
            set { _linkxmlattribute = value; }
            get { return _linkxmlattribute; }
        }
        //*******************************************************************
        //Name：FieldNothing         /// <summary>        /// [列为空时]显示列的内容        /// </summary>        /// <remarks>2006-11-30</remarks>
        //*******************************************************************
        public string FieldNothing
        {
            // Entry i replaces column i only when its text is empty. A replacement skips the XML,
            // format and length steps, so it appears exactly as written.
            set { _fieldnothing = value; }
            get { return _fieldnothing; }
        }
        //*******************************************************************
        //Name：LinkA         /// <summary>        /// 链接 (?&=的判断用put替换)        /// </summary>        /// <remarks>2006-11-30</remarks>
        //*******************************************************************
        public string LinkA
        {
            // This is the composite format for the link, and its placeholders are filled by the
            // Par columns in order. For example, "show.aspx?id={0}" with Par "0" and row[0] = 42
            // gives "show.aspx?id=42".
            set { _url = value; }
            get { return _url; }
        }
        //*******************************************************************
        //Name：Par         /// <summary>        /// 链接参数 | 用","分割  属性：DataItem        /// </summary>        /// <remarks>2008-5-3</remarks>
        //*******************************************************************
        public string Par
        {
            // Lists the column indexes feeding LinkA's placeholders. When it is null, Href
            // computes to "" and Render writes no href attribute.
            set { _par = value; }
            get { return _par; }
        }
        //*******************************************************************
        //Name：ACssClass         /// <summary>        /// A链接样式类        /// </summary>        /// <remarks>2008-5-3</remarks>
        //*******************************************************************
        public string ACssClass
        {
            set { _AcssClass = value; }
            get { return _AcssClass; }
        }
        //*******************************************************************
        //Name：Target         /// <summary>        /// A链接 Target属性        /// </summary>        /// <remarks>2008-5-3</remarks>
        //*******************************************************************
        public string Target
        {
            set { _target = value; }
            get { return _target; }
        }
        //*******************************************************************
        //Name：WipeHtml         /// <summary>        /// 显示文字滤html        /// </summary>        /// <remarks>2008-5-7</remarks>
        //*******************************************************************
        public bool WipeHtml
        {
            // Affects Text only. Title also receives this flag, but it calls getFieldText with
            // istext false, which ignores it.
            set { _wipehtml = value; }
            get { return _wipehtml; }
        }
        //*******************************************************************
        //Name：FieldLength         /// <summary>        /// 截取长度        /// </summary>        /// <remarks>2008-5-31</remarks>
        //*******************************************************************
        public string FieldLength
        {
            // Takes per-column truncation lengths parsed with int.Parse. Empty entries leave a
            // column uncut, so ",,12" truncates only the third column.
            set { _fieldlength = value; }
            get { return _fieldlength; }
        }
        //*******************************************************************
        //Name：StringFormat         /// <summary>        /// 列转换格式化  字符类型 {0}        /// </summary>        /// <remarks>2008-10-12</remarks>
        //*******************************************************************
        public string StringFormat
        {
            // Takes per-column .NET format strings such as "yyyy-MM-dd" or "0.00". Each is applied
            // only when the column value is exactly a DateTime, double, float, int or decimal;
            // other types pass through as their ToString text.
            set { _stringformat = value; }
            get { return _stringformat; }
        }
        //*******************************************************************
        //Name：Style          /// <summary>        /// style        /// </summary>        /// <param name="Style"></param>        /// <remarks>2008-5-28</remarks>
        //*******************************************************************
        public string Style
        {
            set { _style = value; }
            get { return _style; }
        }
        //*******************************************************************
        //Name：AStyle          /// <summary>        /// A标签style        /// </summary>        /// <param name="AStyle"></param>        /// <remarks>2008-5-28</remarks>
        //*******************************************************************
        public string AStyle
        {
            set { _astyle = value; }
            get { return _astyle; }
        }
        //*******************************************************************
        //Name：Other          /// <summary>        /// 添加到td的其它属性    |不直接输出后面加空格         /// </summary>        /// <param name="Other"></param>        /// <remarks>2008-5-31</remarks>
        //*******************************************************************
        public string Other
        {
            // Written after a single space inside the opening cell tag, exactly as given, so one
            // string can carry several attributes.
            set { _other = value; }
            get { return _other; }
        }
        //*******************************************************************
        //Name：TitleField         /// <summary>        /// 显示Title的列 | 用","分割  属性：DataItem    优先        /// </summary>        /// <remarks>2008-5-31</remarks>
        //*******************************************************************
        public string TitleField
        {
            // Lists the comma-separated column indexes used for the title. It is consulted only
            // when Title has no explicitly set value.
            set { _titlefield = value; }
            get { return _titlefield; }
        }
        //*******************************************************************
        //Name：Title         /// <summary>        /// Title        /// </summary>        /// <remarks>2008-5-31</remarks>
        //*******************************************************************
        public string Title
        {
            set { _title = value; }
            get
            {
                // When TitleField is null this computes "", and Render then omits the title
                // attribute. No FieldLength is passed, so titles are never truncated.
                if (string.IsNullOrEmpty(_title))
                {
                    return LI.getFieldText((object[])((ListItem)this.Parent).DataItem, this.TitleField, this.FieldNothing, this.XmlNode, this.XmlAttribute, this.StringFormat, "", Titleformat, this.WipeHtml, false, false);
                }
                else
                {
                    return _title;
                }
            }
        }
        //*******************************************************************
        //Name：Text         /// <summary>        /// 列类容        /// </summary>        /// <remarks>2008-5-5</remarks>
        //*******************************************************************
        public string Text
        {
            set { _text = value; }
            get
            {
                // An empty or null _text falls back to the row, so assigning "" restores the
                // computed text. istext is true here, so WipeHtml applies, but line-break
                // conversion is fixed off for Lia.
                if (string.IsNullOrEmpty(_text))
                {
                    return LI.getFieldText((object[])((ListItem)this.Parent).DataItem, this.Field, this.FieldNothing, this.XmlNode, this.XmlAttribute, this.StringFormat, this.FieldLength, this.Fieldformat, this.WipeHtml, false, true);
                }
                else
                {
                    return _text;
                }
            }
        }
        //*******************************************************************
        //Name：Href         /// <summary>        /// 链接        /// </summary>        /// <remarks>2008-5-5</remarks>
        //*******************************************************************
        public string Href
        {
            get
            {
                // Passes "" for StringFormat and FieldLength, so link values are never
                // type-formatted or truncated. istext is false, so no HTML filtering applies.
                if (string.IsNullOrEmpty(_href))
                {
                    return LI.getFieldText((object[])((ListItem)this.Parent).DataItem, this.Par, this.FieldNothing, this.LinkXmlNode, this.LinkXmlAttribute, "", "", LinkA, false, false, false);
                }
                else
                {
                    return _href;
                }
            }
            set
            {
                _href = value;
            }
        }
        protected override void Render(System.Web.UI.HtmlTextWriter writer)
        {
            // The control must be a grandchild of a List; any other layout makes this cast throw
            // InvalidCastException.
            List list = (List)this.Parent.Parent;
            // The closing tag at the end repeats the same IsTable test, so the opening and closing
            // tags always match.
            writer.Write(list.IsTable ? "<td" : "<li");
            if (!string.IsNullOrEmpty(CssClass))
            {
                writer.Write(" class=\"" + this.CssClass + "\"");
            }
            if (!string.IsNullOrEmpty(Width))
            {
                writer.Write(" width=\"" + this.Width + "\"");
            }
            if (!string.IsNullOrEmpty(Style))
            {
                writer.Write(" style=\"" + this.Style + "\"");
            }
            // Title is read twice here, once for the check and once for the write, and each read
            // recomputes it from the row.
            if (!string.IsNullOrEmpty(this.Title))
            {
                // HtmlAttributeEncode escapes quotes and ampersands, so row text cannot end the
                // title attribute early.
                writer.Write(" title=\"" + System.Web.HttpUtility.HtmlAttributeEncode(this.Title) + "\"");
            }
            if (!string.IsNullOrEmpty(Other))
            {
                writer.Write(" " + Other);
            }
            // The anchor is always emitted; when Href is empty it simply has no href attribute.
            writer.Write("><a");
            if (!string.IsNullOrEmpty(this.Href))
            {
                // Encoding turns "&" in query strings into "&amp;", which browsers decode back
                // when following the link.
                writer.Write(" href=\"" + System.Web.HttpUtility.HtmlAttributeEncode(this.Href) + "\"");
            }
            if (!string.IsNullOrEmpty(AStyle))
            {
                writer.Write(" style=\"" + this.AStyle + "\"");
            }
            if (!string.IsNullOrEmpty(Target))
            {
                writer.Write(" target=\"" + this.Target + "\"");
            }
            if (!string.IsNullOrEmpty(ACssClass))
            {
                writer.Write(" class=\"" + this.ACssClass + "\"");
            }
            writer.Write(">");
            // Text is written as returned. WipeHtml is the only filtering applied to it.
            writer.Write(this.Text);
            //绑定
            base.Render(writer);

            // Child controls were rendered just before this, so they appear inside the link after
            // Text.
            writer.Write("</a>");
            writer.Write(list.IsTable ? "</td>" : "</li>");
        }
    }

    /// <summary>
    /// Li 列表
    /// </summary>
    public class LI : System.Web.UI.Control, System.Web.UI.INamingContainer
    {
        string _cssClass;
        string _width;
        string _field;
        string _fieldformat = "{0}";
        string _titleformat = "{0}";
        string _fieldnothing = "";
        string _fieldlength = "";
        string _xmlnode = "";
        string _xmlattribute = "";
        string _title = "";
        string _stringformat = "{0}";
        string _text;
        string _titlefield;
        string _style;
        bool _wipehtml;//显示文字滤html
        /// <summary>
        /// When set, Text is passed through ZH.ToHtml after any WipeHtml step; Title never receives
        /// this flag.
        /// </summary>
        bool _isbr;
        string _other;

        /// <summary>
        /// CSS类
        /// </summary>
        public string CssClass
        {
            set { _cssClass = value; }
            get { return _cssClass; }
        }
        /// <summary>
        /// 宽度
        /// </summary>
        public string Width
        {
            set { _width = value; }
            get { return _width; }
        }
        /// <summary>
        /// 分割字段 | 用","分割  
        /// <example>属性：DataItem</example>
        /// </summary>
        public string Field
        {
            set { _field = value; }
            get { return _field; }
        }
        /// <summary>
        /// 列格式化 0,2,1 默认{0}
        /// </summary>
        public string Fieldformat
        {
            // Works like Lia's Fieldformat: placeholder {i} takes the i-th column named in Field.
            set { _fieldformat = value; }
            get { return _fieldformat; }
        }
        /// <summary>
        /// 提示文字格式化 0 默认{0}
        /// </summary>
        public string Titleformat
        {
            set { _titleformat = value; }
            get { return _titleformat; }
        }
        /// <summary>
        /// [列为空时]显示列的内容
        /// </summary>
        public string FieldNothing
        {
            set { _fieldnothing = value; }
            get { return _fieldnothing; }
        }
        /// <summary>
        /// 截取长度 0,0,12 可为空 不截取
        /// </summary>
        public string FieldLength
        {
            // Uses the same positional rule as in Lia: an empty entry means no cut for that
            // column.
            set { _fieldlength = value; }
            get { return _fieldlength; }
        }
        /// <summary>
        /// Xml节点，暂时不支持数据库字段,只支持直接 | 用","分割 
        /// </summary>
        public string XmlNode
        {
            set { _xmlnode = value; }
            get { return _xmlnode; }
        }
        /// <summary>
        /// Xml节点属性
        /// </summary>
        public string XmlAttribute
        {
            set { _xmlattribute = value; }
            get { return _xmlattribute; }
        }
        //*******************************************************************
        //Name：StringFormat         /// <summary>        /// 列转换格式化  字符类型 {0}        /// </summary>        /// <remarks>2008-10-12</remarks>
        //*******************************************************************
        public string StringFormat
        {
            set { _stringformat = value; }
            get { return _stringformat; }
        }
        //*******************************************************************
        //Name：WipeHtml         /// <summary>        /// 显示文字滤html        /// </summary>        /// <remarks>2008-5-7</remarks>
        //*******************************************************************
        public bool WipeHtml
        {
            set { _wipehtml = value; }
            get { return _wipehtml; }
        }
        //*******************************************************************
        //Name：Isbr         /// <summary>        /// 是否使用换行        /// </summary>        /// <remarks>2008-12-4</remarks>
        //*******************************************************************
        public bool Isbr
        {
            // Only Text honours this flag; the computed Title always passes false.
            set { _isbr = value; }
            get { return _isbr; }
        }
        //*******************************************************************
        //Name：Style          /// <summary>        /// style        /// </summary>        /// <param name="Style"></param>        /// <remarks>2008-5-28</remarks>
        //*******************************************************************
        public string Style
        {
            set { _style = value; }
            get { return _style; }
        }
        //*******************************************************************
        //Name：Other          /// <summary>        /// 添加到td的其它属性    |不直接输出后面加空格         /// </summary>        /// <param name="Other"></param>        /// <remarks>2008-5-31</remarks>
        //*******************************************************************
        public string Other
        {
            set { _other = value; }
            get { return _other; }
        }
        //*******************************************************************
        //Name：TitleField         /// <summary>        /// 显示Title的列 | 用","分割  属性：DataItem    优先        /// </summary>        /// <remarks>2008-5-31</remarks>
        //*******************************************************************
        public string TitleField
        {
            set { _titlefield = value; }
            get { return _titlefield; }
        }
        //*******************************************************************
        //Name：Title         /// <summary>        /// Title        /// </summary>        /// <remarks>2008-5-31</remarks>
        //*******************************************************************
        public string Title
        {
            set { _title = value; }
            get
            {
                if (string.IsNullOrEmpty(_title))
                {
                    // Unlike Lia, LI's title passes false for WipeHtml as well as for the
                    // text-only steps.
                    return getFieldText((object[])((ListItem)this.Parent).DataItem, this.TitleField, this.FieldNothing, this.XmlNode, this.XmlAttribute, this.StringFormat, "", Titleformat, false, false, false);
                }
                else
                {
                    return _title;
                }
            }
        }
        //*******************************************************************
        //Name：Text         /// <summary>        /// 列类容        /// </summary>        /// <remarks>2008-5-5</remarks>
        //*******************************************************************
        public string Text
        {
            set { _text = value; }
            get
            {
                if (string.IsNullOrEmpty(_text))
                {
                    // This is the only call that passes Isbr, so line-break conversion happens
                    // only in LI cell text.
                    return getFieldText((object[])((ListItem)this.Parent).DataItem, this.Field, this.FieldNothing, this.XmlNode, this.XmlAttribute, this.StringFormat, this.FieldLength, this.Fieldformat, this.WipeHtml, this.Isbr, true);
                }
                else
                {
                    return _text;
                }
            }
        }
        /// <summary>
        /// Builds one display string from a row. Each index in sfield selects a column, and the
        /// other comma lists are read by the same position. A column then gets, in this order, an
        /// empty fallback or an XML lookup, a type format, and truncation. The values finally fill
        /// sfieldformat. Lia and LI call it for Text, Title and Href with different argument sets.
        /// </summary>
        internal static string getFieldText(object[] row, string sfield, string sfieldnothing, string sxmlnode, string sxmlattr, string sstringformat, string sfieldlength, string sfieldformat, bool swipehtml, bool sisbr, bool istext)
        {
            // A null sfield skips all work, so the method returns "".
            string re = "";
            if (sfield != null)
            {
                string[] sfields = sfield.Split(',');
                // All five lists are split unconditionally, so none may be null. "" splits into a
                // single empty entry, which every step below treats as absent.
                string[] sfieldnothings = sfieldnothing.Split(',');
                string[] sxmlnodes = sxmlnode.Split(',');
                string[] sxmlattrs = sxmlattr.Split(',');
                string[] sstringformats = sstringformat.Split(',');
                string[] sfieldlengths = sfieldlength.Split(',');
                for (int I = 0; I < sfields.Length; I++)
                {
                    // A non-numeric index throws FormatException, and an index past the row's end
                    // throws IndexOutOfRangeException.
                    object str = row[int.Parse(sfields[I], ZH.format)];
                    // Replacing null with "" gives the ToString calls below an object to work on.
                    if (str == null) { str = ""; }
                    // This catches null and, because DBNull.ToString returns an empty string,
                    // database nulls as well.
                    if (string.IsNullOrEmpty(str.ToString()))
                    {
                        // Empty values take only this fallback branch; the XML, format and length
                        // steps run only for nonempty values.
                        if (sfieldnothings.Length > I && !string.IsNullOrEmpty(sfieldnothings[I]))
                        {
                            str = sfieldnothings[I];
                        }
                    }
                    else
                    {
                        // The XML lookup replaces the value, so any later type formatting applies
                        // to whatever GetXmlText returned.
                        if (sxmlnodes.Length > I && !string.IsNullOrEmpty(sxmlnodes[I]))
                        {
                            if (sxmlattrs.Length > I && !string.IsNullOrEmpty(sxmlattrs[I]))
                            {
                                str = ZHXml.GetXmlText(sxmlnodes[I], str.ToString(), sxmlattrs[I]);
                            }
                            else
                            {
                                str = ZHXml.GetXmlText(sxmlnodes[I], str.ToString());
                            }
                        }
                        // Each conversion below turns str into a string, so at most one of the
                        // five type tests can match.
                        if (sstringformats.Length > I && !string.IsNullOrEmpty(sstringformats[I]))
                        {
                            // The type tests use exact GetType equality, so types such as long or
                            // short are not formatted. For example, a DateTime with "yyyy-MM-dd"
                            // becomes text like "2020-01-31".
                            if (str.GetType() == typeof(System.DateTime) && sstringformats[I] != "{0}") { str = ((System.DateTime)str).ToString(sstringformats[I], ZH.format); }
                            if (str.GetType() == typeof(double) && sstringformats[I] != "{0}") { str = ((double)str).ToString(sstringformats[I], ZH.format); }
                            if (str.GetType() == typeof(float) && sstringformats[I] != "{0}") { str = ((float)str).ToString(sstringformats[I], ZH.format); }
                            if (str.GetType() == typeof(int) && sstringformats[I] != "{0}") { str = ((int)str).ToString(sstringformats[I], ZH.format); }
                            if (str.GetType() == typeof(decimal) && sstringformats[I] != "{0}") { str = ((decimal)str).ToString(sstringformats[I], ZH.format); }
                        }
                        // Truncation runs after formatting, so the length counts characters of the
                        // formatted text. The ".." argument is passed to ZH.AppointLen as given.
                        if (sfieldlengths.Length > I && !string.IsNullOrEmpty(sfieldlengths[I]))
                        {
                            str = ZH.AppointLen(str.ToString(), int.Parse(sfieldlengths[I], ZH.format), "..");
                        }
                    }
                    // The sfields array is reused in place, so its index strings are overwritten
                    // by the display text that becomes the format arguments.
                    sfields[I] = str.ToString();
                }
                // A string[] converts to the params object[] directly, so {0} is the first listed
                // column. Trace: Field "2,0", format "{1}: {0}", row[2] = "News", row[0] = 7 gives
                // sfields ["News","7"] and the result "7: News".
                re = string.Format(ZH.format, sfieldformat, sfields);
                if (istext)
                {
                    // HTML is wiped before ZH.ToHtml runs, so markup produced by the line-break
                    // conversion is kept.
                    if (swipehtml)
                    {
                        re = ZH.WipeHtml(re);
                    }

                    if (sisbr)
                    {
                        re = ZH.ToHtml(re);
                    }
                }
            }
            // A result that is exactly the text "{0}" is returned as "".
            return re == "{0}" ? "" : re;
        }
        protected override void Render(System.Web.UI.HtmlTextWriter writer)
        {
            // LI has the same layout requirement as Lia: its grandparent must be a List.
            List list = (List)this.Parent.Parent;
            writer.Write(list.IsTable ? "<td" : "<li");
            if (!string.IsNullOrEmpty(CssClass))
            {
                writer.Write(" class=\"" + this.CssClass + "\"");
            }
            if (!string.IsNullOrEmpty(Width))
            {
                writer.Write(" width=\"" + this.Width + "\"");
            }
            if (!string.IsNullOrEmpty(Style))
            {
                writer.Write(" style=\"" + this.Style + "\"");
            }
            // Each read of Title here recomputes it from the row, as in Lia.
            if (!string.IsNullOrEmpty(this.Title))
            {
                writer.Write(" title=\"" + System.Web.HttpUtility.HtmlAttributeEncode(this.Title) + "\"");
            }
            if (!string.IsNullOrEmpty(Other))
            {
                writer.Write(" " + Other);
            }
            // LI closes the opening tag and writes the text directly, with no anchor.
            writer.Write(">");
            writer.Write(this.Text);
            //绑定
            base.Render(writer);
            writer.Write(list.IsTable ? "</td>" : "</li>");
        }
    }
}
