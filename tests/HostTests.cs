/*
 * Drives the library inside the running site: each test sends a job name to Default.aspx through
 * Host and checks the text, headers, cookies or files that come back. All tests share the host
 * collection, so they run one at a time against the one site from Host.Ensure. Files the site
 * writes are read straight from Host.Site to check their bytes and sizes.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Text;
using Xunit;

namespace Talnevia.fun.Tests
{
    /// <summary>
    /// 在真实的 ASP.NET 宿主中通过 tests/site/Default.aspx 调用类库
    /// </summary>
    [Collection("host")]
    public class HostTests
    {
        /// <summary>
        /// The last digit of the year, then the day of the year: a year ending in 4 on day 36 gives
        /// /4/36/. Saved uploads and remote pictures are expected in this folder.
        /// </summary>
        static readonly string Today = "/" + DateTime.Today.Year % 10 + "/" + DateTime.Today.DayOfYear + "/";

        [Fact]
        public void Captcha_DrawsTheDigitsKeptInSession()
        {
            CookieContainer jar = new CookieContainer();
            using (HttpWebResponse res = Host.Send("Default.aspx?job=captcha", jar))
            using (Image img = Image.FromStream(res.GetResponseStream()))
            {
                Assert.Equal("image/Jpeg", res.ContentType);
                Assert.Equal(ImageFormat.Jpeg, img.RawFormat);
                Assert.Equal(new Size(54, 20), img.Size);
            }
            // The jar carries the session cookie, so the session job reads back the five digits
            // that the captcha request stored.
            Assert.Matches("^[0-9]{5}$", Host.Get("Default.aspx?job=session", jar));
        }

        [Fact]
        public void Cookies_SetGetAndRemove()
        {
            CookieContainer jar = new CookieContainer();
            Host.Get("Default.aspx?job=setcookie", jar);
            Cookie c = jar.GetCookies(new Uri(Host.Url))["c"];
            Assert.Equal("v1", c.Value);
            // The expiry is allowed a tenth of a day of slack around three days.
            Assert.InRange((c.Expires - DateTime.Now).TotalDays, 2.9, 3.1);
            Assert.Equal("v1", Host.Get("Default.aspx?job=getcookie", jar));

            Host.Get("Default.aspx?job=setcookie10", jar);
            c = jar.GetCookies(new Uri(Host.Url))["c"];
            Assert.Equal("v2", c.Value);
            Assert.InRange((c.Expires - DateTime.Now).TotalDays, 9.9, 10.1);

            // Removal shows as an empty c value in Set-Cookie, after which reading the cookie
            // gives an empty string.
            using (HttpWebResponse res = Host.Send("Default.aspx?job=delcookie", jar))
                Assert.Contains("c=;", res.Headers["Set-Cookie"]);
            Assert.Equal("", Host.Get("Default.aspx?job=getcookie", jar));
        }

        [Fact]
        public void QueryString_GetIntAndGetString()
        {
            // Ids that are not whole integers, or are empty, read as 0; a missing s reads as
            // empty, and s comes back with its outer spaces trimmed.
            Assert.Equal("12|ab c", Host.Get("Default.aspx?job=query&id=12&s=%20ab%20c%20"));
            Assert.Equal("0|", Host.Get("Default.aspx?job=query&id=12a"));
            Assert.Equal("0|", Host.Get("Default.aspx?job=query&id="));
        }

        [Fact]
        public void ClientIP_PrefersForwardedFor()
        {
            // X-Forwarded-For wins over the connection's address when it is present.
            Assert.Equal("192.0.2.7", Host.Get("Default.aspx?job=ip", null, "X-Forwarded-For: 192.0.2.7"));
            Assert.Equal("127.0.0.1", Host.Get("Default.aspx?job=ip"));
        }

        [Fact]
        public void ServerFiles_CreateWriteReadSizeDelete()
        {
            string dir = Path.Combine(Host.Site, "d");
            Assert.Equal(dir, Host.Get("Default.aspx?job=map&p=~/d"));
            // mkdir is expected to answer 0 when it creates the folder, 1 when the folder already
            // exists and 2 for an empty path.
            Assert.Equal("0", Host.Get("Default.aspx?job=mkdir&p=~/d/e"));
            Assert.Equal("1", Host.Get("Default.aspx?job=mkdir&p=~/d/e"));
            Assert.Equal("2", Host.Get("Default.aspx?job=mkdir&p="));

            string text = WebUtility.UrlEncode("中文 text");
            Assert.Equal("True", Host.Get("Default.aspx?job=write&p=~/d/gb.txt&t=" + text));
            // The write job must store gb2312 bytes, which are compared on disk byte for byte.
            Assert.Equal(Encoding.GetEncoding("gb2312").GetBytes("中文 text"), File.ReadAllBytes(Path.Combine(dir, "gb.txt")));
            Assert.Equal("中文 text", Host.Get("Default.aspx?job=read&p=~/d/gb.txt"));
            Assert.Equal("", Host.Get("Default.aspx?job=read&p=~/d/none.txt"));

            foreach (string cs in new[] { "gb2312", "utf-8" })
            {
                // Each charset must round-trip through the ADO writer and a read with the same
                // charset; the utf-8 pass overwrites the gb2312 ado.txt.
                Assert.Equal("True", Host.Get("Default.aspx?job=ado&cs=" + cs + "&p=~/d/e/ado.txt&t=" + text));
                Assert.Equal("中文 text", Host.Get("Default.aspx?job=read&cs=" + cs + "&p=~/d/e/ado.txt"));
            }
            // 20 is the byte total under d: gb.txt holds 9 (4 for the two characters and 5 for "
            // text"), and the UTF-8 ado.txt written last holds 11 (6 + 5, with no byte order
            // mark).
            Assert.Equal("20", Host.Get("Default.aspx?job=size&p=~/d"));

            // A second delete of the same file reports False.
            Assert.Equal("True", Host.Get("Default.aspx?job=del&p=~/d/gb.txt"));
            Assert.Equal("False", Host.Get("Default.aspx?job=del&p=~/d/gb.txt"));
        }

        /// <summary>
        /// Builds the multipart body by hand: an empty __VIEWSTATE field, then the file in field
        /// ful_Pic. Returns the page text.
        /// </summary>
        static string Upload(string query, string fileName, byte[] content)
        {
            string b = "----b" + Guid.NewGuid().ToString("N");
            MemoryStream ms = new MemoryStream();
            byte[] head = Encoding.UTF8.GetBytes("--" + b + "\r\nContent-Disposition: form-data; name=\"__VIEWSTATE\"\r\n\r\n\r\n--" + b
                + "\r\nContent-Disposition: form-data; name=\"ful_Pic\"; filename=\"" + fileName + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
            byte[] tail = Encoding.UTF8.GetBytes("\r\n--" + b + "--\r\n");
            ms.Write(head, 0, head.Length);
            ms.Write(content, 0, content.Length);
            ms.Write(tail, 0, tail.Length);
            return Host.Get("Default.aspx?job=" + query, null, null, ms.ToArray(), "multipart/form-data; boundary=" + b);
        }

        [Fact]
        public void Upload_SavesUnderAutoNameOrGivenPath()
        {
            byte[] pic = Host.Picture(40, 30, ImageFormat.Jpeg);
            string url = Upload("upload", "photo.JPG", pic);
            // The auto name sits under ~/xn_pic plus the date folder, is digits followed by two
            // characters from 0-9a-z, and the .JPG extension comes back lower-cased.
            Assert.Matches("^~/xn_pic" + Today + "[0-9]+[0-9a-z]{2}\\.jpg$", url);
            // Substring(1) drops the ~, so the virtual path appends to the site folder.
            Assert.Equal(pic, File.ReadAllBytes(Host.Site + url.Substring(1)));

            Assert.Equal("~/up.jpg", Upload("uploadto&p=~/up.jpg", "a.jpg", pic));
            Assert.Equal(pic, File.ReadAllBytes(Path.Combine(Host.Site, "up.jpg")));
        }

        [Fact]
        public void Upload_RefusesOtherTypesAndAsksForAFile()
        {
            // A .txt file, or an a.png holding one byte, is refused. With no file, the upload job
            // answers empty while uploadto asks for a file.
            Assert.Equal("不允许此种文件格式上传", Upload("upload", "a.txt", new byte[] { 1 }));
            Assert.Equal("不允许此种文件格式上传", Upload("uploadto&p=~/a.png", "a.png", new byte[] { 1 }));
            Assert.Equal("", Host.Get("Default.aspx?job=upload"));
            Assert.Equal("请选择本地文件", Host.Get("Default.aspx?job=uploadto&p=~/b.jpg"));
        }

        [Fact]
        public void SiteSettings_EditsWebConfig()
        {
            string config = Path.Combine(Host.Site, "Web.Config");
            // A key missing from the settings is expected to answer False.
            Assert.Equal("False", Host.Get("Default.aspx?job=app&k=Missing"));
            try
            {
                Host.Get("Default.aspx?job=app&k=SiteName");
            }
            catch (WebException)
            {
                // 修改 Web.Config 后应用重新启动，这次请求可能没有应答
            }
            // The file is checked directly. WaitForSite then blocks until the restarted site
            // answers, so the next test does not run into the restart.
            Assert.Contains("<add key=\"SiteName\" value=\"new\" />", File.ReadAllText(config));
            Host.WaitForSite();
        }

        [Fact]
        public void GetResizeImg_MakesThumbnailBesideTheFile()
        {
            File.WriteAllBytes(Path.Combine(Host.Site, "r.jpg"), Host.Picture(400, 300, ImageFormat.Jpeg));
            // The thumbnail takes the name with _s beside the original, and the job answers
            // path|code. 50×32 matches the width-bound arithmetic traced in LibraryTests: 228 × 50
            // / 352 ≈ 32.4, truncated. A missing or non-image file gives an empty path and code.
            Assert.Equal("~/r_s.jpg|1", Host.Get("Default.aspx?job=resize&p=~/r.jpg"));
            using (Image img = Image.FromFile(Path.Combine(Host.Site, "r_s.jpg")))
                Assert.Equal(new Size(50, 32), img.Size);
            Assert.Equal("|", Host.Get("Default.aspx?job=resize&p=~/none.jpg"));
            Assert.Equal("|", Host.Get("Default.aspx?job=resize&p=~/Web.Config"));
        }

        [Fact]
        public void SaveBeyondImg_SavesRemotePicturesAndRewritesTheirAddresses()
        {
            byte[] pic = Host.Picture(20, 20, ImageFormat.Png);
            File.WriteAllBytes(Path.Combine(Host.Site, "far.png"), pic);
            string html = "<img src=\"http://img.example.com/far.png\"><img src=\"http://img.example.com/far.png\"><img src=\"/local.png\">";
            string ret = Host.Get("Default.aspx?job=beyond", null, null, Encoding.UTF8.GetBytes("html=" + WebUtility.UrlEncode(html)));
            // \1 requires the second remote image to be rewritten to exactly the same local path;
            // the relative src must stay untouched.
            System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(ret, "^<img src=\"(/beyond" + Today + "[0-9]+[0-9a-z]{2}1\\.png)\"><img src=\"\\1\"><img src=\"/local.png\">$");
            Assert.True(m.Success, ret);
            // The saved file must equal far.png byte for byte, so fetching the remote address has
            // to reach this site.
            Assert.Equal(pic, File.ReadAllBytes(Host.Site + m.Groups[1].Value));
        }
    }
}
