/*
 * Hashes a string with MD5 through FormsAuthentication and returns lowercase hex, either all 32
 * characters or a 16-character slice from the middle.
 */
using System;
using System.Web.UI.WebControls;
using System.Web;
using System.Web.Security;

namespace Talnevia.fun
{
    /// <summary>
    ///MD5 或者MD532位加密
    /// </summary>
    public class MD5
    {
        /// <summary>
        /// 获取会沿替代明文的MD5加密字符串(取 6-21位 共16位)
        /// </summary>
        /// <param name="Input">需要加密的内容</param>
        /// <param name="Half">是否取中间16位，False则取MD5 32位加密</param>
        /// <returns></returns>
        public static string GetMD5(string Input, bool Half)
        {
            string ret = FormsAuthentication.HashPasswordForStoringInConfigFile(Input, "MD5").ToLower();
            if (Half)
            {
                // Substring(5, 16) keeps hex characters 6 through 21 of the 32.
                ret = ret.Substring(5, 16);
            }
            return ret;
        }

        /// <summary>
        /// 获取会沿替代明文的MD5加密字符串(取 6-21位 共16位)
        /// </summary>
        /// <param name="Input">需要加密的内容</param>
        /// <returns></returns>
        public static string GetMD5(string Input)
        {
            // The one-argument form defaults to the 16-character slice.
            return GetMD5(Input, true);
        }
    }
}
