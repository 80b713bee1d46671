/*
 * Generates a check code of the requested length with Rand.Number, stores it in session state
 * under the caller's key, and writes it to the current response as a small JPEG image. The two
 * public DrawImage overloads differ only in where the HttpContext comes from, and both pass
 * control to CreateImages, which does all the drawing. The code is stored in session before the
 * image is drawn, so a later request can compare user input against that stored value.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace Talnevia.fun
{
    /// <summary>
    /// 生成验证码
    /// </summary>
    public class CheckCode : System.Web.UI.Page
    {
        /// <summary>
        /// 出现验证码
        /// </summary>
        /// <param name="Length">验证码长度</param>
        /// <param name="CheckCodeSessionKey">如果验证码输错了，判断验证码的Session的名称</param>
        public static void DrawImage(int Length, string CheckCodeSessionKey)
        {
            // Takes the context from HttpContext.Current, which is null outside a request, so the
            // session access in the other overload would then throw.
            DrawImage(Length, HttpContext.Current, CheckCodeSessionKey);
        }

        /// <summary>
        /// 出现验证码
        /// </summary>
        /// <param name="Length">验证码长度</param>
        /// <param name="context">当前相应请求</param>
        /// <param name="CheckCodeSessionKey">如果验证码输错了，判断验证码的Session的名称</param>
        public static void DrawImage(int Length, HttpContext context, string CheckCodeSessionKey)
        {
            string checkCode = Rand.Number(Length);

            // Session.Add replaces any earlier value under the same key, so each new image makes
            // the previously stored code obsolete.
            context.Session.Add(CheckCodeSessionKey, checkCode);
            CreateImages(checkCode, context);
        }

        /// <summary>
        /// 画出验证码
        /// </summary>
        /// <param name="checkCode">验证码文本</param>
        /// <param name="context">当前相应请求</param>
        private static void CreateImages(string checkCode, HttpContext context)
        {
            // Each character gets a 10-pixel cell plus 4 pixels of padding, so a 4-character code
            // gives a 44 by 20 bitmap.
            int iwidth = (checkCode.Length * 10) + 4;
            System.Drawing.Bitmap image = new System.Drawing.Bitmap(iwidth, 20);
            Graphics g = Graphics.FromImage(image);
            g.Clear(Color.LightCyan);
            //定义颜色
            Color[] c = { Color.Black, Color.Red, Color.DarkBlue, Color.Green, Color.Orange, Color.Brown, Color.DarkCyan, Color.Purple, Color.SkyBlue };
            string[] fonts = { "Verdana", "Microsoft Sans Serif", "Comic Sans MS", "Arial", "宋体", "Comic Sans MS" };
            Random rand = new Random();
            //画图片的背景噪音点
            for (int i = 0; i < 150; i++)
            {

                // Draws 150 tiny light-gray arcs at random positions as background noise; points
                // near the right or bottom edge are clipped by the bitmap.
                int x1 = rand.Next(image.Width);

                int y1 = rand.Next(image.Height);

                using (Pen p = new Pen(Color.LightGray, 0))
                    g.DrawPie(p, x1, y1, 4, 4, 1, 1);
            }

            for (int i = 0; i < checkCode.Length; i++)
            {
                // rand.Next(7) yields 0 to 6, so only the first seven entries of c are ever
                // chosen.
                int cindex = rand.Next(7);
                int findex = rand.Next(fonts.Length);
                Font f = new Font(fonts[findex], 10, FontStyle.Bold);
                Brush b = new SolidBrush(c[cindex]);
                int top = 2;
                // Fonts at even indexes are drawn one pixel higher than fonts at odd indexes,
                // which adds vertical jitter.
                if (findex % 2 == 0)
                {
                    top = 1;
                }
                // Character i starts at x = 2 + 10 * i; for example, the third character (i = 2)
                // is drawn at x = 22, which matches the width computed above.
                g.DrawString(checkCode.Substring(i, 1), f, b, 2 + (i * 10), top);
                f.Dispose();
                b.Dispose();
            }
            MemoryStream ms = new MemoryStream();
            image.Save(ms, ImageFormat.Jpeg);
            // Clearing the content first drops anything already buffered, so the response body
            // holds only the JPEG bytes.
            context.Response.ClearContent();
            context.Response.ContentType = "image/Jpeg";
            context.Response.BinaryWrite(ms.ToArray());
            g.Dispose();
            image.Dispose();
        }
    }
}
