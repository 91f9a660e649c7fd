/*
 * Renders a pager made of first, back-by-step, a window of numbered pages, forward-by-step and
 * last links, laid out by a format string. The current page comes from the Page query parameter.
 * The total record count must be set beforehand through SetPageCount and can be capped by TopMax.
 * Page size, window size, step, format and rewrite mode each use an assigned value if there is
 * one, and otherwise read the application settings on every access. Every link goes through
 * GetUrl, which rebuilds the query string, rewrites a P-number in the file name, or fills a client
 * script template.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Configuration;
using System.Collections.Specialized;
using System.Web;
using System.ComponentModel;
using System.Text.RegularExpressions;
namespace CyriRo
{
    /// <summary>
    /// 分页控件
    /// </summary>
    public class SentPage : System.Web.UI.Control
    {
        private int _PageCount;
        /// <summary>
        /// 当前页
        /// </summary>
        [Category("分页相关"), Bindable(true)]
        public int CurrentPage
        {
            get
            {
                try
                {
                    // Missing, non-numeric or overflowing values give page 1; other values,
                    // including 0 or negatives, pass through unchanged.
                    if (HttpContext.Current.Request.QueryString["Page"] == null)
                        return 1;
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
        private string _cssclass;
        private int _topmax; 
        private int _PageSize;
        /// <summary>
        /// Each _xxxSet flag lets an assigned value, even 0 or false, take precedence over
        /// configuration. Until one is assigned, the matching appSettings key must exist or the
        /// lookup on null throws.
        /// </summary>
        private bool _pageSizeSet;
        /// <summary>
        /// 每页信息数
        /// </summary>
        public int PageSize
        {
            get
            {
                if (_pageSizeSet)
                    return _PageSize;
                else
                    return int.Parse(ConfigurationManager.AppSettings["pagesize"].ToString(ZH.format));
            }
            set
            {
                _pageSizeSet = true;
                _PageSize = value;
            }
        }

        /// <summary>
        /// 外部DIV的样式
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
        /// 限制最大的记录条数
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
        /// 总计条数
        /// </summary>
        public int PageCount
        {
            get
            {
                // For example, 250 records with TopMax 200 report 200, so Count and the links stay
                // within the capped total. A TopMax of 0 or less disables the cap.
                if (TopMax > 0)
                {
                    if (_PageCount < TopMax)
                        return _PageCount;
                    else
                        return TopMax;
                }
                else
                {
                    return _PageCount;
                }
            }
        }

        /// <summary>
        /// 设置总计条数
        /// </summary>
        /// <param name="par">SQL语句</param>
        public void SetPageCount(SqlPar par)
        {
            using (ZH zh = new ZH())
            {
                // SetPageCount must run before Render, or the total stays 0 and a single page is
                // shown. The value returned by GetScalar is converted to text and parsed as an
                // int, so it must be a whole number.
                _PageCount = int.Parse(zh.GetScalar(par).ToString(), ZH.format);
            }
        }
        /// <summary>
        /// 根据连接字符串设置总计条数
        /// </summary>
        /// <param name="contect">连接字符串</param>
        /// <param name="par">SQL语句</param>
        public void SetPageCount(string contect,SqlPar par)
        {
            // Same as the other overload, but the given connection string is passed to the ZH
            // constructor.
            using (ZH zh = new ZH(contect))
            {
                _PageCount = int.Parse(zh.GetScalar(par).ToString(), ZH.format);
            }
        }



        private int _SentCount;
        private bool _sentCountSet;
        /// <summary>
        /// 下属页数最大个数
        /// </summary>
        public int SentCount
        {
            get
            {
                if (_sentCountSet)
                    return _SentCount;
                else
                    return int.Parse(ConfigurationManager.AppSettings["sentcount"].ToString(ZH.format));
            }
            set
            {
                _sentCountSet = true;
                _SentCount = value;
            }
        }

        private bool _IsReWrite;
        private bool _isRewriteSet;
        /// <summary>
        /// 是否采用REWRITE方式 
        /// </summary>
        public bool IsreWrite
        {
            get
            {
                if (_isRewriteSet)
                    return _IsReWrite;
                else
                    return bool.Parse(ConfigurationManager.AppSettings["isrewrite"].ToString(ZH.format));
            }
            set
            {
                _isRewriteSet = true;
                _IsReWrite = value;
            }
        }


        private string _PageFormat;
        private bool _pageFormatSet;
        /// <summary>
        /// 分页输出格式字符串
        /// </summary>
        public string PageFormat
        {
            get
            {
                if (_pageFormatSet)
                    return _PageFormat;
                else
                    return ConfigurationManager.AppSettings["pageformat"].ToString(ZH.format);
            }
            set
            {
                _pageFormatSet = true;
                _PageFormat = value;
            }
        }


        private int _Step;
        private bool _stepSet;
        /// <summary>
        /// 步进
        /// </summary>
        public int Step
        {
            get
            {
                if (_stepSet)
                    return _Step;
                else
                    return int.Parse(ConfigurationManager.AppSettings["step"].ToString(ZH.format));
            }
            set
            {
                _stepSet = true;
                _Step = value;
            }
        }


        private string _Script;
        /// <summary>
        /// 自定义客户端脚本（如AJAX调用）
        /// </summary>
        /// <example>
        /// <![CDATA[
        /// <a href=?Page={0}{1}>
        /// <a href="javascript:void(0);" onclick="user_showpage('page={0}{1}');">
        /// ]]>
        /// </example>
        public string Script
        {
            get
            {
                return _Script;
            }
            set
            {
                _Script = value;
            }
        }


        /// <summary>
        /// 计算总计页数
        /// </summary>
        /// <returns></returns>
        private int Count()
        {
            // This is the ceiling of records over page size, with a floor of one. 250 records at
            // 20 per page give 12.5, rounded up to 13, and zero records still give 1.
            if (  (int)Math.Ceiling((double)PageCount / PageSize)<=0)
                return 1;
            else
                return (int)Math.Ceiling((double)PageCount / PageSize);
        }

        private string GetUrl(int page)
        {
            NameValueCollection q = Page.Request.QueryString;
            StringBuilder s = new StringBuilder(100);
            // An empty Script gives plain links; otherwise the script template produces the link
            // text.
            if (string.IsNullOrEmpty(Script))
            {
                if (q.Count > 0)
                {
                    int pflag = 0;
                    for (int i = 0; i < q.Count; i++)
                    {
                        // An existing page key keeps its spelling and gets the new number, while
                        // every other pair is URL-encoded and copied in order. For example,
                        // ?cat=3&Page=2 for page 5 builds &cat=3&Page=5.
                        if (string.Equals(q.Keys[i], "page", StringComparison.OrdinalIgnoreCase))
                        {
                            s.Append("&" + q.Keys[i] + "=" + page.ToString(ZH.format));
                            pflag=1;
                        }
                        else
                        {
                            s.Append("&" + HttpUtility.UrlEncode(q.Keys[i]) + "=" + HttpUtility.UrlEncode(q[i]));
                        }
                    }
                    // No page key was present, so one is appended at the end.
                    if (pflag <= 0)
                        s.Append("&page=" + page.ToString(ZH.format));
                }
                else
                {
                    s.Append("&page=" + page.ToString(ZH.format));
                }
                if (IsreWrite)
                {
                    // Rewrite mode requires the raw URL to contain a path segment ending in .aspx,
                    // .html, .shtml or .shtm. Group 2 is the file name and group 3 the extension.
                    MatchCollection m = Regex.Matches(HttpContext.Current.Request.RawUrl, @"(.*)\/(.*)\.(aspx|html|shtml|shtm)", RegexOptions.IgnoreCase);
                    string name = m[0].Groups[2].Value;
                    string end = "." + m[0].Groups[3].Value;
                    // A P followed by digits at the end of the name is replaced, so listP3.html
                    // for page 5 becomes listP5.html, while list.aspx becomes listP5.aspx. The
                    // result is only a file name, so it resolves relative to the current
                    // directory.
                    m = Regex.Matches(name, @"(.*)P(\d+)", RegexOptions.IgnoreCase);
                    if (m.Count <= 0)
                        return HttpUtility.HtmlAttributeEncode(name + "P" + page.ToString(ZH.format) + end);
                    else
                        return HttpUtility.HtmlAttributeEncode(m[0].Groups[1].Value + "P" + page.ToString(ZH.format) + end);
                }
                else
                {
                    // Substring(1) drops the leading & of the first pair.
                    return HttpUtility.HtmlAttributeEncode(HttpContext.Current.Request.CurrentExecutionFilePath + "?" + s.ToString().Substring(1));
                }
            }
            else
            {
                // In script mode the page key is left out and handed over separately as {0}, while
                // the other pairs, each starting with &, form {1}. With the sample template,
                // ?cat=3 and page 4 give user_showpage('page=4&cat=3'). The result is not
                // attribute-encoded.
                foreach (string k in q)
                    if (!string.Equals(k, "page", StringComparison.OrdinalIgnoreCase))
                        s.Append("&" + HttpUtility.UrlEncode(k) + "=" + HttpUtility.UrlEncode(q[k]));
                return string.Format(ZH.format, Script, page.ToString(), s.ToString());
            }
        }


        /// <summary>
        /// Spells a positive number in Chinese numerals by pairing each digit with its place name
        /// and then tidying the zeros. For 10, the digits give 一十 followed by 零; the trailing 零 is
        /// cut and 一十 is shortened, giving 十. For 105, the digits give 一百, 零 and 五, which is 一百零五.
        /// </summary>
        private string ConvertToChina(int number)
        {
            StringBuilder sb = new StringBuilder(5);
            string snumber = number.ToString();
            for (int i = 0; i < snumber.Length; i++)
            {
                int m = int.Parse(snumber.Substring(i, 1));
                sb.Append(ConvertToChinaString(m));
                sb.Append(ConvertToChinaRank(m, snumber.Length - i));
            }
            if (sb.ToString().Substring(sb.ToString().Length - 1, 1) == "零")
            {
                sb.Remove(sb.ToString().Length - 1, 1);
            }
            // Runs of 零 from consecutive zero digits collapse to one, and every 一十 is shortened to
            // 十.
            return Regex.Replace(sb.ToString(), @"零{1,}", "零", RegexOptions.IgnoreCase).Replace("一十", "十");
        }
        private string ConvertToChinaRank(int digit, int rank)
        {
            string ResultStr = "";
            // A zero digit yields 零 instead of a place name, and ConvertToChinaString yields
            // nothing for it, so each zero digit contributes exactly one 零.
            if (digit == 0)
                return "零";
            // rank is the digit's place counted from the right, where 1 is the units place and
            // takes no place name.
            switch (rank)
            {
                case 2: ResultStr = "十"; break;
                case 3: ResultStr = "百"; break;
                case 4: ResultStr = "千"; break;
                case 5: ResultStr = "万"; break;
                case 6: ResultStr = "十万"; break;
                case 7: ResultStr = "百万"; break;
                case 8: ResultStr = "千万"; break;
                case 9: ResultStr = "亿万"; break;
                case 10: ResultStr = "十亿"; break;
                case 11: ResultStr = "百亿"; break;
                default: ResultStr = ""; break;
            }
            return ResultStr;
        }
        private string ConvertToChinaString(int digit)
        {
            string ResultStr;
            switch (digit)
            {
                case 0: ResultStr = ""; break;
                case 1: ResultStr = "一"; break;
                case 2: ResultStr = "二"; break;
                case 3: ResultStr = "三"; break;
                case 4: ResultStr = "四"; break;
                case 5: ResultStr = "五"; break;
                case 6: ResultStr = "六"; break;
                case 7: ResultStr = "七"; break;
                case 8: ResultStr = "八"; break;
                case 9: ResultStr = "九"; break;
                default: ResultStr = ""; break;
            }
            return ResultStr;
        }
        /// <summary>
        /// 重写Render方法
        /// </summary>
        /// <param name="writer"></param>
        protected override void Render(HtmlTextWriter writer)
        {

            // PageFormat placeholders: {0} control ID, {1} optional class attribute, {2} current
            // page, {3} total pages, {4} first, {5} back, {6} numbered window, {7} next, {8} last,
            // {9} the stored record count before the TopMax cap.
            writer.Write(PageFormat,
      ID, string.IsNullOrEmpty(CssClass) ? "" : " class=\"" + CssClass + "\"", CurrentPage.ToString(), Count()
      , start(), back(Step), inner()
     , next(Step), end(), _PageCount);
        }

        private string start()
        {
            // On page 1 the first-page label is plain text.
            if (CurrentPage > 1)
            {
                return "<a href=\"" + GetUrl(1) + "\">首页</a> ";
            }
            else
            {
                return "首页 ";
            }
        }
        private string back(int step)
        {
            // The link is offered only if stepping back stays at page 1 or above. With Step 10,
            // page 15 links to page 5, while page 10 shows plain text.
            if (CurrentPage > step)
            {
                return "<a href=\"" + GetUrl(CurrentPage - step) + "\">上" + ConvertToChina(step) + "页</a>";
            }
            else
            {
                return "上" + ConvertToChina(step) + "页";
            }
        }
        private string inner()
        {
            int max; int min;
            StringBuilder sb = new StringBuilder(100);
            // An odd SentCount centres the window on the current page, and an even one puts one
            // extra page after it. With 20 pages at page 10, SentCount 5 gives pages 8 to 12 and
            // SentCount 6 gives 8 to 13.
            if (SentCount % 2 == 1)
            {
                if (CurrentPage - SentCount / 2 <= 1)
                    min = 1;
                else
                    min = CurrentPage - SentCount / 2;
                // The window is clipped at either end rather than shifted, so fewer numbers appear
                // near the edges: SentCount 5 at page 1 shows pages 1 to 3.
                if (CurrentPage + SentCount / 2 >= Count())
                    max = Count();
                else
                    max = CurrentPage + SentCount / 2;
            }
            else
            {
                if (CurrentPage - SentCount / 2 + 1 <= 1)
                    min = 1;
                else
                    min = CurrentPage - SentCount / 2 + 1;
                if (CurrentPage + SentCount / 2 >= Count())
                    max = Count();
                else
                    max = CurrentPage + SentCount / 2;
            }
            if (max > Count())
                max = Count();
            for (int i = min; i <= max; i++)
            {
                // The current page is written as a span, not a link.
                if (CurrentPage == i)
                {
                    sb.Append(" <span>" + i + "</span> ");
                }
                else
                {
                    sb.Append(" <a href=\"" + GetUrl(i) + "\" title=\"第" + i + "页\">" + i + "</a> ");
                }
            }
            return sb.ToString();
        }
        private string next(int step)
        {
            // With Step 10 and 13 pages, page 3 links to page 13, while page 4 shows plain text.
            if (CurrentPage + step <= Count())
            {
                return " <a href=\"" + GetUrl(CurrentPage + step) + "\">下" + ConvertToChina(step) + "页</a>";
            }
            else
            {
                return " 下" + ConvertToChina(step) + "页";
            }
        }
        private string end()
        {
            // On the last page, or past it, the label is plain text.
            if (CurrentPage < Count())
            {
                return " <a href=\"" + GetUrl(Count()) + "\">末页</a>";
            }
            else
            {
                return " 末页";
            }
        }
    }
}
