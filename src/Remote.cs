/*
 * Fetches remote resources over HTTP through a WinHttp COM request object kept per thread, and
 * reports the calling visitor's address. Each fetch method lazily creates that object, sends a
 * synchronous request, reads ResponseBody only on status 200 and calls Abort before returning, so
 * the next call on the same thread starts from a released request. Page text is decoded with a
 * charset the caller chooses, and downloaded files are written to disk through an ADODB binary
 * stream. The login variant chains a GET, a form POST and a second GET on the same object.
 */
using System;
using System.Text;

namespace Talnevia.fun
{
    public class Remote
    {
        //每个线程一个请求对象，同时处理的请求不会互相打开、中止对方的请求
        [ThreadStatic]
        static WinHttp.WinHttpRequest _WinHttpRequest = null;

        /// <summary>取得远程网页的HTML代码
        /// </summary>gb2312编码的网页
        public static string GetHtmlCode(string url)
        {
            // Defaults the charset to gb2312, used for both the request header and decoding.
            return GetHtmlCode(url, "gb2312");
        }
        
        /// <summary>取得远程网页的HTML代码
        /// </summary>指定编码的网页
        public static string GetHtmlCode(string url, string charset)
        {
            string html = "";
            if (_WinHttpRequest == null)
            {
                _WinHttpRequest = new WinHttp.WinHttpRequestClass();
            }
            // The third argument false makes Send block until the response arrives, so Status can
            // be read right after it.
            _WinHttpRequest.Open("GET", url, false);
            _WinHttpRequest.SetRequestHeader("Content-Type", "text/html; charset=" + charset);
            _WinHttpRequest.SetRequestHeader("Referer", url);
            _WinHttpRequest.SetRequestHeader("User-Agent", "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; SV1; .NET CLR 1.1.4322; .NET CLR 2.0.50727)");
            _WinHttpRequest.Send(null);
            // Any status other than 200 leaves html as "". An unknown charset name makes
            // Encoding.GetEncoding throw here, and nothing catches it.
            if (_WinHttpRequest.Status == 200)
            {
                System.Text.Encoding encode = System.Text.Encoding.GetEncoding(charset);
                html = encode.GetString((byte[])_WinHttpRequest.ResponseBody);
            }
            // Called on every path, so the shared object is released before the next request on
            // this thread.
            _WinHttpRequest.Abort();

            return html;
        }

        /// <summary>
        /// 取得需要登陆才能获取的页面代码
        /// </summary>
        /// <param name="WantUrl">想要获取到的地址，此地址需要登录才能访问</param>
        /// <param name="LoginHaveHtmlCode">登陆后才有的字符串（如果不包含此字符串，视为登录失败）</param>
        /// <param name="RefererUrl">引用页面地址</param>
        /// <param name="PostUrl">提交数据地址</param>
        /// <param name="PostData">提交的数据 账号密码</param>
        /// <param name="charset">charset</param>
        /// <returns></returns>
        public static string GetHtmlCodeWithLogin(string WantUrl, string LoginHaveHtmlCode, string RefererUrl, string PostUrl, string PostData, string charset)
        {
            string html = "";
            if (_WinHttpRequest == null)
            {
                _WinHttpRequest = new WinHttp.WinHttpRequestClass();
            }
            try
            {
                System.Text.Encoding encode = System.Text.Encoding.GetEncoding(charset);
                //有些网站有cookies登陆的，先开始请求一次
                _WinHttpRequest.Open("GET", WantUrl, false);
                _WinHttpRequest.SetRequestHeader("Content-Type", "text/html; charset=" + charset);
                _WinHttpRequest.SetRequestHeader("Referer", WantUrl);
                _WinHttpRequest.SetRequestHeader("User-Agent", "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; SV1; .NET CLR 1.1.4322; .NET CLR 2.0.50727)");
                _WinHttpRequest.Send(null);
                if (_WinHttpRequest.Status == 200)
                {
                    html = encode.GetString((byte[])_WinHttpRequest.ResponseBody);
                    if (!string.IsNullOrEmpty(html))
                    {
                        // If the page already contains the marker, the session is taken as logged
                        // in and the POST is skipped.
                        if (html.IndexOf(LoginHaveHtmlCode) > -1)
                        {
                            _WinHttpRequest.Abort();
                            return html;
                        }
                    }
                }

                //请求页面需要登陆信息
                _WinHttpRequest.Open("POST", PostUrl, false);
                // The length sent is the character count of PostData.
                _WinHttpRequest.SetRequestHeader("Content-Length", PostData.Length.ToString());
                _WinHttpRequest.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
                _WinHttpRequest.SetRequestHeader("Referer", RefererUrl);
                _WinHttpRequest.Send(PostData);
                // If the POST or the second GET does not return 200, html keeps what the first GET
                // produced. At this point that is either "" or a page without the marker, so it
                // ends up as "" below.
                if (_WinHttpRequest.Status == 200)
                {
                    //现在登陆过了，请求页面重新访问
                    _WinHttpRequest.Open("GET", WantUrl, false);
                    _WinHttpRequest.SetRequestHeader("Content-Type", "text/html; charset=" + charset);
                    _WinHttpRequest.SetRequestHeader("Referer", WantUrl);
                    _WinHttpRequest.Send(null);
                    if (_WinHttpRequest.Status == 200)
                    {
                        html = encode.GetString((byte[])_WinHttpRequest.ResponseBody);
                    }
                }
                // A non-empty page without LoginHaveHtmlCode counts as a failed login and gives
                // "".
                if (!string.IsNullOrEmpty(html))
                {
                    //如果获取不到特定的字符串，则视为获取不成功
                    if (html.IndexOf(LoginHaveHtmlCode) == -1)
                    {
                        html = "";
                    }
                }
            }
            catch { }
            // Exceptions anywhere above, for example from a null marker in IndexOf or an
            // unreachable host, are swallowed, and the current html is returned.
            _WinHttpRequest.Abort();
            return html;
        }

