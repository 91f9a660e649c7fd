/*
 * Tests uploads by posting multipart forms to Default.aspx and reading the list it renders inside
 * ul id="uploaded", then checks the saved files under Site.Root/upload. The last test calls the
 * ZHFile image helpers directly inside the site's domain on a 1000x500 picture and compares the
 * sizes they report.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace CyriRo.Tests
{
    public class FileTests
    {
        /// <summary>
        /// A blank PNG of the given size, so the upload has real image bytes to scale.
        /// </summary>
        static byte[] Png(int width, int height)
        {
            MemoryStream ms = new MemoryStream();
            new Bitmap(width, height).Save(ms, ImageFormat.Png);
            return ms.ToArray();
        }

        /// <summary>
        /// Gives an empty string when the list is missing, so a failed check shows what was
        /// rendered instead.
        /// </summary>
        static string Uploaded(Reply reply)
        {
            return Regex.Match(reply.Text, "<ul id=\"uploaded\">(.*?)</ul>").Groups[1].Value;
        }

        [Fact]
        public void AnAllowedFileIsSavedWithItsThumbnail()
        {
            string up = Uploaded(new Form(Site.Get("Default.aspx")).File("OneFile", "wide.PNG", Png(1000, 500)).Field("UpOne", "上传").Post("Default.aspx"));
            // The saved name ends in lower-case .png although wide.PNG was sent; the backreference
            // requires the thumbnail to be the same name with the s_ prefix, reported as 200x200
            // while the original keeps 1000x500.
            Match m = Regex.Match(up, "^<li>Success  (\\w+\\.png)</li><li><img src=\"/upload/s_\\1\" alt=\"\" /> 200x200</li>$");
            Assert.True(m.Success, up);
            Assert.Equal(new Size(1000, 500), Image.FromFile(Path.Combine(Site.Root, "upload", m.Groups[1].Value)).Size);
        }

        [Fact]
        public void WrongTypeTooLargeAndMissingFilesAreRefused()
        {
            Reply page = Site.Get("Default.aspx");
            Assert.Equal("<li>Defeat 上传文件类型只能是 .jpg,.gif,.png 中的一种,您上传了 .txt 文件,请重新上传 </li>",
                Uploaded(new Form(page).File("OneFile", "a.txt", new byte[10]).Field("UpOne", "上传").Post("Default.aspx")));
            // 600 * 1024 bytes are reported as 600 KB against the 512 KB limit, although the
            // extension is allowed.
            Assert.Equal("<li>Defeat 上传文件不能超过 512 KB,您现在的文件为 600 KB </li>",
                Uploaded(new Form(page).File("OneFile", "big.png", new byte[600 * 1024]).Field("UpOne", "上传").Post("Default.aspx")));
            Assert.Equal("<li>NotUp 您还没有上传文件,请上传 </li>",
                Uploaded(new Form(page).Field("UpOne", "上传").Post("Default.aspx")));
        }

        [Fact]
        public void SeveralFilesShareOneNameWithTheirIndex()
        {
            // Four files under one field name; c.txt is refused with a Defeat line.
            string up = Uploaded(new Form(Site.Get("Default.aspx")).File("ManyFiles", "a.png", Png(10, 10)).File("ManyFiles", "b.gif", Png(10, 10))
                .File("ManyFiles", "c.txt", new byte[1]).File("ManyFiles", "d.png", Png(10, 10)).Field("UpMany", "多文件上传").Post("Default.aspx"));
            // The saved names share one stem followed by the file's position, so the png after the
            // refused file ends in 3, not 2; \k<1> requires the same stem on every line.
            Match m = Regex.Match(up, "^<li>Success  (\\w+)0\\.png</li><li><img[^>]*> 200x200</li><li>Success  \\k<1>1\\.gif</li><li><img[^>]*> 200x200</li><li>Defeat [^<]*\\.txt[^<]*</li><li>Success  \\k<1>3\\.png</li>");
            Assert.True(m.Success, up);
            Assert.True(File.Exists(Path.Combine(Site.Root, "upload", m.Groups[1].Value + "3.png")));
        }

        [Fact]
        public void ImagesAreScaledMeasuredAndDeleted()
        {
            string sizes = (string)Site.Run(() =>
            {
                new Bitmap(1000, 500).Save(ZH.path + "/upload/scale.png", ImageFormat.Png);
                // A colour fills the 200x200 box around the scaled picture, which the corner pixel
                // check below confirms; without a colour the output keeps the 2:1 shape at
                // 200x100.
                ZHFile.BlockMap("/upload/scale.png", 200, 200, "#336699", "/upload/c_");
                ZHFile.BlockMap("/upload/scale.png", 200, 200, null, "/upload/n_");
                // A 2000x2000 target leaves the 1000x500 picture at its own size.
                ZHFile.BlockMap("/upload/scale.png", 2000, 2000, null, "/upload/l_");
                Size fit = ZHFile.HopeImage("/upload/scale.png", 200, 200);
                Image stream = ZHFile.GetStream(File.ReadAllBytes(ZH.path + "/upload/n_scale.png"));
                Color corner = ((Bitmap)Image.FromFile(ZH.path + "/upload/c_scale.png")).GetPixel(0, 0);
                // Del removes the original, so File.Exists at the end must be False.
                ZHFile.Del("/upload/scale.png");
                return string.Join(" ", ZHFile.GetImg("/upload/c_scale.png"), ZHFile.GetImg("/upload/n_scale.png"), ZHFile.GetImg("/upload/l_scale.png"),
                    fit, stream.Size, corner.ToArgb() == ColorTranslator.FromHtml("#336699").ToArgb(), File.Exists(ZH.path + "/upload/scale.png"));
            });
            Assert.Equal("{Width=200, Height=200} {Width=200, Height=100} {Width=1000, Height=500} {Width=200, Height=100} {Width=200, Height=100} True False", sizes);
        }
    }
}
