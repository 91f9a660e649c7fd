/*
 * Tests the verification-code flow end to end. The page embeds the image URL with its settings,
 * the handler returns a GIF of the requested size, and the code stored for that reply's cookie is
 * read back and posted to the page. A post succeeds only with the right code sent under the
 * image's cookie.
 */
using System.Drawing;
using System.IO;
using Xunit;

namespace CyriRo.Tests
{
    public class VerifyCodeTests
    {
        /// <summary>
        /// Decodes the reply body and fails the test unless it is a GIF, so later size checks run
        /// on a real decoded image.
        /// </summary>
        static Image Gif(Reply reply)
        {
            Image image = Image.FromStream(new MemoryStream(reply.Body));
            Assert.Equal(System.Drawing.Imaging.ImageFormat.Gif.Guid, image.RawFormat.Guid);
            return image;
        }

        [Fact]
        public void PageChecksTheCodeThatTheImageDrew()
        {
            Reply page = Site.Get("Default.aspx");
            Assert.Contains("<img src=\"/VerifyCode.ashx?L=5&W=90&H=26&BG=%23FFFFEE&S=14&B=True&X=4&Y=3&C=Navy\" id=\"Code\" width=\"90\" height=\"26\" border=\"0\"", page.Text);
            Reply image = Site.Get("VerifyCode.ashx", "L=5&W=90&H=26&BG=%23FFFFEE&S=14&B=True&X=4&Y=3&C=Navy");
            Assert.Equal(new Size(90, 26), Gif(image).Size);
            // Reads back the code the image request stored, sending the cookie from that image
            // reply.
            string code = Site.Get("SessionCode.ashx", "", image.Cookie).Text;
            Assert.Equal(5, code.Length);

            Assert.Contains("验证码正确", new Form(page).Field("CodeText", code).Field("Check", "验证").Post("Default.aspx", image.Cookie).Text);
            Assert.Contains("验证码错误", new Form(page).Field("CodeText", code + "x").Field("Check", "验证").Post("Default.aspx", image.Cookie).Text);
            // The correct code posted without the cookie must fail, so the check depends on the
            // session that drew the image.
            Assert.Contains("验证码错误", new Form(page).Field("CodeText", code).Field("Check", "验证").Post("Default.aspx").Text);
        }

        [Fact]
        public void HandlerFallsBackToItsDefaultsOnMissingOrBadValues()
        {
            // W is not a number and B is not a boolean, so the expected 50x20 size and 4-character
            // code are the handler's defaults.
            Reply image = Site.Get("VerifyCode.ashx", "W=wide&B=maybe");
            Assert.Equal(new Size(50, 20), Gif(image).Size);
            Assert.Equal(4, Site.Get("SessionCode.ashx", "", image.Cookie).Text.Length);
        }
    }
}