        /// <summary>保存文件
        /// </summary>
        public static bool SaveRemoteFile(string RemoteFileUrl, string LocalFileName)
        {
            object t = null;
            try
            {
                if (_WinHttpRequest == null)
                {
                    _WinHttpRequest = new WinHttp.WinHttpRequestClass();
                }
                _WinHttpRequest.Open("GET", RemoteFileUrl, false);
                _WinHttpRequest.SetRequestHeader("Referer", RemoteFileUrl);
                _WinHttpRequest.SetRequestHeader("User-Agent", "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; SV1; .NET CLR 1.1.4322; .NET CLR 2.0.50727)");
                _WinHttpRequest.Send(null);

                if (_WinHttpRequest.Status == 200)
                {
                    // Keeps the raw body as an object, which ADODB.Stream.Write accepts directly.
                    t = _WinHttpRequest.ResponseBody;
                }
                else
                {
                    _WinHttpRequest.Abort();
                    return false;
                }

                // An ADODB binary stream writes the response bytes to LocalFileName, overwriting
                // any existing file. Any failure from the request through SaveToFile returns
                // false.
                ADODB.Stream st = new ADODB.Stream();
                st.Type = ADODB.StreamTypeEnum.adTypeBinary;
                st.Open(Type.Missing, ADODB.ConnectModeEnum.adModeUnknown, ADODB.StreamOpenOptionsEnum.adOpenStreamUnspecified, "", "");

                //写入取得的二进制数据
                st.Write(t);

                //保存到文件
                st.SaveToFile(LocalFileName, ADODB.SaveOptionsEnum.adSaveCreateOverWrite);
                st.Flush();
                st.Close();
            }
            catch
            {
                _WinHttpRequest.Abort();
                return false;
            }
            _WinHttpRequest.Abort();
            return true;
        }

        /// <summary>
        /// 获得访客的IP
        /// 如果用的代理服务器，将返回代理服务器的主机ip地址；未使用代理服务器时，将返回访客的ip地址
        /// </summary>
        /// <returns></returns>
        public static string GetClientIP()
        {
            // X-Forwarded-For is preferred and returned exactly as sent, so it may hold several
            // comma-separated addresses. When it is empty, the code falls back to REMOTE_ADDR and
            // then to UserHostAddress.
            string ip = System.Web.HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (string.IsNullOrEmpty(ip))
            {
                ip = System.Web.HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];
            }
            if (string.IsNullOrEmpty(ip))
            {
                ip = System.Web.HttpContext.Current.Request.UserHostAddress;
            }
            return ip;
        }
    }
}
