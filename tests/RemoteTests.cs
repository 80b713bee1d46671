/*
 * Tests for the Remote and Email helpers that run against the local site folder and mail folder
 * exposed by Host. The web tests write pages into Host.Site, fetch them through Host.Url, and
 * compare the text or bytes they get back. The mail test sends one message to "localhost" and then
 * reads the single file that lands in the "new" folder under Host.Mail.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

namespace Talnevia.fun.Tests
{
    /// <summary>
    /// 远程网页与邮件：向 127.0.0.1 上的网站和 SMTP 服务器发出请求
    /// </summary>
    [Collection("host")]
    public class RemoteTests
    {
        public RemoteTests()
        {
            // xUnit builds a new instance for every test, so Ensure runs before each one.
            Host.Ensure();
        }

        [Fact]
        public void GetHtmlCode_ReadsPagesInTheirCharset()
        {
            // Both pages hold the same text in different encodings, and both must decode to it.
            // The first is fetched without a charset argument, and a missing page must yield an
            // empty string.
            File.WriteAllBytes(Path.Combine(Host.Site, "gb.html"), Encoding.GetEncoding("gb2312").GetBytes("<p>中文网页</p>"));
            File.WriteAllBytes(Path.Combine(Host.Site, "u8.html"), Encoding.UTF8.GetBytes("<p>中文网页</p>"));
            Assert.Equal("<p>中文网页</p>", Remote.GetHtmlCode(Host.Url + "gb.html"));
            Assert.Equal("<p>中文网页</p>", Remote.GetHtmlCode(Host.Url + "u8.html", "utf-8"));
            Assert.Equal("", Remote.GetHtmlCode(Host.Url + "none.html"));
        }

        [Fact]
        public void GetHtmlCode_CallersAtOnceEachGetTheirOwnPage()
        {
            string[] wrong = new string[2];
            Thread[] threads = new Thread[2];
            for (int i = 0; i < 2; i++)
            {
                // The lambda captures k, a per-iteration copy, because the shared loop variable i
                // would reach 2 before the threads read it.
                int k = i;
                File.WriteAllText(Path.Combine(Host.Site, "page" + k + ".html"), "page " + k);
                threads[k] = new Thread(() =>
                {
                    try
                    {
                        // Each thread writes only its own slot and stops early once that slot is
                        // set.
                        for (int n = 0; n < 20 && wrong[k] == null; n++)
                            if (Remote.GetHtmlCode(Host.Url + "page" + k + ".html") != "page " + k)
                                wrong[k] = "another page";
                    }
                    catch (Exception e)
                    {
                        wrong[k] = e.Message;
                    }
                });
            }
            foreach (Thread t in threads)
                t.Start();
            foreach (Thread t in threads)
                t.Join();
            // Both slots still null means no thread saw another page or threw.
            Assert.Equal(new string[2], wrong);
        }

        [Fact]
        public void GetHtmlCodeWithLogin_NeedsTheRightAccount()
        {
            string want = Host.Url + "Default.aspx?job=secret", post = Host.Url + "Default.aspx?job=login";
            // With pass=1 the call yields an empty string; with pass=123 it returns exactly "欢迎
            // tom".
            Assert.Equal("", Remote.GetHtmlCodeWithLogin(want, "欢迎", Host.Url, post, "user=tom&pass=1", "utf-8"));
            Assert.Equal("欢迎 tom", Remote.GetHtmlCodeWithLogin(want, "欢迎", Host.Url, post, "user=tom&pass=123", "utf-8"));
        }

        [Fact]
        public void SaveRemoteFile_SavesTheBytes()
        {
            byte[] pic = Host.Picture(30, 20, ImageFormat.Jpeg);
            File.WriteAllBytes(Path.Combine(Host.Site, "remote.jpg"), pic);
            string local = Path.GetTempFileName();
            Assert.True(Remote.SaveRemoteFile(Host.Url + "remote.jpg", local));
            Assert.Equal(pic, File.ReadAllBytes(local));
            // The second call reuses the same local path and must return false for a missing file.
            Assert.False(Remote.SaveRemoteFile(Host.Url + "none.jpg", local));
        }

        [Fact]
        public void SendEmail_DeliversBodyAndAttachments()
        {
            string a = Path.GetTempFileName(), b = Path.GetTempFileName();
            File.WriteAllText(a, "first attachment");
            File.WriteAllText(b, "second attachment");
            // Attachments go in as one comma-joined list of paths, and an empty return means
            // success.
            Assert.Equal("", Email.SendEmail("from@example.com", "to@example.com", "Hello", "<b>正文</b>", "localhost", "user", "pass", a + "," + b));

            string mail = File.ReadAllText(Directory.GetFiles(Path.Combine(Host.Mail, "new")).Single());
            Assert.Contains("To: to@example.com", mail);
            Assert.Contains("Subject: Hello", mail);
            // The body and both attachments must appear as base64 of their UTF-8 bytes.
            foreach (string s in new[] { "<b>正文</b>", "first attachment", "second attachment" })
                Assert.Contains(Convert.ToBase64String(Encoding.UTF8.GetBytes(s)), mail);
            Assert.Contains(Path.GetFileName(b), mail);
        }

        [Fact]
        public void SendEmail_ReportsAServerThatDoesNotAnswer()
        {
            // A non-empty return is the error report.
            Assert.NotEqual("", Email.SendEmail("from@example.com", "to@example.com", "Hello", "body", "127.0.0.2", "user", "pass", null));
        }
    }
}
