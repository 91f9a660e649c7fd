/*
 * Repeats the ListUL template once per row of DataSource and wraps the rows in a single table or
 * div element. The SetDataSource overloads fill DataSource from an array, from the child nodes of
 * a region XML document, or from a ZH query; the paged overloads first work out a row window from
 * the Page query string, the page size and TopMax, and add it to the SqlPar values. Data binding
 * builds one ListItem per row and stores each non-null row and the row count in ViewState. On a
 * later request with no binding, CreateChildControls rebuilds the same items from ViewState alone.
 * ListItemDataCollection holds the built items and is exposed through Items.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Web;
using System.Web.UI;
using System.Xml.XPath;

namespace CyriRo
{
    /// <summary>
    /// 服务器控件 - 列表
    /// </summary>
    /// <remarks>
    /// <para>
    /// &lt;uc1:list id="List1" other="切换参数" runat="server" 
    ///     alternat="alternat" cssclass="list" alternum="2" itemclass="item"&gt;
    /// </para>
    /// <para>
    /// list模版中要调用item的title字段
    /// </para>
    /// <para>
    /// &lt;ListUL&gt;
    /// </para>
    /// <para>
    /// &lt;dl class="&lt;%#Container.ItemType %&gt;"&gt; 
    ///    &lt;dt&gt;
    ///    &lt;a href="Result.aspx?&lt;%=List1.Other %&gt;typeid=&lt;%#((ListItem)Container).DataItem %&gt;"&gt;
    ///    &lt;%#Container.DataItem %&gt;&lt;/a&gt;
    ///        &lt;/dt&gt;
    ///    &lt;dd&gt;post&lt;/dd&gt;
    /// &lt;/dl&gt;
    /// </para>
    /// <para>
    /// &lt;/ListUL&gt;
    /// </para>
    /// <para>
    /// &lt;NotText&gt;什么也没有查找到&lt;/NotText&gt;
    /// </para>
    /// <para>
    /// &lt;/uc1:list&gt;
    /// </para>
    /// </remarks>
    [ParseChildren(true)]
    public class List : Control, INamingContainer
    {
        /// <summary>
        /// Template copied into every ListItem; CreateControlHierarchy calls InstantiateIn on it
        /// once per row, so a list that has rows needs ListUL set in markup.
        /// </summary>
        private ITemplate _itemTemplate;
        /// <summary>
        /// Set only by the SetDataSource overloads and read by OnDataBinding, DataKey and
        /// DataCount; while it is null, binding builds nothing.
        /// </summary>
        internal ICollection DataSource;
        private string _cssClass;
        private string _other;
        private string _alternat = "";
        private string _itemclass = "";
        /// <summary>
        /// -1 means no key column, and DataKey then returns an empty array.
        /// </summary>
        private int _keyfield = -1;
        /// <summary>
        /// Null until CreateControlHierarchy has run once; each build replaces it.
        /// </summary>
        private ListItemDataCollection _repeaterItems;
        /// <summary>
        /// Zero (the default) turns off the alternating classes, so every row gets an empty class
        /// argument.
        /// </summary>
        private int _alternum;
        private string _nottext;
        /// <summary>
        /// Zero or less means the paged overloads put no cap on the last row number.
        /// </summary>
        private int _topmax;
        /// <summary>
        /// _IsTable holds the value that was set and _isTableSet records that it was set; without a
        /// set value the getter reads the "istable" app setting.
        /// </summary>
        private Boolean _IsTable;
        private bool _isTableSet;

        /// <summary>
        /// 类样式
        /// </summary>
        public string CssClass
        {
            get
            {
                return _cssClass;
            }
            set
            {
                _cssClass = value;
            }
        }
        /// <summary>
        /// 其他
        /// </summary>
        public string Other
        {
            get
            {
                return _other;
            }
            set
            {
                _other = value;
            }
        }
        /// <summary>
        /// 交错行样式
        /// </summary>
        public string Alternat
        {
            get
            {
                return _alternat;
            }
            set
            {
                _alternat = value;
            }
        }
        /// <summary>
        /// 多交错样式
        /// </summary>
        private string[] Alternats
        {
            get
            {
                // The entries are indexed by itemCnt % Alternum; rows past the last entry keep
                // Itemclass, e.g. Alternum 2 with "a" gives "a" to every other row.
                return Alternat.Split(',');
            }
        }
        /// <summary>
        /// 每行样式
        /// </summary>
        public string Itemclass
        {
            get
            {
                return _itemclass;
            }
            set
            {
                _itemclass = value;
            }
        }
        /// <summary>
        /// 交错行数
        /// </summary>
        public int Alternum
        {
            get
            {
                return _alternum;
            }
            set
            {
                _alternum = value;
            }
        }
        /// <summary>
        /// 指定某一数据源为数据匙
        /// </summary>
        public int KeyField
        {
            get
            {
                return _keyfield;
            }
            set
            {
                _keyfield = value;
            }
        }
        /// <summary>
        /// 取得指定某一数据源为数据匙的值
        /// </summary>
        /// <returns>值集合</returns>
        public object[] DataKey()
        {
            // DataSource must be an object[] whose elements are object[] rows at least KeyField +
            // 1 long; e.g. KeyField 0 with rows {5,"a"} and {7,"b"} gives {5, 7}.
            if (KeyField >= 0)
            {
                ArrayList keys = new ArrayList(50);
                object[] array = (object[])DataSource;
                foreach (object[] obj in array)
                {
                    keys.Add(obj[KeyField]);
                }
                object[] dataKeyArray = new object[keys.Count];
                keys.CopyTo(dataKeyArray);
                return dataKeyArray;
            }
            return new object[0];
        }
        #region templating support

        /// <summary>
        /// ListItem is the container type, so binding expressions in the template see Container as
        /// a ListItem with its DataItem and ItemType.
        /// </summary>
        [TemplateContainer(typeof(ListItem))]
        public ITemplate ListUL
        {
            get
            {
                return _itemTemplate;
            }
            set
            {
                _itemTemplate = value;
            }
        }

        /// <summary>
        /// Items is null before any build, and holds the items of the latest build only.
        /// </summary>
        public ListItemDataCollection Items
        {
            get
            {
                return _repeaterItems;
            }
        }
        #endregion
        /// <summary>
        /// 空数据表显示的文本
        /// </summary>
        public string NotText
        {
            get
            {
                return _nottext;
            }
            set
            {
                _nottext = value;
            }
        }
        /// <summary>
        /// 当前页
        /// </summary>
        public int CurrentPage
        {
            get
            {
                try
                {
                    if (HttpContext.Current.Request.QueryString["Page"] == null)
                    {
                        return 1;
                    }
                    // The page comes from the "Page" query string; a missing, non-numeric or too
                    // large value gives 1. Zero or negative numbers pass through as they are.
                    return int.Parse(HttpContext.Current.Request.QueryString["Page"], ZH.format);
                }
                catch (FormatException)
                {
                    return 1;
                }
                catch (OverflowException)
                {
                    return 1;
                }
            }
        }
        /// <summary>
        /// 记录最大显示数
        /// </summary>
        public int TopMax
        {
            get
            {
                return _topmax;
            }
            set
            {
                _topmax = value;
            }
        }
        /// <summary>
        /// 数据个数
        /// </summary>
        public int DataCount
        {
            get
            {
                // This reads DataSource directly, so it has a value only after a SetDataSource
                // call on this request, not after a rebuild from ViewState.
                return DataSource.Count;
            }
        }
        /// <summary>
        /// 强制使用table解析数据
        /// </summary>
        public Boolean IsTable
        {
            get
            {
                if (_isTableSet)
                {
                    return _IsTable;
                }
                // Without a set value the "istable" key must exist and hold a value Boolean.Parse
                // accepts, such as "true" or "False"; otherwise the getter throws.
                return Boolean.Parse(ConfigurationManager.AppSettings["istable"].ToString(ZH.format));
            }
            set
            {
                _isTableSet = true;
                _IsTable = value;
            }
        }
        /// <summary>
        /// 设置数据源
        /// </summary>
        /// <param name="ds">直接设置一组数据</param>
        public void SetDataSource(object[] ds)
        {
            DataSource = ds;
        }
        /// <summary>
        /// 从xml读取数据放入list
        /// </summary>
        /// <param name="xmlnodename">要读取的节点名称</param>
        public void SetDataSource(string xmlnodename)
        {
            // xmlnodename is joined into the XPath as a path step, so it must be a valid element
            // name. Each child element of /region/xmlnodename becomes a row of {element name,
            // inner XML}; e.g. <region><n><a>x</a></n></region> with "n" gives the row {"a","x"}.
            XPathNodeIterator xpic = ZHXml.CatchXml(new string[0]).Select("/region/" + xmlnodename + "/*");
            // The iterator's Count is taken before moving through it, so the array is sized to
            // exactly the number of matches.
            object[] dss = new object[xpic.Count];
            int i = 0;
            while (xpic.MoveNext())
            {
                dss[i] = new object[] { xpic.Current.LocalName, xpic.Current.InnerXml };
                i++;
            }
            DataSource = dss;
        }
        /// <summary>
        /// 指定参数列表
        /// </summary>
        /// <param name="par">参数列表</param>
        public void SetDataSource(SqlPar par)
        {
            // The ZH instance is disposed once the query returns; DataSource keeps the array that
            // GetArray returned.
            using (ZH zh = new ZH())
            {
                DataSource = zh.GetArray(par);
            }
        }
        /// <summary>
        /// 指定数据库并使用参数列表
        /// </summary>
        /// <param name="contect">数据库链接名</param>
        /// <param name="par">参数列表</param>
        public void SetDataSource(string contect, SqlPar par)
        {
            using (ZH zh = new ZH(contect))
            {
                DataSource = zh.GetArray(par);
            }
        }
        /// <summary>
        /// 使用参数列表
        /// </summary>
        /// <param name="pagesize">每页文章数</param>
        /// <param name="par">参数列表</param>
        public void SetDataSource(int pagesize, SqlPar par)
        {
            using (ZH zh = new ZH())
            {
                // Example: page 3 with pagesize 10 gives maxpage 30 and minpage 21; with TopMax
                // 25, maxpage becomes 25 and minpage 16. A Page value of 0 gives maxpage 0 and
                // minpage -9.
                int maxpage = (this.CurrentPage) * pagesize;
                if (this.TopMax > 0)
                {
                    maxpage = maxpage >= this.TopMax ? this.TopMax : maxpage;
                }

                int minpage = maxpage - pagesize + 1;
                // The values go in as pagesize, maxpage, the existing values, then minpage; e.g.
                // existing {"x"} becomes {10, 30, "x", 21}. par is changed in place, so passing
                // the same SqlPar a second time wraps the earlier values again.
                object[] pan = par.GetParValue();
                if (pan != null)
                {
                    object[] p = new object[pan.Length + 3];
                    p[0] = pagesize; p[1] = maxpage;
                    pan.CopyTo(p, 2); p[p.Length - 1] = minpage;
                    par.SetParValue(p);
                }
                else
                {
                    par.SetParValue(new object[] { pagesize, maxpage, minpage });
                }
                DataSource = zh.GetArray(par);
            }
        }
        /// <summary>
        /// 指定数据库并使用参数列表
        /// </summary>
        /// <param name="contect">数据库链接名</param>
        /// <param name="pagesize">每页文章数</param>
        /// <param name="par">参数列表</param>
        public void SetDataSource(string contect, int pagesize, SqlPar par)
        {
            using (ZH zh = new ZH(contect))
            {
                // Same window arithmetic and value order as the overload above, but the query runs
                // on the connection named by contect.
                int maxpage = (this.CurrentPage) * pagesize;
                if (this.TopMax > 0)
                {
                    maxpage = maxpage >= this.TopMax ? this.TopMax : maxpage;
                }

                int minpage = maxpage - pagesize + 1;
                object[] pan = par.GetParValue();
                if (pan != null)
                {
                    object[] p = new object[pan.Length + 3];
                    p[0] = pagesize; p[1] = maxpage;
                    pan.CopyTo(p, 2); p[p.Length - 1] = minpage;
                    par.SetParValue(p);
                }
                else
                {
                    par.SetParValue(new object[] { pagesize, maxpage, minpage });
                }
                DataSource = zh.GetArray(par);
            }
        }
        /// <summary>
        /// The body is empty, so literal text and controls between the tags are dropped; with
        /// ParseChildren(true) the inner ListUL and NotText elements set properties instead.
        /// </summary>
        protected override void AddParsedSubObject(Object obj)
        {
        }
        protected override void CreateChildControls()
        {
            // Clearing first keeps a second call from adding a second set of items.
            Controls.Clear();
            // ItemCount is written only by a bound build, so when it is present the rows from an
            // earlier request are in ViewState under the dataEnum keys.
            if (ViewState["ItemCount"] != null)
            {
                // create the control hierarchy using the view state, not the datasource
                CreateControlHierarchy(false);
            }
        }
        protected override void OnDataBinding(EventArgs e)
        {
            base.OnDataBinding(e);
            if (DataSource != null)
            {
                Controls.Clear();
                // Child ViewState from a previous hierarchy is dropped before the new items are
                // added.
                ClearChildViewState();
                // Tracking is switched on here so the ItemCount and row entries written during the
                // build are saved with the page.
                TrackViewState();
                CreateControlHierarchy(true);
                // Marking children as created stops CreateChildControls from clearing the bound
                // items and rebuilding them from ViewState.
                ChildControlsCreated = true;
            }
        }
        protected override void Render(HtmlTextWriter writer)
        {
            // Other is written raw inside the opening tag, so it must be a well-formed attribute
            // string with a leading space. NotText shows only when there are no rows, bound or
            // rebuilt from ViewState.
            writer.Write(string.Format(ZH.format, "<{0} id=\"{1}\"{2}{3}>{4}",
                IsTable ? "table" : "div"
                , UniqueID
                , string.IsNullOrEmpty(CssClass) ? "" : " class=\"" + CssClass + "\""
                , string.IsNullOrEmpty(Other) ? "" : Other
                , Controls.Count <= 0 ? "<div> " + NotText + "</div>" : ""
                ));
            // base.Render writes each ListItem, in order, between the opening and closing tags.
            base.Render(writer);
            writer.Write(IsTable ? "</table>" : "</div>");
        }
        protected virtual void CreateControlHierarchy(Boolean useDataSource)
        {
            IEnumerable enumerable = null;
            int itemCnt = 0;
            if (useDataSource)
            {
                enumerable = DataSource;
            }
            else
            {
                // ViewState must have ItemCount if we're here

                // Need object array for IEnumerable
                enumerable = new object[(int)ViewState["ItemCount"]];
            }
            // When rebuilding, the array holds only nulls, so every enumerator.Current is null and
            // each row is read back from ViewState under "dataEnum" plus its index.
            if (enumerable != null)
            {
                ArrayList list = new ArrayList(50);
                IEnumerator enumerator = enumerable.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    ListItem listItem = null;
                    // Null rows are not written, so such an index reads back whatever ViewState
                    // already holds under that key.
                    if (enumerator.Current != null)
                    {
                        ViewState["dataEnum" + itemCnt.ToString(ZH.format)] = enumerator.Current;
                    }
                    // The class is picked from Alternat by index modulo Alternum; e.g. Alternat
                    // "odd,even" with Alternum 3 gives rows 0, 1, 2 the classes "odd", "even" and
                    // "", then the cycle repeats. Itemclass is not used here.
                    if (Alternum > 0)
                    {
                        string[] alternats = Alternats;
                        listItem = new ListItem(itemCnt, enumerator.Current != null ? enumerator.Current : ViewState["dataEnum" + itemCnt.ToString(ZH.format)], alternats.Length > itemCnt % Alternum ? alternats[itemCnt % Alternum] : "");
                    }
                    else
                    {
                        listItem = new ListItem(itemCnt, enumerator.Current != null ? enumerator.Current : ViewState["dataEnum" + itemCnt.ToString(ZH.format)], "");
                    }
                    // Each item gets its own copy of the template before it joins the Controls
                    // collection and the list.
                    ListUL.InstantiateIn(listItem);

                    Controls.Add(listItem);
                    list.Add(listItem);
                    itemCnt++;
                }
                _repeaterItems = new ListItemDataCollection(list);
            }
            if (useDataSource)
            {
                // Only a bound build stores the count; a rebuild keeps the count it read.
                ViewState["ItemCount"] = itemCnt;
            }
        }
    }
    /// <summary>
    /// ListItemDataCollection 的摘要说明。
    /// </summary>
    public sealed class ListItemDataCollection : ICollection
    {
        /// <summary>
        /// The ArrayList passed in is kept as it is, so this collection and CreateControlHierarchy
        /// share one list.
        /// </summary>
        ArrayList items;
        public ListItemDataCollection(ArrayList items)
        {
            this.items = items;
        }
        /// <summary>
        /// Item数
        /// </summary>
        public int Count
        {
            get
            {
                return items.Count;
            }
        }
        /// <summary>
        /// 是否只读
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// 是否同步
        /// </summary>
        public bool IsSynchronized
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        ///  同步根
        /// </summary>
        public object SyncRoot
        {
            get
            {
                // IsSynchronized is false, so callers that need locking lock on the collection
                // object itself.
                return this;
            }
        }

        public ListItem this[int index]
        {
            get
            {
                // Casts the stored item; an index out of range throws from the ArrayList.
                return (ListItem)items[index];
            }
        }

        public void CopyTo(Array array, int index)
        {
            // A null array is ignored; otherwise the items are written from index onward, and the
            // array must have room for all of them.
            if (array != null)
            {
                System.Collections.IEnumerator enumerator = GetEnumerator();
                while (enumerator.MoveNext())
                {
                    array.SetValue(enumerator.Current, index++);
                }
            }
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

}
