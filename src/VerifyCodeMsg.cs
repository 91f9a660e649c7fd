/*
 * Serves the verification image. It reads size, colour and font settings from the query string,
 * falls back to defaults for any read as -1, and stores a new random code in Session["VerifyCode"]
 * before drawing it as a GIF. Each request replaces the stored code, so only the most recently
 * loaded image matches.
 */
using System;

using System.Web;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace CyriRo
{
    /// <summary>
    /// VerifyCodeMsg 的摘要说明
    /// </summary>
    public sealed class VerifyCodeMsg : IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {
        public bool IsReusable
        {
            get
            {
                // The handler keeps no per-request fields, so one instance can serve all requests.
                return true;
            }
        }

        public void ProcessRequest(HttpContext context)
        {
            if (context == null) { return; }
            context.Response.ContentType = "image/gif";

            int L = (int)ZH.GetValue("L", true);
            int W = (int)ZH.GetValue("W", true);
            int H = (int)ZH.GetValue("H", true);
            string BG = (string)ZH.GetValue("BG", "string");
            string C = (string)ZH.GetValue("C", "string");
            int S = (int)ZH.GetValue("S", true);
            bool B = (bool)ZH.GetValue("B", "bool");
            int X = (int)ZH.GetValue("X", true);
            int Y = (int)ZH.GetValue("Y", true);

            // Defaults apply when ZH.GetValue yields -1: 4 characters, a 50x20 image, size 12, and
            // an offset of (5, 2).
            if (L == -1) { L = 4; }
            if (W == -1) { W = 50; }
            if (H == -1) { H = 20; }

            ColorConverter clc = new ColorConverter();
            // Values are URL-decoded to undo the encoding applied by VerifyCode before
            // ColorConverter parses a name or "#RRGGBB".
            Color bg = string.IsNullOrEmpty(BG) ? Color.White : (Color)clc.ConvertFromString(context.Server.UrlDecode(BG));
            Color tc = string.IsNullOrEmpty(C) ? Color.Black : (Color)clc.ConvertFromString(context.Server.UrlDecode(C));
            if (S == -1) { S = 12; }
            if (X == -1) { X = 5; }
            if (Y == -1) { Y = 2; }

            Color[] LineColor = { Color.OrangeRed, Color.SeaGreen, Color.Black, Color.DeepPink, Color.Black };
            string code = ZH.Randow(L);
            // The code is stored before drawing, and the drawn text is read back from the session,
            // so image and session always hold the same code.
            context.Session["VerifyCode"] = code;
            Bitmap image = new Bitmap(W, H);
            Graphics g = Graphics.FromImage(image);
            g.Clear(bg);
            Random rand = new Random();
            // Alpha falls in 50 to 149, and Next(4) picks a colour from indexes 0 to 3. One pen
            // draws all three noise lines.
            Pen pen = new Pen(Color.FromArgb(rand.Next(50, 150), LineColor[rand.Next(4)]), 1);
            for (int i = 0; i < 3; i++)
            {
                g.DrawLines(pen, new PointF[2] { new PointF(rand.Next(0, W), rand.Next(0, H)), new PointF(rand.Next(0, W), rand.Next(0, H)) });
            }

            Font font = new Font("Courier New", S, B ? FontStyle.Bold : FontStyle.Regular);
            SolidBrush brush = new SolidBrush(tc);//定义画刷  
            // The text box starts at (X, Y) but keeps the full image size, so text past the right
            // or bottom edge is clipped.
            RectangleF rectangle = new RectangleF(X, Y, W, H);
            g.SmoothingMode = SmoothingMode.Default;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
            g.DrawString(context.Session["VerifyCode"].ToString(), font, brush, rectangle);
            // Saved as GIF to match the ContentType set at the start.
            image.Save(context.Response.OutputStream,ImageFormat.Gif);
            //释放资源
            font.Dispose();
            brush.Dispose();
            g.Dispose();
            pen.Dispose();
            image.Dispose();
        }
    }
}
