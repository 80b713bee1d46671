/*
 * Static string helpers that clean scraped HTML, mostly with regular expressions. They strip whole
 * elements such as scripts and iframes, and unwrap tags such as a, span and div while keeping
 * their text. They also drop class and style attributes, turn line breaks into a chosen string and
 * rewrite img tags. FormatNovelText and FormatXHTML chain several of these steps. The two img
 * rewriters walk each tag with TextSet.GetMidStrAndLeftRight and read attributes through
 * GetShuXingValue; no state is shared, and each method returns a new string.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace Talnevia.fun
{
    public class XhtmlSet
    {
        /// <summary>
        /// Unwraps links, deletes script blocks together with their content, then normalizes br
        /// tags; link text and everything outside scripts stays in place.
        /// </summary>
        public static string FormatNovelText(string HtmlCode)
        {
            //删除无用代码干扰
            HtmlCode = RemoveATag(HtmlCode);
            HtmlCode = RemoveScriptTag(HtmlCode);

            //针对常见GBK网页格式替换格式
            HtmlCode = FormatBr(HtmlCode);

            return HtmlCode;
        }

        /// <summary>
        /// 格式化把在html转成xhtml语法
        /// </summary>
        /// <param name="HtmlCode"></param>
        /// <returns></returns>
        public static string FormatXHTML(string HtmlCode, string ImgAlt)
        {
            //把无结束符的标签改为结尾的语法
            HtmlCode = FormatBr(HtmlCode);

            //为<img>增加alt属性
            HtmlCode = FormatImg(HtmlCode, ImgAlt);

            return HtmlCode;
        }

        /// <summary>
        /// Every br written with optional spaces and slash, in any case, becomes "&lt;br /&gt;", so
        /// "&lt;BR&gt;", "&lt;br/&gt;" and "&lt;br  /&gt;" give the same result; a br carrying
        /// attributes, such as "&lt;br class=x&gt;", does not match and is left alone.
        /// </summary>
        public static string FormatBr(string HtmlCode)
        {
            //<br>替换为<br/>
            HtmlCode = System.Text.RegularExpressions.Regex.Replace(HtmlCode, @"<br\s*/?>", @"<br />", RegexOptions.IgnoreCase);

            return HtmlCode;
        }

        public static string FormatImg(string HtmlCode, string ImgAlt)
        {
            // i and j are passed by reference so the search can report the found tag's bounds; the
            // code cuts HtmlCode before i and resumes it at j.
            int i = 0;
            int j = 0;
            while (true)
            {
                string midstr = TextSet.GetMidStrAndLeftRight(ref i, ref j, ref HtmlCode, "<img", ">", false);
                if (midstr == null)
                    break;
                // The trailing space lets the unquoted fallback in GetShuXingValue end the last
                // attribute: for " src=a.jpg" the search from "src=" to " " only succeeds because
                // of this space, giving "a.jpg".
                midstr += " ";
                string src = GetShuXingValue(midstr, "src");
                // An img without a readable src is cut out entirely, and i is left unchanged, so
                // the next search starts from the same place.
                if (src == null)
                {
                    HtmlCode = HtmlCode.Substring(0, i) + HtmlCode.Substring(j);
                    continue;
                }
                string alt = GetShuXingValue(midstr, "alt");
                // A missing alt and alt="" both fall back to the caller's ImgAlt.
                if (string.IsNullOrEmpty(alt))
                    alt = ImgAlt;
                string width = GetShuXingValue(midstr, "width");
                string height = GetShuXingValue(midstr, "height");

                // The tag is rebuilt from src, alt and the optional width and height only, so
                // every other attribute is dropped and the result is always self-closing.
                string img = "<img src=\"" + src + "\" alt=\"" + alt + "\"";
                if (!string.IsNullOrEmpty(width))
                    img += " width=\"" + width + "\"";
                if (!string.IsNullOrEmpty(height))
                    img += " height=\"" + height + "\"";
                img += " />";

                HtmlCode = HtmlCode.Substring(0, i) + img + HtmlCode.Substring(j);
                // The rebuilt tag also begins with "<img", so i moves past it; otherwise the next
                // pass would find it again and the loop would not end.
                i += img.Length;
            }
            return HtmlCode;
        }
        /// <summary>
        /// Reads one attribute value from the inside of a tag, trying Name="...", then Name='...',
        /// then an unquoted Name= value ending at the next space. The first form found wins, and
        /// null means none matched, which callers treat as the attribute being absent.
        /// </summary>
        private static string GetShuXingValue(string MidStr, string Name)
        {
            int il = 0;
            int ir = 0;
            string src = TextSet.GetMidStrAndLeftRight(ref il,ref ir, ref MidStr, Name + "=\"", "\"", false);
            if (src == null)
            {
                src = TextSet.GetMidStrAndLeftRight(ref il, ref ir, ref MidStr, Name + "='", "'", false);
                if (src == null)
                {
                    src = TextSet.GetMidStrAndLeftRight(ref il, ref ir, ref MidStr, Name + "=", " ", false);
                }
            }
            return src;
        }

        /// <summary>
        /// Resolves urlX against the page address objurl with the standard Uri rules:
        /// "../img/c.jpg" on a page in folder /a/ yields /img/c.jpg on the same host, while an
        /// absolute urlX keeps its own address. objurl must be absolute, or the Uri constructor
        /// throws UriFormatException.
        /// </summary>
        public static string FormatRemoteUrl(string urlX, string objurl)
        {
            Uri uri1 = new Uri(objurl);
            Uri u = new Uri(uri1, urlX.Trim());
            return u.ToString();
        }

        /// <summary>
        /// Makes each img src absolute relative to objurl and deletes img tags with no src; unlike
        /// FormatImg, it keeps the tag's other attributes as written.
        /// </summary>
        public static string FormatAllPicUrl(string HtmlCode, string objurl)
        {
            int il = 0;
            int ir = 0;
            while (true)
            {
                string midstr = TextSet.GetMidStrAndLeftRight(ref il, ref ir, ref HtmlCode, "<img", ">", false);
                if (midstr == null)
                    break;
                // The space serves the same purpose as in FormatImg: an unquoted src that is the
                // last attribute needs a space to end on.
                string src = GetShuXingValue(midstr + " ", "src");
                if (src == null)
                {
                    HtmlCode = HtmlCode.Substring(0, il) + HtmlCode.Substring(ir);
                    continue;
                }
                // Replace swaps every occurrence of the src text inside the tag, not only the src
                // attribute. The tag is rebuilt with the "<img" and ">" that the search leaves
                // out. An empty src has nothing to replace, so that tag is kept as it is.
                midstr = "<img" + (src == "" ? midstr : midstr.Replace(src, FormatRemoteUrl(src, objurl))) + ">";

                HtmlCode = HtmlCode.Substring(0, il) + midstr + HtmlCode.Substring(ir);
                // il moves past the rewritten tag so the loop does not process it again.
                il += midstr.Length;
            }
            return HtmlCode;
        }

        /// <summary>
        /// Uses a single space as the replacement.
        /// </summary>
        public static string ReplaceEnter(string s)
        {
            return ReplaceEnter(s, " ");
        }
        public static string ReplaceEnter(string HtmlCode, string replace)
        {
            // Null input gives an empty string instead of an exception.
            if (HtmlCode == null)
                HtmlCode = "";
            else
            {
                // Carriage returns are removed before line feeds are replaced, so "a\r\nb" yields
                // a single replacement, "a b", and a lone "\r" simply disappears.
                HtmlCode = HtmlCode.Replace("\r", "");
                HtmlCode = HtmlCode.Replace("\n", replace);
            }
            return HtmlCode;
        }
        /// <summary>
        /// 替换回车换行符为替换字符
        /// </summary>
        /// <param name="HtmlCode"></param>
        /// <param name="replace"></param>
        /// <returns></returns>
        public static string ReplaceEnter2(string HtmlCode, string replace)
        {
            // Produces the same output as ReplaceEnter in a single pass; null and empty input both
            // return an empty string.
            if (string.IsNullOrEmpty(HtmlCode))
                return "";

            int iStart = 0;
            StringBuilder Html = new StringBuilder();
            //替换回车符
            for (int i = 0; i < HtmlCode.Length; i++)
            {
                if (HtmlCode[i] == '\r')
                {
                    // Text up to a carriage return is copied and the \r itself is skipped.
                    Html.Append(HtmlCode.Substring(iStart, i - iStart));
                    iStart = i + 1;
                }
                else if (HtmlCode[i] == '\n')
                {
                    // For "ab\r\ncd", the \r at index 2 copies "ab", the \n at index 3 copies
                    // nothing and appends replace, and "cd" is added after the loop.
                    Html.Append(HtmlCode.Substring(iStart, i - iStart));
                    Html.Append(replace);
                    iStart = i + 1;
                }
            }
            // Copies the text after the last line break, or the whole input if it had none.
            if (iStart < HtmlCode.Length)
            {
                Html.Append(HtmlCode.Substring(iStart));
            }
            return Html.ToString();
        }

        /// <summary>
        /// Deletes every span from "&lt;" to the next "&gt;" that holds no other angle bracket,
        /// whether or not it is a real tag, so "1 &lt; 2 &gt; 0" loses "&lt; 2 &gt;"; the text
        /// between tags remains.
        /// </summary>
        public static string RemoveHtmlTag(string HtmlCode)
        {
            //把字符串用正则表达式把Html标签过滤掉：
            HtmlCode = System.Text.RegularExpressions.Regex.Replace(HtmlCode, @"</?[^<>]*>", @"");
            return HtmlCode;
        }
        public static string RemoveImgTag(string HtmlCode)
        {
            HtmlCode = System.Text.RegularExpressions.Regex.Replace(HtmlCode, @"<img\b[^<>]*>", "", RegexOptions.IgnoreCase);
            return HtmlCode;
        }
        public static string RemoveClassTag(string HtmlCode)
        {
            // Removes the class attribute, not a tag; the value is matched over letters, digits
            // and underscore only, with an optional quote or pipe on each side, so matching ends
            // at the first space, hyphen or other non-word character.
            HtmlCode = System.Text.RegularExpressions.Regex.Replace(HtmlCode, @"\bclass=[""|']?\w*[""|']?", "", RegexOptions.IgnoreCase);
            return HtmlCode;
        }
        public static string RemoveStyleTag(string HtmlCode)
        {
            // Uses the same pattern as RemoveClassTag, applied to style.
            HtmlCode = System.Text.RegularExpressions.Regex.Replace(HtmlCode, @"\bstyle=[""|']?\w*[""|']?", "", RegexOptions.IgnoreCase);
            return HtmlCode;
        }
        public static string RemoveScriptTag(string HtmlCode)
        {
            // [^\0]*? matches any characters including newlines and stops at the first
            // "</script>", so the whole element and its content are removed.
            HtmlCode = System.Text.RegularExpressions.Regex.Replace(HtmlCode, @"<script\b[^<>]*>[^\0]*?</script>", "", RegexOptions.IgnoreCase);
            return HtmlCode;
        }
        public static string RemoveIframeTag(string HtmlCode)
        {
            HtmlCode = System.Text.RegularExpressions.Regex.Replace(HtmlCode, @"<iframe\b[^<>]*>[^\0]*?</iframe>", "", RegexOptions.IgnoreCase);
            return HtmlCode;
        }
        public static string RemoveObjectTag(string HtmlCode)
        {
            // Unlike the script and iframe patterns, the opening tag here may contain "<".
            HtmlCode = System.Text.RegularExpressions.Regex.Replace(HtmlCode, @"<object\b[^>]*>[^\0]*?</object>", "", RegexOptions.IgnoreCase);
            return HtmlCode;
        }
        public static string RemoveAppletTag(string HtmlCode)
        {
            HtmlCode = System.Text.RegularExpressions.Regex.Replace(HtmlCode, @"<applet\b[^>]*>[^\0]*?</applet>", "", RegexOptions.IgnoreCase);
            return HtmlCode;
        }
        public static string RemoveSpanTag(string HtmlCode)
        {
            // Only the span tags are removed and their inner text stays; the font, table, tr, td,
            // a and div methods below work the same way.
            HtmlCode = System.Text.RegularExpressions.Regex.Replace(HtmlCode, @"<[/]?span\b[^<>]*>", "", RegexOptions.IgnoreCase);
            return HtmlCode;
        }
        public static string RemoveFontTag(string HtmlCode)
        {
            HtmlCode = System.Text.RegularExpressions.Regex.Replace(HtmlCode, @"<[/]?font\b[^<>]*>", "", RegexOptions.IgnoreCase);
            return HtmlCode;
        }
        public static string RemoveTableTag(string HtmlCode)
        {
            HtmlCode = System.Text.RegularExpressions.Regex.Replace(HtmlCode, @"<[/]?table\b[^<>]*>", "", RegexOptions.IgnoreCase);
            return HtmlCode;
        }
        public static string RemoveTrTag(string HtmlCode)
        {
            HtmlCode = System.Text.RegularExpressions.Regex.Replace(HtmlCode, @"<[/]?tr\b[^<>]*>", "", RegexOptions.IgnoreCase);
            return HtmlCode;
        }
        public static string RemoveTdTag(string HtmlCode)
        {
            HtmlCode = System.Text.RegularExpressions.Regex.Replace(HtmlCode, @"<[/]?td\b[^<>]*>", "", RegexOptions.IgnoreCase);
            return HtmlCode;
        }
        public static string RemoveATag(string HtmlCode)
        {
            // \b ends the match at the tag name, so "<abbr>" and "<area>" are not removed.
            HtmlCode = System.Text.RegularExpressions.Regex.Replace(HtmlCode, @"<[/]?a\b[^<>]*>", "", RegexOptions.IgnoreCase);
            return HtmlCode;
        }
        public static string RemoveDivTag(string HtmlCode)
        {
            HtmlCode = System.Text.RegularExpressions.Regex.Replace(HtmlCode, @"<[/]?div\b[^<>]*>", "", RegexOptions.IgnoreCase);
            return HtmlCode;
        }
    }
}
