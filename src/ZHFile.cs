/*
 * Static helpers for uploaded files and images. The UpFile and UpMultiFile overloads check an
 * upload against a size limit in KB and a comma-separated list of extensions. A passing file is
 * saved under a base name, either the one given or one built from the current time and ZH.Randow,
 * and the outcome is reported in an UpLoadResult. BlockMap writes a scaled copy of an image that
 * fits a box, optionally padded to the full box with a fill color; HopeImage computes the same
 * fitted size without writing, and GetImg reads the raw size. Upload and BlockMap paths that
 * contain a colon after their first character are used as they are; all other paths get ZH.path in
 * front.
 */
using System;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;

namespace CyriRo
{
    /// <summary>
    /// 公共类 - 文件处理
    /// </summary>
    public sealed class ZHFile
    {
        /// <summary>
        /// The private constructor means only the static members are used.
        /// </summary>
        private ZHFile()
        {
        }

        #region 上传文件和设置获取

        /// <summary>
        /// 上传单个文件
        /// </summary>
        /// <param name="up">HtmlInputFile控件 必需</param>
        /// <param name="filetypes">文件类型</param>
        /// <param name="maxsize">文件最大大小单位是KB 必需</param>
        /// <param name="filename">名字不需要扩展名,如没有自动定义时间 有定义前缀命名规则 可空</param>
        /// <param name="filesavepath">保存的物理路径 必需</param>
        /// <param name="stream">是否同时读取文件字节</param>
        /// <returns>上传结果文件物理路径是完全限定名</returns>
        public static UpLoadResult UpFile(HtmlInputFile up, string filetypes, long maxsize, string filename, string filesavepath, bool stream)
        {
            UpLoadResult upback = new UpLoadResult();
            if (string.IsNullOrEmpty(filename))
            {
                // The name is the time on a 24-hour clock ("HH") plus four characters from
                // ZH.Randow.
                filename =
                    System.DateTime.Now.ToString("yyyyMMddHHmmss", ZH.format) + ZH.Randow(4);
            }
            // A null control returns the new result with nothing set on it by this method.
            if (up == null)
            {
                return upback;
            }
            else if (string.IsNullOrEmpty(up.Value))
            {
                upback.State = UpLoadState.NotUp;
                upback.Error = "您还没有上传文件,请上传";
                return upback;
            }
            else if (up.PostedFile.ContentLength > (maxsize * 1024))
            {
                upback.State = UpLoadState.Defeat;
                upback.Error = "上传文件不能超过 "
                    + (maxsize).ToString(ZH.format)
                    + " KB,您现在的文件为 "
                    + up.PostedFile.ContentLength / 1024
                    + " KB";
                return upback;
            }
            upback.FileSize = up.PostedFile.ContentLength;
            // The extension keeps its dot and is lowercased, so the list entries must look like
            // ".jpg,.png" with no spaces; e.g. "a.JPG" gives ".jpg", while a list entry " .png"
            // never matches.
            string ext = Path.GetExtension(up.PostedFile.FileName).ToLower(ZH.cinfo);
            // With no type list the method returns here: FileSize is set, State is Defeat and
            // nothing is saved to disk.
            if (string.IsNullOrEmpty(filetypes))
            {
                upback.State = UpLoadState.Defeat;
                return upback;
            }
            else
            {
                string[] fs = filetypes.Split(',');
                bool ispass = false;
                foreach (string f in fs)
                {
                    if (f == ext)
                    {
                        ispass = true;
                        break;
                    }
                }
                if (ispass == false)
                {
                    upback.State = UpLoadState.Defeat;
                    upback.Error = "上传文件类型只能是 "
                        + filetypes
                        + " 中的一种,您上传了 " + ext + " 文件,请重新上传";
                    return upback;
                }
                else
                {
                    upback.FileExt = ext;
                    // When stream is true, all the bytes are read into Filebyte before the file is
                    // saved.
                    if (stream)
                    {
                        upback.Filebyte = new byte[up.PostedFile.ContentLength];
                        up.PostedFile.InputStream.Read(upback.Filebyte, 0, up.PostedFile.ContentLength);
                    }
                    upback.FileName = filename + ext;
                    upback.FileNameWithoutExtension = filename;
                    up.PostedFile.SaveAs((filesavepath.IndexOf(":") > 0 ? "" : ZH.path) + filesavepath + upback.FileName);
                    // The input control is disposed after the save, and FilePath is built from the
                    // same expression used for the save.
                    up.Dispose();
                    upback.FilePath = (filesavepath.IndexOf(":") > 0 ? "" : ZH.path) + filesavepath + upback.FileName;
                    upback.State = UpLoadState.Success;
                    return upback;
                }
            }

        }
        /// <summary>
        /// 上传单个文件
        /// </summary>
        /// <param name="up">HttpPostedFile对象 必需</param>
        /// <param name="filetypes">文件类型</param>
        /// <param name="maxsize">文件最大大小单位是KB 必需</param>
        /// <param name="filename">名字不需要扩展名,如没有自动定义时间 有定义前缀命名规则 可空</param>
        /// <param name="filesavepath">保存的物理路径 必需</param>
        /// <param name="stream">是否同时读取文件字节</param>
        /// <returns>上传结果文件物理路径是完全限定名</returns>
        public static UpLoadResult UpFile(HttpPostedFile up, string filetypes, long maxsize, string filename, string filesavepath, bool stream)
        {
            UpLoadResult upback = new UpLoadResult();
            if (string.IsNullOrEmpty(filename))
            {
                filename =
                    System.DateTime.Now.ToString("yyyyMMddHHmmss", ZH.format) + ZH.Randow(4);
            }
            if (up == null)
            {
                return upback;
            }
            else if (string.IsNullOrEmpty(up.FileName))
            {
                upback.State = UpLoadState.NotUp;
                upback.Error = "您还没有上传文件,请上传";
                return upback;
            }
            else if (up.ContentLength > (maxsize * 1024))
            {
                upback.State = UpLoadState.Defeat;
                upback.Error = "上传文件不能超过 "
                    + (maxsize).ToString(ZH.format)
                    + " KB,您现在的文件为 "
                    + up.ContentLength / 1024
                    + " KB";
                return upback;
            }
            upback.FileSize = up.ContentLength;
            // The extension rules match the control overload: lowercased, dot included, and
            // compared exactly against each comma-separated entry.
            string ext = Path.GetExtension(up.FileName).ToLower(ZH.cinfo);
            if (string.IsNullOrEmpty(filetypes))
            {
                upback.State = UpLoadState.Defeat;
                return upback;
            }
            else
            {
                string[] fs = filetypes.Split(',');
                bool ispass = false;
                foreach (string f in fs)
                {
                    if (f == ext)
                    {
                        ispass = true;
                        break;
                    }
                }
                if (ispass == false)
                {
                    upback.State = UpLoadState.Defeat;
                    upback.Error = "上传文件类型只能是 "
                        + filetypes
                        + " 中的一种,您上传了 " + ext + " 文件,请重新上传";
                    return upback;
                }
                else
                {
                    upback.FileExt = ext;
                    if (stream)
                    {
                        upback.Filebyte = new byte[up.ContentLength];
                        up.InputStream.Read(upback.Filebyte, 0, up.ContentLength);
                    }
                    upback.FileName = filename + ext;
                    upback.FileNameWithoutExtension = filename;
                    // As above, filesavepath must end with a separator, and a colon after the
                    // first character marks it as a full path.
                    up.SaveAs((filesavepath.IndexOf(":") > 0 ? "" : ZH.path) + filesavepath + upback.FileName);
                    upback.FilePath = (filesavepath.IndexOf(":") > 0 ? "" : ZH.path) + filesavepath + upback.FileName;
                    upback.State = UpLoadState.Success;
                    return upback;
                }
            }

        }
        /// <summary>
        /// 多文件上传
        /// </summary>
        /// <param name="ups">HttpFileColletion对象 必需</param>
        /// <param name="filetypes">文件类型</param>
        /// <param name="maxsize">文件最大大小单位是KB 必需</param>
        /// <param name="filename">名字不需要扩展名,如没有自动定义时间 有定义前缀命名规则 可空</param>
        /// <param name="filesavepath">保存的物理路径 必需</param>
        /// <param name="stream">是否同时读取文件字节</param>
        /// <returns>上传结果文件物理路径是完全限定名</returns>
        public static UpLoadResult[] UpMultiFile(HttpFileCollection ups, string filetypes, long maxsize, string filename, string filesavepath, bool stream)
        {
            // Results line up with the posted files by index; a null entry leaves its slot as it
            // is.
            UpLoadResult[] upback = new UpLoadResult[ups.Count];
            for (int i = 0; i < ups.Count; i++)
            {
                // A generated name is set on the first pass and is no longer empty after that, so
                // every file in the call shares one base name.
                if (string.IsNullOrEmpty(filename))
                {
                    filename =
                        System.DateTime.Now.ToString("yyyyMMddHHmmss", ZH.format) + ZH.Randow(4);
                }
                if (ups == null)
                {
                    return upback;
                }
                else if (ups[i] != null)
                {
                    if (string.IsNullOrEmpty(ups[i].FileName))
                    {
                        upback[i].State = UpLoadState.NotUp;
                        upback[i].Error = "您还没有上传文件,请上传";
                    }
                    else if (ups[i].ContentLength > (maxsize * 1024))
                    {
                        upback[i].State = UpLoadState.Defeat;
                        upback[i].Error = "上传文件不能超过 "
                            + (maxsize).ToString(ZH.format)
                            + " KB,您现在的文件为 "
                            + ups[i].ContentLength / 1024
                            + " KB";
                    }
                    else
                    {
                        upback[i].FileSize = ups[i].ContentLength;
                        string ext = Path.GetExtension(ups[i].FileName).ToLower(ZH.cinfo);
                        // With an empty type list no file passes, and none is saved.
                        if (string.IsNullOrEmpty(filetypes))
                        {
                            upback[i].State = UpLoadState.Defeat;
                            continue;
                        }
                        else
                        {
                            string[] fs = filetypes.Split(',');
                            bool ispass = false;
                            foreach (string f in fs)
                            {
                                if (f == ext)
                                {
                                    ispass = true;
                                    break;
                                }
                            }
                            if (ispass == false)
                            {
                                upback[i].State = UpLoadState.Defeat;
                                upback[i].Error = "上传文件类型只能是 "
                                    + filetypes
                                    + " 中的一种,您上传了 " + ext + " 文件,请重新上传";
                                // A rejected type skips only this file; the files after it are
                                // still checked and saved.
                                continue;
                            }
                            else
                            {
                                upback[i].FileExt = ext;
                                if (stream)
                                {
                                    upback[i].Filebyte = new byte[ups[i].ContentLength];
                                    ups[i].InputStream.Read(upback[i].Filebyte, 0, ups[i].ContentLength);
                                }
                                // The index is added to the base name, e.g. base "pic", index 2
                                // and ".png" give "pic2.png"; FileNameWithoutExtension keeps the
                                // base without the index.
                                upback[i].FileName = filename + i + ext;
                                upback[i].FileNameWithoutExtension = filename;
                                // The save path is built as in UpFile, with no separator added
                                // between the folder and the name.
                                ups[i].SaveAs((filesavepath.IndexOf(":") > 0 ? "" : ZH.path) + filesavepath + upback[i].FileName);
                                upback[i].FilePath = (filesavepath.IndexOf(":") > 0 ? "" : ZH.path) + filesavepath + upback[i].FileName;
                                upback[i].State = UpLoadState.Success;
                            }
                        }
                    }
                }
            }
            return upback;
        }
        /// <summary>
        /// 多文件上传
        /// </summary>
        /// <param name="ups">HttpPostedFile数组 必需</param>
        /// <param name="filetypes">文件类型</param>
        /// <param name="maxsize">文件最大大小单位是KB 必需</param>
        /// <param name="filename">名字不需要扩展名,如没有自动定义时间 有定义前缀命名规则 可空</param>
        /// <param name="filesavepath">保存的物理路径 必需</param>
        /// <param name="stream">是否同时读取文件字节</param>
        /// <returns>上传结果文件物理路径是完全限定名</returns>
        public static UpLoadResult[] UpMultiFile(HttpPostedFile[] ups, string filetypes, long maxsize, string filename, string filesavepath, bool stream)
        {
            // This is the array form of the collection overload and follows the same rules: one
            // shared base name, the index as a suffix, and a file of a type not in the list
            // skipped.
            UpLoadResult[] upback = new UpLoadResult[ups.Length];
            for (int i = 0; i < ups.Length; i++)
            {
                if (string.IsNullOrEmpty(filename))
                {
                    filename =
                        DateTime.Now.ToString("yyyyMMddHHmmss", ZH.format) + ZH.Randow(4);
                }
                // Once this test is reached, ups.Length has already been read for the loop.
                if (ups == null)
                {
                    return upback;
                }
                else if (ups[i] != null)
                {
                    if (string.IsNullOrEmpty(ups[i].FileName))
                    {
                        upback[i].State = UpLoadState.NotUp;
                        upback[i].Error = "您还没有上传文件,请上传";
                    }
                    else if (ups[i].ContentLength > (maxsize * 1024))
                    {
                        upback[i].State = UpLoadState.Defeat;
                        upback[i].Error = "上传文件不能超过 "
                            + (maxsize).ToString(ZH.format)
                            + " KB,您现在的文件为 "
                            + ups[i].ContentLength / 1024
                            + " KB";
                    }
                    else
                    {
                        upback[i].FileSize = ups[i].ContentLength;
                        string ext = Path.GetExtension(ups[i].FileName).ToLower(ZH.cinfo);
                        if (string.IsNullOrEmpty(filetypes))
                        {
                            upback[i].State = UpLoadState.Defeat;
                            continue;
                        }
                        else
                        {
                            string[] fs = filetypes.Split(',');
                            bool ispass = false;
                            foreach (string f in fs)
                            {
                                if (f == ext)
                                {
                                    ispass = true;
                                    break;
                                }
                            }
                            if (ispass == false)
                            {
                                upback[i].State = UpLoadState.Defeat;
                                upback[i].Error = "上传文件类型只能是 "
                                    + filetypes
                                    + " 中的一种,您上传了 " + ext + " 文件,请重新上传";
                                continue;
                            }
                            else
                            {
                                upback[i].FileExt = ext;
                                if (stream)
                                {
                                    upback[i].Filebyte = new byte[ups[i].ContentLength];
                                    ups[i].InputStream.Read(upback[i].Filebyte, 0, ups[i].ContentLength);
                                }
                                // Same naming as the collection overload: the base name, then the
                                // index, then the lowercased extension.
                                upback[i].FileName = filename + i + ext;
                                upback[i].FileNameWithoutExtension = filename;
                                ups[i].SaveAs((filesavepath.IndexOf(":") > 0 ? "" : ZH.path) + filesavepath + upback[i].FileName);
                                upback[i].FilePath = (filesavepath.IndexOf(":") > 0 ? "" : ZH.path) + filesavepath + upback[i].FileName;
                                upback[i].State = UpLoadState.Success;
                            }
                        }
                    }
                }
            }
            return upback;
        }
        #endregion

