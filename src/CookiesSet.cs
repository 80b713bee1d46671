/*
 * Reads, writes and expires cookies of the current ASP.NET request through static helpers on
 * HttpContext.Current, so every call needs a live request. Reads go through Request.Cookies.
 * Writes and removals start from the incoming cookie when there is one, or from a new one, set its
 * value and expiry, and queue it on Response with AppendCookie. A removal is just a write with an
 * expiry in the past.
 */
using System;
using System.Web;

namespace Talnevia.fun
{
    public class CookiesSet
    {
        public CookiesSet()
        { }

        /// <summary>
        /// 根据Key读取其值
        /// </summary>
        /// <param name="CookiesName">Key</param>
        public static string GetByKey(string CookiesName)
        {
            // An absent cookie yields "", never null, so callers cannot tell a missing cookie from
            // an empty one.
            string Cookies = "";
            if (HttpContext.Current.Request.Cookies[CookiesName] != null)
            {
                Cookies = HttpContext.Current.Request.Cookies[CookiesName].Value;
            }
            return Cookies;
        }

        /// <summary>
        /// 设置Cookies
        /// </summary>
        /// <param name="CookiesName">Key</param>
        /// <param name="Value">new值</param>
        public static void SetByKey(string CookiesName, string Value)
        {
            // Defaults to an expiry three days from now.
            SetByKey(CookiesName, Value, 3.0);
        }

        /// <summary>
        /// 设置Cookies
        /// </summary>
        /// <param name="CookiesName">Key</param>
        /// <param name="Value">new值</param>
        /// <param name="ExpiresTime">过期时间 天数</param>
        public static void SetByKey(string CookiesName, string Value, double ExpiresTime)
        {
            HttpCookie Cookies = HttpContext.Current.Request.Cookies[CookiesName];
            if (Cookies == null)
            {
                Cookies = new HttpCookie(CookiesName);
            }
            Cookies.Value = Value;
            // ExpiresTime is in days and may be fractional: 0.5 gives twelve hours. A negative
            // value expires the cookie at once, just as RemoveByKey does.
            Cookies.Expires = DateTime.Now.AddDays(ExpiresTime);
            HttpContext.Current.Response.AppendCookie(Cookies);
        }

        /// <summary>
        /// 从cookie中移除，让它过期
        /// </summary>
        /// <param name="CookiesName">Key</param>
        public static void RemoveByKey(string CookiesName)
        {
            HttpCookie Cookies = HttpContext.Current.Request.Cookies[CookiesName];
            if (Cookies == null)
            {
                Cookies = new HttpCookie(CookiesName);
            }
            Cookies.Value = null;
            // An expiry one day in the past tells the browser to delete the cookie, and the value
            // is cleared as well.
            Cookies.Expires = DateTime.Now.AddDays(-1);
            HttpContext.Current.Response.AppendCookie(Cookies);
        }
    }
}
