/*
 * Saves a file posted through an ASP.NET FileUpload control after checking its extension against a
 * pipe-separated allow list. Each method returns either the virtual path it saved to or a message
 * text. One path builds a dated folder and a unique name, and the other saves to a path the caller
 * supplies. Both rely on FileSet for extension parsing, folder creation and path mapping.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Talnevia.fun
{
    /// <summary>
    ///UploadFile 的摘要说明
    /// </summary>
    public class FileUpload
    {
        public FileUpload()
        {

        }
        /// <summary>
        /// 自动获取文件名 图片上传
        /// </summary>
        /// <param name="ful_Pic">文件上传控件</param>
        /// <param name="AllExt">允许的格式 gif|jpg|bmp|png|jpeg</param>
        /// <returns>文件上传的文件服务器路径如： ~/xn_pic/3/9/1021ab.jpg </returns>
        public static string GetUploadFileURL(ref System.Web.UI.WebControls.FileUpload ful_Pic, string AllExt)//gif|jpg|bmp|png|jpeg
        {
            // Uses ~/xn_pic as the fixed root folder for the automatic naming scheme.
            return GetUploadFileURLAutoFileName(ref ful_Pic, AllExt, "~/xn_pic");
        }

        /// <summary>
        /// 自动获取文件名
        /// </summary>
        /// <param name="ful_Pic">文件上传控件</param>
        /// <param name="AllExt">允许的格式 gif|jpg|bmp|png|jpeg</param>
        /// <returns>文件上传的文件服务器路径如： ~/xn_pic/3/9/1021ab.jpg </returns>
        public static string GetUploadFileURLAutoFileName(ref System.Web.UI.WebControls.FileUpload ful_Pic, string AllExt, string SavePath)//gif|jpg|bmp|png|jpeg
        {
            string ret = "";
            if (ful_Pic.HasFile)
            {
                string file = ful_Pic.FileName;
                // The extension is lowercased, but allow-list entries are compared exactly as
                // given, so they only match when written in lowercase, for example "gif|jpg".
                string ext = FileSet.GetFileExt(file).ToLower();
                bool f = false;
                //检查文件格式
                foreach (string s in AllExt.Split('|'))
                {
                    if (ext == s)
                    {
                        f = true;
                        break;
                    }
                }
                if (f)
                {
                    // The folder is SavePath/(Year % 10)/DayOfYear. When Year % 10 is 3 and
                    // DayOfYear is 45, "~/xn_pic" becomes "~/xn_pic/3/45".
                    SavePath = SavePath + "/" + Convert.ToString(System.DateTime.Today.Year % 10) + "/" + System.DateTime.Today.DayOfYear.ToString();
                    // The result code is ignored; code 1, meaning the folder already exists, is
                    // the normal case after the first upload of that day.
                    FileSet.CreateDirectory(SavePath);
                    //重名时另取文件名，不覆盖已上传的文件
                    string folder = SavePath;
                    do
                    {
                        // The name is hour and minute joined without padding plus
                        // Rand.IntAndChar(2); for example, hour 9 and minute 5 give "95". The loop
                        // regenerates the name until no file exists at the mapped path, so earlier
                        // uploads are not overwritten.
                        SavePath = folder + "/" + System.DateTime.Now.Hour.ToString() + System.DateTime.Now.Minute.ToString() + Rand.IntAndChar(2) + "." + ext;
                    }
                    while (System.IO.File.Exists(FileSet.GetMapPath(SavePath)));
                    try
                    {

                        ful_Pic.SaveAs(FileSet.GetMapPath(SavePath));
                        ret = SavePath;
                    }
                    catch (Exception error)
                    {
                        // On failure the exception message is returned in place of the path, so
                        // callers can tell the two outcomes apart only by their content.
                        ret = error.Message;
                    }
                }
                else
                {
                    ret = "不允许此种文件格式上传";
                }
            }

            // When no file was posted this overload returns an empty string, while the overload
            // that takes a SavePath returns a prompt text.
            return ret;
        }

        /// <summary>
        /// 上传文件 图片上传，给出保存路径
        /// </summary>
        /// <param name="ful_Pic">文件上传控件</param>
        /// <param name="AllExt">允许的格式 gif|jpg|bmp|png|jpeg</param>
        /// <param name="SavePath">保存的文件 /xn_pic/3/9/10_21_56.jpg 注意开头加/表示是网站根目录</param>
        /// <returns></returns>
        public static string GetUploadFileURL(ref System.Web.UI.WebControls.FileUpload ful_Pic, string AllExt, string SavePath)
        {
            string ret = "";
            if (ful_Pic.HasFile)
            {
                string file = ful_Pic.FileName;
                string ext = FileSet.GetFileExt(file).ToLower();
                bool f = false;
                //检查文件格式
                foreach (string s in AllExt.Split('|'))
                {
                    if (ext == s)
                    {
                        f = true;
                        break;
                    }
                }
                if (f)
                {
                    try
                    {
                        // SavePath is used unchanged: SaveAs overwrites any existing file there,
                        // and a missing folder throws, which becomes the returned message.
                        ful_Pic.SaveAs(FileSet.GetMapPath(SavePath));
                        ret = SavePath;
                    }
                    catch (Exception error)
                    {
                        ret = error.Message;
                    }
                }
                else
                {
                    ret = "不允许此种文件格式上传";
                }

            }
            else
            {
                ret = "请选择本地文件";
            }
            return ret;
        }
    }
}
