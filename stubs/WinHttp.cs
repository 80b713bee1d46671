// 替身：Windows 的 COM 组件 WinHttp.WinHttpRequest。Mono 没有 COM，这里只实现 Remote 调用的成员，
// 用 System.Net.HttpWebRequest 真正发出请求：跟随跳转，保留服务器设置的 Cookie 供以后的请求使用，
// 使用默认代理（Web.Config 的 defaultProxy），HTTP 错误以 Status 返回而不抛异常。
using System;
using System.IO;
using System.Net;
using System.Text;

namespace WinHttp
{
    public class WinHttpRequest
    {
        private readonly CookieContainer _Cookies = new CookieContainer();
        private HttpWebRequest _Request;

        public int Status { get; private set; }

        public object ResponseBody { get; private set; }

        /// <summary>
        /// Async is ignored: Send always blocks until the whole response is read.
        /// </summary>
        public void Open(string Method, string Url, object Async)
        {
            _Request = (HttpWebRequest)WebRequest.Create(Url);
            _Request.Method = Method;
            _Request.CookieContainer = _Cookies;
            Status = 0;
            ResponseBody = null;
        }

        public void SetRequestHeader(string Header, string Value)
        {
            switch (Header.ToLower())
            {
                case "content-type":
                    _Request.ContentType = Value;
                    break;
                case "content-length":
                    _Request.ContentLength = long.Parse(Value);
                    break;
                case "referer":
                    _Request.Referer = Value;
                    break;
                case "user-agent":
                    _Request.UserAgent = Value;
                    break;
                default:
                    _Request.Headers[Header] = Value;
                    break;
            }
        }

        /// <summary>
        /// Only a string body works here, where the cast throws for a byte array that
        /// WinHttpRequest also accepts; the string is always sent as UTF-8.
        /// </summary>
        public void Send(object Body)
        {
            if (Body != null)
            {
                byte[] bytes = Encoding.UTF8.GetBytes((string)Body);
                if (_Request.ContentLength < 0)
                {
                    _Request.ContentLength = bytes.Length;
                }
                using (System.IO.Stream s = _Request.GetRequestStream())
                {
                    s.Write(bytes, 0, bytes.Length);
                }
            }
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)_Request.GetResponse();
            }
            catch (WebException e) when (e.Response != null)
            {
                response = (HttpWebResponse)e.Response;
            }
            using (response)
            using (MemoryStream ms = new MemoryStream())
            {
                response.GetResponseStream().CopyTo(ms);
                Status = (int)response.StatusCode;
                ResponseBody = ms.ToArray();
            }
        }

        public void Abort()
        {
            if (_Request != null)
            {
                _Request.Abort();
                _Request = null;
            }
        }
    }

    /// <summary>
    /// WinHttpRequest 的可创建类名
    /// </summary>
    public class WinHttpRequestClass : WinHttpRequest
    {
    }
}
