/*
 * Runs the site under test and a local SMTP sink once per test run, and gives tests a small HTTP
 * client for the site. Send and Get call Ensure first, so the first request copies tests/site to a
 * temp folder, starts both servers and waits until the site answers. The static Running array is
 * the shared state: non-null means started, and the Servers fixture kills both servers when the
 * host collection ends. Tests in the assembly run one at a time because they share one site and
 * one folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Talnevia.fun.Tests
{
    /// <summary>
    /// 用项目的 start.sh 在 127.0.0.1:8181 运行 tests/site 的副本，并在 localhost:25 运行 aiosmtpd；测试结束时停止
    /// </summary>
    [CollectionDefinition("host")]
    public class HostCollection : ICollectionFixture<Host.Servers>
    {
    }

    static class Host
    {
        public const string Url = "http://127.0.0.1:8181/";
        /// <summary>
        /// The process id keeps two concurrent test runs from sharing a site copy.
        /// </summary>
        public static readonly string Site = Path.Combine(Path.GetTempPath(), "talnevia-site-" + Process.GetCurrentProcess().Id);
        public static readonly string Mail = Site + "-mail";
        static Process[] Running;

        /// <summary>测试集合结束时停止服务器</summary>
        public class Servers : IDisposable
        {
            public void Dispose()
            {
                // The negative id after -- makes kill signal the whole process group made by
                // setsid, so children started by start.sh stop too.
                foreach (Process p in Running ?? new Process[0])
                    Process.Start("kill", "-- -" + p.Id).WaitForExit();
            }
        }

        public static void Ensure()
        {
            if (Running != null)
                return;
            // Four levels up from the test binaries is taken as the project root holding start.sh
            // and tests/site.
            string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
            Directory.CreateDirectory(Site);
            foreach (string f in Directory.GetFiles(Path.Combine(root, "tests/site")))
                File.Copy(f, Path.Combine(Site, Path.GetFileName(f)));
            foreach (string d in new[] { "tmp", "new", "cur" })
                Directory.CreateDirectory(Path.Combine(Mail, d));
            Running = new[] {
                Run("bash " + root + "/start.sh " + Site + " 8181"),
                Run("/usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:25 -c aiosmtpd.handlers.Mailbox " + Mail)
            };
            WaitForSite();
        }

        static Process Run(string command)
        {
            // setsid gives each server its own process group for Dispose to kill; exec makes bash
            // become the command, and both output streams append to one log beside the site
            // folder.
            return Process.Start("setsid", "bash -c \"exec " + command + " >>" + Site + ".log 2>&1\"");
        }

        /// <summary>等待网站（再次）应答，首次请求要编译页面</summary>
        public static void WaitForSite()
        {
            // Retries once a second; the 181st WebException is no longer caught and fails the
            // caller.
            for (int i = 0; ; i++)
            {
                try
                {
                    Get("Default.aspx?job=ip");
                    return;
                }
                catch (WebException) when (i < 180)
                {
                    Thread.Sleep(1000);
                }
            }
        }

        public static HttpWebResponse Send(string path, CookieContainer jar = null, string header = null, byte[] body = null, string type = null)
        {
            Ensure();
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(Url + path);
            // A null proxy sends requests straight to the local site.
            req.Proxy = null;
            req.Timeout = 15000;
            // Without a jar, each call gets a fresh container, so no session or cookie carries
            // over between calls.
            req.CookieContainer = jar ?? new CookieContainer();
            if (header != null)
                req.Headers.Add(header);
            if (body != null)
            {
                req.Method = "POST";
                req.ContentType = type ?? "application/x-www-form-urlencoded";
                req.GetRequestStream().Write(body, 0, body.Length);
            }
            return (HttpWebResponse)req.GetResponse();
        }

        /// <summary>画一张 w×h 的图片（左半红，右半蓝），按 format 编码</summary>
        public static byte[] Picture(int w, int h, System.Drawing.Imaging.ImageFormat format)
        {
            using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(w, h))
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp))
            using (MemoryStream ms = new MemoryStream())
            {
                g.Clear(System.Drawing.Color.Red);
                // For an odd width, the blue half gets the extra column: w = 5 fills x = 2 to 4.
                g.FillRectangle(System.Drawing.Brushes.Blue, w / 2, 0, w - w / 2, h);
                bmp.Save(ms, format);
                return ms.ToArray();
            }
        }

        public static string Get(string path, CookieContainer jar = null, string header = null, byte[] body = null, string type = null)
        {
            using (HttpWebResponse res = Send(path, jar, header, body, type))
            using (StreamReader r = new StreamReader(res.GetResponseStream(), Encoding.UTF8))
                return r.ReadToEnd();
        }
    }
}