        #region 图片处理
        /// <summary>
        /// 缩略图
        /// </summary>
        /// <param name="sourcepath">原图物理路径是相对路径</param>
        /// <param name="maxwidth">图片最大宽度</param>
        /// <param name="maxheight">图片最大高度</param>
        /// <param name="color">补色</param>
        /// <param name="bmpath">缩略图物理路径是相对路径</param>
        public static void BlockMap(string sourcepath, int maxwidth,
            int maxheight, string color, string bmpath)
        {
            // The thumbnail keeps the source's base name, and bmpath is the folder it goes into.
            string filename = Path.GetFileNameWithoutExtension(sourcepath);
            string ext = Path.GetExtension(sourcepath).ToLower(ZH.cinfo);
            // A source path with no extension returns before any file is opened.
            if (string.IsNullOrEmpty(ext))
            {
                return;
            }
            Image sourceimage = Image.FromFile((sourcepath.IndexOf(":") > 0 ? "" : ZH.path) + sourcepath);
            int targetwidth = 0;
            int targetheight = 0;
            int targetX = 0;
            int targetY = 0;
            // Scaling happens only when the source is wider or taller than the box; a smaller
            // image keeps its size.
            if (maxwidth < sourceimage.Width
                || maxheight < sourceimage.Height)
            {
                // The box is wider in shape than the source, so the height is fitted. E.g. box
                // 200x100 with source 400x400 gives 100x100 at X 50; box 100x100 with source
                // 400x200 takes the else branch and gives 100x50 at Y 25. Integer division rounds
                // down.
                if ((float)maxwidth / (float)maxheight
                    > (float)sourceimage.Width / (float)sourceimage.Height)
                {
                    targetwidth = maxheight * sourceimage.Width / sourceimage.Height;
                    targetheight = maxheight;
                    targetX = (maxwidth - targetwidth) / 2;
                }
                else
                {
                    targetwidth = maxwidth;
                    targetheight = maxwidth * sourceimage.Height / sourceimage.Width;
                    targetY = (maxheight - targetheight) / 2;
                }
            }
            else
            {
                targetwidth = sourceimage.Width;
                targetheight = sourceimage.Height;
                // A smaller source is centered in the box; the offsets only take effect when a
                // fill color makes the canvas box-sized.
                targetX = (maxwidth - targetwidth) / 2;
                targetY = (maxheight - targetheight) / 2;
            }

            // Without a color the canvas is exactly the fitted size and the offsets are reset to
            // zero; with a color the canvas is the full box, filled with that color, and the image
            // is centered on it.
            Bitmap targetimage = (string.IsNullOrEmpty(color)) ? new Bitmap(targetwidth, targetheight) : new Bitmap(maxwidth, maxheight);
            Graphics gr = Graphics.FromImage(targetimage);
            if (!string.IsNullOrEmpty(color))
            {
                // The color string goes through ColorConverter, so names such as "White" or forms
                // such as "#FFFFFF" are accepted.
                gr.Clear((Color)new System.Drawing.ColorConverter().ConvertFromString(color));
            }
            else
            {
                targetX = 0;
                targetY = 0;
            }

            gr.SmoothingMode = SmoothingMode.HighQuality;
            gr.InterpolationMode = InterpolationMode.HighQualityBicubic;
            gr.DrawImage(sourceimage, new Rectangle(targetX, targetY, targetwidth, targetheight),
              0, 0, sourceimage.Width, sourceimage.Height, GraphicsUnit.Pixel);


            sourceimage.Dispose();
            gr.Dispose();
            // The output folder follows the same colon rule as the source, and again no separator
            // is added before the file name.
            string bmps = (bmpath.IndexOf(":") > 0 ? "" : ZH.path);
            // The output format follows the source extension; any other extension, such as ".bmp",
            // is saved as JPEG with a .jpg name.
            switch (ext)
            {
                case ".jpg":
                    targetimage.Save(bmps + bmpath + filename + ".jpg", System.Drawing.Imaging.ImageFormat.Jpeg);
                    break;
                case ".gif":
                    targetimage.Save(bmps + bmpath + filename + ".gif", System.Drawing.Imaging.ImageFormat.Gif);
                    break;
                case ".png":
                    targetimage.Save(bmps + bmpath + filename + ".png", System.Drawing.Imaging.ImageFormat.Png);
                    break;
                default:
                    targetimage.Save(bmps + bmpath + filename + ".jpg", System.Drawing.Imaging.ImageFormat.Jpeg);
                    break;
            }
            targetimage.Dispose();
        }
        /// <summary>
        /// 得到裁剪图尺寸
        /// </summary>
        /// <param name="filepath">文件相对路径</param>
        /// <param name="width">希望缩略的宽</param>
        /// <param name="height">希望缩略的高</param>
        /// <returns>缩略后的尺寸</returns>
        public static Size HopeImage(string filepath, int width, int height)
        {
            Size size = new Size();
            Image image = null;
            try
            {
                // Same fitting rule as BlockMap without offsets, and the path always gets ZH.path
                // in front; e.g. width 200, height 100 with a 400x400 image gives 100x100.
                image = System.Drawing.Image.FromFile(ZH.path + filepath);
                if (width < image.Width || height < image.Height)
                {
                    if ((float)width / (float)height > (float)image.Width / (float)image.Height)
                    {
                        size.Width = height * image.Width / image.Height;
                        size.Height = height;
                    }
                    else
                    {
                        size.Width = width;
                        size.Height = width * image.Height / image.Width;
                    }
                }
                else
                {
                    size.Width = image.Width;
                    size.Height = image.Height;
                }
                image.Dispose();
            }
            catch (System.Exception)
            {
                // Any failure, such as a missing file or unreadable image, returns the requested
                // width and height.
                size.Width = width;
                size.Height = height;
            }
            return size;
        }
        /// <summary>
        /// 获取图片尺寸
        /// </summary>
        /// <param name="filepath">相对路径</param>
        /// <returns>图片尺寸</returns>
        public static Size GetImg(string filepath)
        {
            Size size = new Size(0, 0);
            try
            {
                // Any failure leaves the size at 0x0.
                Image image = System.Drawing.Image.FromFile(ZH.path + filepath);
                size.Width = image.Width;
                size.Height = image.Height;
                image.Dispose();
            }
            catch (System.Exception)
            {
            }
            return size;
        }
        #endregion
        /// <summary>
        /// 获得输出流
        /// </summary>
        public static System.Drawing.Image GetStream(byte[] m)
        {
            // The MemoryStream is left open, because an Image read from a stream needs that stream
            // for as long as the image is used.
            MemoryStream ms = new MemoryStream(m);
            return System.Drawing.Bitmap.FromStream(ms);
        }

        #region 删除
        /// <summary>
        /// 删除指定文件
        /// </summary>
        /// <param name="filepath">文件相对路径</param>
        public static void Del(string filepath)
        {
            // ZH.path is always put in front; a path with no extension, or a file that does not
            // exist, is skipped without an error.
            if (!string.IsNullOrEmpty(Path.GetExtension(ZH.path + filepath)) && File.Exists(ZH.path + filepath))
            {
                File.Delete(ZH.path + filepath);
            }
        }
        #endregion
    }
}
