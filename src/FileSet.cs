/*
 * Static helpers for files and folders in the web application: path mapping, file deletion, folder
 * creation, text reading and writing in a chosen charset, path splitting on strings, and recursive
 * folder sizing. GetMapPath is the hub, because most disk methods first turn a virtual path into a
 * physical one through Server.MapPath and treat an empty result as failure. The string helpers
 * GetFilePath, GetFileExt, GetFileName and IsImgByFileExt never touch the disk and accept URLs or
 * paths alike. Failures are mostly caught and turned into false, an empty string or a numeric
 * code.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Text;

namespace Talnevia.fun
{
    /// <summary>
    ///FileSet 的摘要说明
    /// </summary>
    public class FileSet
    {
        /// <summary>
        /// Empty constructor; every member is static, so no instance is needed.
        /// </summary>
        public FileSet()
        {
        }

        /// <summary>
        /// 删除指路径文件, 如果文件未找到返回false，成功则返回true.
        /// </summary>
        /// <param name="file">文件路可以是根目录开始如：/report/T_CO_Info.doc  或相对路径： ../report/T_CO_Info.doc </param>
        /// <returns>如果文件未找到返回false，成功则返回true</returns>
        public static bool DeleteFile(string file)
        {
            // A path that cannot be mapped becomes empty, and File.Exists returns false for an
            // empty string, so such input gives false instead of an exception.
            file = GetMapPath(file);
            if (File.Exists(file))
            {
                File.Delete(file);
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 创建所有上级目录
        /// </summary>
        /// <param name="Path"></param>
        /// <returns>0成功，1文件夹存在创建失败， 2不允许创建根目录，3其他错误</returns>
        public static int CreateDirectory(string Path)
        {
            // After mapping, an empty path is reported as code 2, an existing folder as code 1,
            // and any exception from creation as code 3.
            Path = GetMapPath(Path);

            if (Path == "")
            {
                return 2;
            }
            if (!Directory.Exists(Path))
            {
                try
                {
                    // Directory.CreateDirectory builds every missing parent folder along the path
                    // in one call.
                    Directory.CreateDirectory(Path);
                }
                catch { return 3; }
            }
            else
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// 从文件的绝对路径中截取文件路径 如: http://www.example.com/asp.net/JsDotVietPop/AddForm.aspx 返回 http://www.example.com/asp.net/JsDotVietPop
        /// </summary>
        /// <param name="file">http://www.example.com/asp.net/JsDotVietPop/AddForm.aspx 或者绝对路径 /asp.net/JsDotVietPop/AddForm.aspx</param>
        /// <returns>http://www.example.com/asp.net/JsDotVietPop 或者 /asp.net/JsDotVietPop</returns>
        public static string GetFilePath(string file)
        {
            if (file == null || file == "")
            {
                return "";
            }
            file = file.Trim();
            // Forward slashes take priority: a backslash is searched for only when the path
            // contains no slash at all. For "/a/b/c.aspx" the index is 4 and the result is "/a/b".
            // A bare name such as "c.aspx" returns an empty string.
            int index = file.LastIndexOf('/');
            if (index < 0)
            {
                index = file.LastIndexOf('\\');
                if (index < 0)
                {
                    return "";
                }
            }
            // The trailing separator is excluded from the result.
            file = file.Substring(0, index);
            return file;
        }
        /// <summary>
        /// 取得文件后缀名 如 http://www.example.com/asp.net/JsDotVietPop/AddForm.aspx 返回 aspx
        /// </summary>
        /// <param name="file">http://www.example.com/asp.net/JsDotVietPop/AddForm.aspx 或者绝对路径 /asp.net/JsDotVietPop/AddForm.aspx</param>
        /// <returns>aspx</returns>
        public static string GetFileExt(string file)
        {
            if (file == null || file == "")
            {
                return "";
            }
            // Only the last dot counts, so "x.tar.gz" gives "gz". The case is kept here, and
            // callers lowercase the result themselves.
            int index = file.LastIndexOf('.');
            if (index > -1)
            {
                file = file.Substring(index + 1);
            }
            else
            {
                // A name with no dot has no extension.
                file = "";
            }
            return file;
        }
        /// <summary>
        /// 通过文件名的后缀名判断是否为图片 gif jpg bmp png jpeg
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static bool IsImgByFileExt(string file)
        {
            bool ret = false;
            string[] ImageExt = { "gif", "jpg", "bmp", "png", "jpeg" };
            // Lowercasing makes the comparison case-insensitive, so "PHOTO.JPG" is accepted. A
            // name without a dot yields an empty extension and therefore false.
            string fileExt = GetFileExt(file).ToLower();
            if (fileExt != "")
            {
                foreach (string s in ImageExt)
                {
                    if (fileExt == s)
                    {
                        ret = true;
                        break;
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// 取得文件名 如 http://www.example.com/asp.net/JsDotVietPop/AddForm.aspx 返回 AddForm
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string GetFileName(string s)
        {
            // Cuts off the extension first, then keeps the text after the last separator:
            // "/a/b/c.aspx" becomes "/a/b/c" and then "c". A name with no dot, or with no slash or
            // backslash before the dot, returns an empty string.
            int index = s.LastIndexOf('.');
            if (index < 0)
            {
                return "";
            }
            s = s.Substring(0, index);
            index = s.LastIndexOf('/');
            if (index < 0)
            {
                index = s.LastIndexOf('\\');
                if (index < 0)
                {
                    return "";
                }
            }

            return s.Substring(index + 1, s.Length - index - 1);
        }

        #region 与服务器物理路径相关的操作

        /// <summary>
        /// 获取物理路径
        /// </summary>
        /// <param name="FilePath">如果是相对路径，那么请以“~ ”开头 </param>
        /// <returns></returns>
        public static String GetMapPath(string FilePath)
        {
            // Null or empty input and any MapPath exception all become an empty string, and
            // callers use that empty string as their failure signal. Exceptions include the null
            // HttpContext.Current that exists outside a request.
            if (string.IsNullOrEmpty(FilePath))
            {
                return "";
            }
            else
            {
                try
                {
                    // A leading "~" is resolved from the application root, and a leading "/" from
                    // the site root.
                    return HttpContext.Current.Server.MapPath(FilePath);
                }
                catch { return ""; }
            }
        }


        #endregion

        #region 文件读取后修改提交

        /// <summary>
        /// 保存文本文件，如果那个此路径不存在，则尝试创建
        /// </summary>
        /// <param name="path">路径比如 ~/Soft/*.ascx 或者 ~/web.config</param>
        /// <param name="HtmlCode">文件代码</param>
        /// <param name="charset">编码 gb2312</param>
        public static bool WriteTextFileADO(string path, string HtmlCode, string charset)
        {
            path = GetMapPath(path);
            if (path != "")
            {
                try
                {
                    // Writes through the ADODB COM Stream, so the file can be saved in any charset
                    // name that component accepts.
                    ADODB.Stream stream = new ADODB.StreamClass();
                    stream.Type = ADODB.StreamTypeEnum.adTypeText;
                    stream.Charset = charset;
                    stream.Open(System.Reflection.Missing.Value, ADODB.ConnectModeEnum.adModeUnknown, ADODB.StreamOpenOptionsEnum.adOpenStreamUnspecified, "", "");
                    stream.WriteText(HtmlCode, ADODB.StreamWriteEnum.adWriteChar);
                    // adSaveCreateOverWrite creates the file or replaces an existing one.
                    stream.SaveToFile(path, ADODB.SaveOptionsEnum.adSaveCreateOverWrite);
                    stream.Flush();
                    stream.Cancel();
                    stream.Close();
                }
                catch
                { return false; }
            }
            // Returns false both when mapping failed and when any ADODB call threw.
            return path != "";
        }
        /// <summary>
        /// 保存文本文件，如果那个此路径不存在，则尝试创建(用文本流的方式)
        /// </summary>
        /// <param name="path">路径比如 ~/Soft/*.ascx 或者 ~/web.config</param>
        /// <param name="HtmlCode">文件代码</param>
        /// <returns></returns>
        public static bool WriteTextFile(string path, string HtmlCode)
        {
            // Uses gb2312 as the default encoding.
            return WriteTextFile(path, HtmlCode, "gb2312");
        }

        /// <summary>
        /// 保存文本文件，如果那个此路径不存在，则尝试创建
        /// </summary>
        /// <param name="path">路径比如 ~/Soft/*.ascx 或者 ~/web.config</param>
        /// <param name="HtmlCode">文件代码</param>
        /// <param name="charset">编码 gb2312</param>
        public static bool WriteTextFile(string path, string HtmlCode, string charset)
        {
            path = GetMapPath(path);
            if (path != "")
            {
                try
                {
                    // Passing false for append truncates an existing file. Encoding.GetEncoding
                    // throws for an unknown charset name, and a missing folder also throws; the
                    // catch turns both into false.
                    StreamWriter Sw = new StreamWriter(path, false, System.Text.Encoding.GetEncoding(charset));
                    Sw.Write(HtmlCode);
                    Sw.Flush();
                    Sw.Close();
                    Sw.Dispose();
                }
                catch { return false; }
            }
            // An unmappable path never reaches the writer and yields false.
            return path != "";
        }

        /// <summary>
        /// 读取文本文件，编码是gb2312的
        /// </summary>
        /// <param name="path">路径比如 ~/Soft/*.ascx 或者 ~/web.config</param>
        /// <returns></returns>
        public static string GetTextFile(string path)
        {
            // Uses gb2312 as the default encoding.
            return GetTextFile(path, "gb2312");
        }

        /// <summary>
        /// 读取文本文件
        /// </summary>
        /// <param name="path">路径比如 ~/Soft/*.ascx 或者 ~/web.config</param>
        /// <param name="charset">编码 gb2312</param>
        /// <returns></returns>
        public static string GetTextFile(string path, string charset)
        {
            // The mapped path is not checked here. An empty path makes the StreamReader
            // constructor throw and the catch returns an empty string, so a missing file and an
            // empty file look the same to the caller.
            path = GetMapPath(path);
            string ret = "";
            {
                try
                {
                    StreamReader Sr = new StreamReader(path, System.Text.Encoding.GetEncoding(charset));
                    // Trim removes leading and trailing whitespace, so the returned text can
                    // differ from the exact file content.
                    ret = Sr.ReadToEnd().Trim();
                    Sr.Close();
                    Sr.Dispose();
                }
                catch
                { ret = ""; }
            }
            return ret;
        }

        #endregion

        #region 取得文件夹的大小
        /// <summary>
        /// 取得文件夹的大小
        /// </summary>
        /// <param name="dirp"></param>
        /// <returns></returns>
        public static long GetDirectorySize(string dirp)
        {
            // Sums file lengths in bytes and recurses into each subfolder. dirp is used as a
            // physical path without MapPath, and exceptions such as a missing folder propagate to
            // the caller.
            long size = 0L;
            DirectoryInfo di = new DirectoryInfo(dirp);
            foreach (System.IO.FileSystemInfo fis in di.GetFileSystemInfos())
            {
                if (fis is System.IO.FileInfo)
                {
                    System.IO.FileInfo fi = (System.IO.FileInfo)fis;
                    size += fi.Length;
                }
                else
                {
                    // Anything that is not a FileInfo is a subfolder, whose total is added
                    // recursively.
                    size += GetDirectorySize(fis.FullName);
                }
            }
            return size;
        }
        #endregion
    }
}
