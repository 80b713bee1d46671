/*
 * String utilities for page content: checks for digits, email addresses and phone numbers, IP
 * masking, bad-word lookup, substring extraction between markers, HTML-to-text trimming and
 * keyword picking. GetMidStrAndLeftRight is the core scanner. GetMidStr, GetAllMidStr and
 * GetAllMidUrlStr call it, and the loops feed the returned right position back in as the next
 * left, so each match is consumed once. HtmlCode2Text and GetAllMidUrlStr hand part of their work
 * to XhtmlSet. All methods are static and share no state.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace Talnevia.fun
{
    /// <summary>
    /// 对字符串进行处理
    /// </summary>
    public class TextSet
    {

        #region 判断某个字符串是否为数字
        /// <summary>
        /// 判断某个字符串是否全部由数字组成
        /// </summary>
        /// <param name="s">要判断的字符串</param>
        /// <returns>true是整型</returns>
        public static bool IsInteger(string s)
        {
            bool ret = true;
            if (s == "" || s == null)
            {
                ret = false;
            }
            else
            {
                foreach (char c in s)
                {
                    // Only ASCII digits 0 to 9 pass, so a sign, decimal point or space fails.
                    // There is no length limit, so "99999999999" returns true even though it does
                    // not fit in an int.
                    if (c < '0' || c > '9')
                    {
                        ret = false;
                        break;
                    }
                }
            }
            return ret;
        }
        #endregion

        #region 判断邮箱地址是否合法
        /// <summary>
        /// 判断邮箱地址是否合法
        /// </summary>
        /// <param name="inputEmail"></param>
        /// <returns></returns>
        public static bool IsEmail(string inputEmail)
        {
            // The local part allows letters, digits, underscore, hyphen and dot. The domain is
            // either dot-separated labels ending in 2 to 4 letters, or a bracketed numeric form. A
            // null input makes IsMatch throw.
            string strRegex = @"^([a-zA-Z0-9_\-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$";
            Regex re = new Regex(strRegex);
            if (re.IsMatch(inputEmail))
                return true;
            else
                return false;
        }
        #endregion

        #region 是否手机号
        /// <summary>
        /// 是否手机号
        /// </summary>
        /// <param name="inputPhone"></param>
        public static bool IsPhone(string inputPhone)
        {
            // Accepts either a landline number or a mobile number. A landline has an optional 3 or
            // 4 digit prefix starting with 0, then 7 or 8 digits starting with 2 to 9, and an
            // optional extension of up to 4 digits, each part optionally separated by a hyphen. A
            // mobile number has 11 digits starting with 13 or 15.
            string strRegex = @"(^(0[0-9]{2,3}[-]?)?[2-9][0-9]{6,7}([-]?[0-9]{1,4})?$)|(^1[35][0-9]\d{8}$)";
            Regex re = new Regex(strRegex);
            if (re.IsMatch(inputPhone))
                return true;
            else
                return false;
        }
        #endregion

        #region 设置IP的最后一位
        /// <summary>
        /// 判断IP地址的最后一位，如果有的话进行替换
        /// </summary>
        /// <param name="com_IP"></param>
        /// <param name="replace">替换的东东，一般用*</param>
        /// <returns></returns>
        public static string SetIPLastBit(string com_IP, string replace)
        {
            // Replaces everything after the last dot: "a.b.c.d" with "*" gives "a.b.c.*". An input
            // with no dot returns a fixed text instead.
            int last = com_IP.LastIndexOf('.');
            if (last > -1)
            {
                com_IP = com_IP.Substring(0, last + 1) + replace;
            }
            else
            {
                com_IP = "未知IP";
            }
            return com_IP;
        }
        #endregion

        #region 是否含有不道德字符
        /// <summary>
        /// 是否含有不道德字符
        /// </summary>
        /// <param name="Content"></param>
        /// <returns>返回找到的脏词语</returns>
        public static string IsHaveBadWordS(string Content, string[] CommentBadWordS)
        {
            string ret = "";
            if (CommentBadWordS != null)
            {
                foreach (string s in CommentBadWordS)
                {
                    // Returns the first listed word found as an ordinal substring of Content, so
                    // list order decides which word is reported. Empty entries are skipped, and an
                    // empty result means nothing matched.
                    if (!string.IsNullOrEmpty(s) && Content.IndexOf(s) > -1)
                    {
                        ret = s;
                        break;
                    }
                }
            }
            return ret;
        }
        #endregion

        #region 获取两个字符中间的内容
        /// <summary>
        /// 获取两个字符中间的截取的内容
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <param name="code">Html代码</param>
        /// <param name="Begin">开始的html特征代码</param>
        /// <param name="End">结束的html特征代码</param>
        /// <param name="IsQuFenDaXiao">是否区分大小写</param>
        /// <returns></returns>
        public static string GetMidStrAndLeftRight(ref int left, ref int right, ref string code, string Begin, string End, bool IsQuFenDaXiao)
        {
            // Comparison is ordinal, optionally ignoring case, so no culture rules apply.
            StringComparison QF = StringComparison.Ordinal;
            if (IsQuFenDaXiao == false)
            {
                QF = StringComparison.OrdinalIgnoreCase;
            }


            string ret = null;
            // A left of -1 is accepted and treated as the start of the string.
            if (left == -1)
            {
                left = 0;
            }
            // Skips the search when fewer characters remain after left than both markers need, so
            // a short tail returns null without calling IndexOf.
            if (code.Length - left >= Begin.Length + End.Length)
            {
                // left is overwritten with the Begin position even when End is not found
                // afterwards.
                left = code.IndexOf(Begin, left, QF);
                if (left > -1)
                {
                    int tLeft = left + Begin.Length;
                    right = code.IndexOf(End, tLeft, QF);
                    if (right > -1)
                    {
                        // For example, with code "x[ab]y", Begin "[", End "]" and left 0: left
                        // becomes 1, tLeft 2, right 4, the result is "ab", and right then moves to
                        // 5, just past End.
                        ret = code.Substring(tLeft, right - tLeft);
                        right = right + End.Length;
                    }
                }
            }
            return ret;
        }
        public static string GetMidStr(string StrAll, string StrLeft, string StrRight)
        {
            int left = 0;
            int right = 0;
            // Performs one case-sensitive search from the start and returns null, not an empty
            // string, when no pair is found.
            return GetMidStrAndLeftRight(ref left, ref right, ref StrAll, StrLeft, StrRight, true);
        }
        #endregion

        #region 获取两个字符中间的所有的截取内容
        /// <summary>
        /// 获取两个字符中间的所有的截取内容
        /// </summary>
        /// <param name="StrAll">总内容</param>
        /// <param name="StrLeft">左边内容</param>
        /// <param name="StrRight">右边内容</param>
        /// <returns>所有的中间的新字符</returns>
        public static List<string> GetAllMidStr(string StrAll, string StrLeft, string StrRight)
        {
            return GetAllMidStr(StrAll, StrLeft, StrRight, true);
        }

        /// <summary>
        /// 获取两个字符中间的所有的截取内容
        /// </summary>
        /// <param name="StrAll">总内容</param>
        /// <param name="StrLeft">左边内容</param>
        /// <param name="StrRight">右边内容</param>
        /// <param name="IsHaveSame">是否有相同的内容</param>
        /// <returns>所有的中间的新字符</returns>
        public static List<string> GetAllMidStr(string StrAll, string StrLeft, string StrRight, bool IsHaveSame)
        {
            int left = 0;
            int right = 0;
            string tmp = null;

            List<string> arr = new List<string>();
            while (true)
            {
                tmp = GetMidStrAndLeftRight(ref left, ref right, ref StrAll, StrLeft, StrRight, true);
                if (tmp == null)
                {
                    break;
                }
                else
                {
                    // With IsHaveSame false, duplicates are dropped using a linear IndexOf over
                    // the list built so far.
                    if (IsHaveSame == false)
                    {
                        if (arr.IndexOf(tmp) < 0)
                        {
                            arr.Add(tmp);
                        }
                    }
                    else
                    {
                        arr.Add(tmp);
                    }
                }
                // The next search resumes just after the previous End, so matches never overlap.
                left = right;
            }
            return arr;
        }

        /// <summary>
        /// 获取两个字符中间的所有的截取内容 而且只要是url
        /// </summary>
        /// <param name="StrAll">被截取的字符</param>
        /// <param name="StrLeft">左边的特征</param>
        /// <param name="StrRight">右边的特征</param>
        /// <param name="CodeUrl">代码的远程路径</param>
        /// <returns>完整的地址列表</returns>
        public static List<string> GetAllMidUrlStr(string StrAll, string StrLeft, string StrRight, string CodeUrl)
        {
            int left = 0;
            int right = 0;
            string tmp = null;

            List<string> arr = new List<string>();
            while (true)
            {
                tmp = GetMidStrAndLeftRight(ref left, ref right, ref StrAll, StrLeft, StrRight, true);
                if (tmp == null)
                {
                    break;
                }
                else
                {
                    // Quotes are stripped before XhtmlSet.FormatRemoteUrl combines the value with
                    // CodeUrl, so an attribute value such as "a.html" in quotes comes out bare.
                    tmp = tmp.Trim();
                    tmp = tmp.Replace("\"", "");
                    tmp = tmp.Replace("'", "");
                    tmp = XhtmlSet.FormatRemoteUrl(tmp, CodeUrl);

                    if (arr.IndexOf(tmp) < 0)
                    {
                        arr.Add(tmp);
                    }
                }
                left = right;
            }
            // Drops the page's own address; duplicates were already skipped, so at most one entry
            // can match.
            arr.Remove(CodeUrl);
            return arr;
        }
        #endregion

        #region 将Html代码截取指定长度的文字，此方法只为热点词汇和简介服务
        /// <summary>
        /// 如果长度大于字符串，那么返回全部
        /// </summary>
        /// <param name="HtmlCode">Html代码</param>
        /// <param name="length">截取的长度</param>
        /// <returns>过滤Html后的文字</returns>
        public static string HtmlCode2Text(string HtmlCode, int length)
        {
            if (string.IsNullOrEmpty(HtmlCode))
            {
                return "";
            }
            // Line breaks and tags are removed and entities decoded before cutting, so length
            // counts text characters. The cut text is then HTML-encoded again, so the returned
            // string can be longer than length.
            HtmlCode = XhtmlSet.ReplaceEnter(HtmlCode);
            HtmlCode = XhtmlSet.RemoveHtmlTag(HtmlCode);
            HtmlCode = HttpUtility.HtmlDecode(HtmlCode);
            // Clamps length to the text length; a negative length makes Substring throw.
            if (length > HtmlCode.Length)
            {
                length = HtmlCode.Length;
            }
            HtmlCode = HtmlCode.Substring(0, length);
            HtmlCode = HttpUtility.HtmlEncode(HtmlCode);
            return HtmlCode;
        }
        /// <summary>
        /// 将Html代码截取指定长度的文字，此方法只为热点词汇和简介服务
        /// </summary>
        /// <param name="HtmlCode">Html代码</param>
        /// <returns>过滤Html后的文字</returns>
        public static string HtmlCode2Text(string HtmlCode)
        {
            if (string.IsNullOrEmpty(HtmlCode))
            {
                return "";
            }
            // Uses the raw HTML length as the limit, and the clamp in the other overload then
            // keeps the whole cleaned text.
            return HtmlCode2Text(HtmlCode, HtmlCode.Length);
        }
        #endregion

        #region 根据一个关键列表从指定的字符串获取关键字 获取热点词统计
        /// <summary>
        /// 根据一个关键列表从指定的字符串获取关键字 获取热点词统计
        /// </summary>
        /// <param name="str">要获取的字符串</param>
        /// <param name="WebKeywordsArr">关键词列表</param>
        /// <returns></returns>
        public static string GetKeywordsFromString(string str, List<string> WebKeywordsArr)
        {
            string ret = "";
            if (str == null) return ret;
            str = str.Trim();
            // First pass: up to five listed keywords found in str are joined with commas, and the
            // check i > 4 stops the loop after the fifth hit.
            if (WebKeywordsArr.Count > 0)
            {
                int i = 0;
                foreach (string s in WebKeywordsArr)
                {
                    if (!string.IsNullOrEmpty(s) && str.IndexOf(s.Trim()) > -1)
                    {
                        ret += "," + s.Trim();
                        i++;
                        if (i > 4)
                        {
                            break;
                        }
                    }
                }
                // When no listed keyword matched, control falls through to splitting str itself
                // into words.
                if (ret != "")
                {
                    return ret.Substring(1);
                }
            }

            int chr;
            bool newFlag = false;
            string tmp = "";
            for (int i = 0; i < str.Length; i++)
            {
                chr = str[i];
                // Characters with code points from 19968 to 40869, plus ASCII letters, form words;
                // any other character ends the current word.
                if ((chr >= 19968 && chr <= 40869) || (chr >= 97 && chr <= 122) || (chr >= 65 && chr <= 90))
                {
                    tmp += str[i];
                    newFlag = false;
                }
                else if (newFlag == false)
                {
                    // Only runs longer than one character are kept at a separator. newFlag makes a
                    // sequence of several separators close a word only once.
                    if (tmp.Length > 1)
                    {
                        ret += tmp + ",";
                    }
                    tmp = "";
                    newFlag = true;
                }
            }
            // The final run is appended without the length check, so a one-character tail is kept.
            ret += tmp;

            // For "ab cd-e" the result is "ab,cd,e". Trim(',') removes a trailing comma left when
            // the string ends in a separator.
            return ret.Trim(',');
        }
        #endregion
    }
}
