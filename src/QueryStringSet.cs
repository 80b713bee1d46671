/*
 * Reads named query-string values of the current ASP.NET request and returns them as strings with
 * fallbacks instead of null: one method for integers and one for trimmed text.
 */
using System.Web;

namespace Talnevia.fun
{
    /// <summary>
    /// 获取 http页面传输文字或数字的组件
    /// </summary>
    public class QueryStringSet
    {
        public QueryStringSet()
        { }

        /// <summary>
        /// 安全获取Request数字
        /// </summary>
        /// <param name="name">query名称</param>
        /// <returns></returns>
        public static string GetInt(string name)
        {
            string id = "0";
            string str = HttpContext.Current.Request.QueryString[name];
            // Returns the raw text, not a parsed number, whenever TextSet.IsInteger accepts it.
            // Otherwise, including when the key is missing, the result is "0".
            if (TextSet.IsInteger(str))
            {
                id = str;
            }
            return id;
        }

        /// <summary>
        /// 获取Request文本（去除首尾空白）
        /// </summary>
        /// <param name="name">query名称</param>
        /// <returns></returns>
        public static string GetString(string name)
        {
            string t = "";
            string str = HttpContext.Current.Request.QueryString[name];
            // A missing key gives "" rather than null.
            if (str != null)
            {
                t = str.Trim();
            }
            return t;
        }
    }
}
