/*
 * Renders a clickable img whose URL passes every appearance setting to /VerifyCode.ashx as query
 * parameters. That handler draws the image and stores the code. Clicking the image requests a
 * fresh URL, so the browser loads a new image and the handler issues a new code. The control keeps
 * no state beyond its properties.
 */
namespace CyriRo
{
    public class VerifyCode : System.Web.UI.Control
    {
        //*******************************************************************
        //Name：Length          /// <summary>        /// 生成长度        /// </summary>        /// <param name="Length"></param>        /// <remarks>2006-11-30</remarks>
        //*******************************************************************
        int _length;
        public int Length
        {
            // Sent as L. Integer properties left at 0 are sent as 0 rather than omitted, and the
            // handler substitutes its defaults only when it reads -1.
            set { _length = value; }
            get { return _length; }
        }
        //*******************************************************************
        //Name：Width          /// <summary>        /// 验证码宽度        /// </summary>        /// <param name="Width"></param>        /// <remarks>2006-11-30</remarks>
        //*******************************************************************
        int _width;
        public int Width
        {
            set { _width = value; }
            get { return _width; }
        }
        //*******************************************************************
        //Name：Height          /// <summary>        /// 验证码高度        /// </summary>        /// <param name="Height"></param>        /// <remarks>2006-11-30</remarks>
        //*******************************************************************
        int _height;
        public int Height
        {
            set { _height = value; }
            get { return _height; }
        }
        //*******************************************************************
        //Name：Background          /// <summary>        /// 图片背景色        /// </summary>        /// <param name="Background"></param>        /// <remarks>2006-11-30</remarks>
        //*******************************************************************
        string _bg;
        public string Background
        {
            set { _bg = value; }
            get { return _bg; }
        }
        //*******************************************************************
        //Name：Color          /// <summary>        /// 文字颜色        /// </summary>        /// <param name="Color"></param>        /// <remarks>2006-11-30</remarks>
        //*******************************************************************
        string _color;
        public string Color
        {
            set { _color = value; }
            get { return _color; }
        }
        //*******************************************************************
        //Name：Size          /// <summary>        /// 字体大小        /// </summary>        /// <param name="Size"></param>        /// <remarks>2006-11-30</remarks>
        //*******************************************************************
        int _size;
        public int Size
        {
            set { _size = value; }
            get { return _size; }
        }
        //*******************************************************************
        //Name：Bold          /// <summary>        /// 是否加粗        /// </summary>        /// <param name="Bold"></param>        /// <remarks>2006-11-30</remarks>
        //*******************************************************************
        bool _bold;
        public bool Bold
        {
            set { _bold = value; }
            get { return _bold; }
        }
        //*******************************************************************
        //Name：Top          /// <summary>        /// 图片的垂直位置        /// </summary>        /// <param name="Top"></param>        /// <remarks>2006-11-30</remarks>
        //*******************************************************************
        int _top;
        public int Top
        {
            // Top is sent as Y and Left as X; the handler uses them as the vertical and horizontal
            // text offsets.
            set { _top = value; }
            get { return _top; }
        }
        //*******************************************************************
        //Name：Left          /// <summary>        /// 图片的水平位置        /// </summary>        /// <param name="Left"></param>        /// <remarks>2006-11-30</remarks>
        //*******************************************************************
        int _left;
        public int Left
        {
            set { _left = value; }
            get { return _left; }
        }
        //*******************************************************************
        //Name：Border          /// <summary>        /// 是否显示边框        /// </summary>        /// <param name="Border"></param>        /// <remarks>2006-11-30</remarks>
        //*******************************************************************
        int _border;
        public int Border
        {
            // Written both as the img border attribute and nowhere else; it is not part of the
            // query string.
            set { _border = value; }
            get { return _border; }
        }
        //*******************************************************************
        //Name：Alt          /// <summary>        /// 图片切换时的提示信息        /// </summary>        /// <param name="Alt"></param>        /// <remarks>2006-11-30</remarks>
        //*******************************************************************
        string _alt;
        public string Alt
        {
            set { _alt = value; }
            get { return _alt; }
        }
        protected override void Render(System.Web.UI.HtmlTextWriter writer)
        {
            // Placeholders map as follows: {0} Length, {1} Width, {2} Height, {3} Background, {4}
            // Size, {5} Bold, {6} Top, {7} Left, {8} Color, {9} Border, {10} Alt, {11} UniqueID.
            // The onclick appends "&" plus Math.random(), so each click produces a new URL and the
            // browser does not reuse a cached image.
            string html = "<img src=\"/VerifyCode.ashx?L={0}&W={1}&H={2}&BG={3}&S={4}&B={5}&X={7}&Y={6}&C={8}\" id=\"{11}\" width=\"{1}\" height=\"{2}\" border=\"{9}\" align=\"absmiddle\" onclick=\"this.src='/VerifyCode.ashx?L={0}&W={1}&H={2}&BG={3}&S={4}&B={5}&X={7}&Y={6}&C={8}&' + Math.random()\" alt=\"{10}\" style=\"cursor:pointer;\" />";
            // Bold formats as "True" or "False". The colours are URL-encoded so that a value like
            // "#336699" becomes "%23336699" and is not cut off as a fragment; the handler decodes
            // them before parsing.
            writer.Write(string.Format(ZH.format, html, Length, Width, Height, System.Web.HttpContext.Current.Server.UrlEncode(Background), Size, Bold, Top, Left, System.Web.HttpContext.Current.Server.UrlEncode(Color), Border, Alt, this.UniqueID));
            base.Render(writer);
        }
    }
}
