<%@ Page Language="C#" ValidateRequest="false" %>
<%@ Import Namespace="Talnevia.fun" %>
<script runat="server">
    // 测试页：按 job 调用类库，输出结果
    protected void Page_Load(object sender, EventArgs e)
    {
        string r = "", p = Request.QueryString["p"], news = "";
        switch (Request.QueryString["job"])
        {
            case "captcha": CheckCode.DrawImage(5, "code"); Response.End(); break;
            case "session": r = (string)Session["code"]; break;
            case "setcookie": CookiesSet.SetByKey("c", "v1"); break;
            case "setcookie10": CookiesSet.SetByKey("c", "v2", 10); break;
            case "getcookie": r = CookiesSet.GetByKey("c"); break;
            case "delcookie": CookiesSet.RemoveByKey("c"); break;
            case "query": r = QueryStringSet.GetInt("id") + "|" + QueryStringSet.GetString("s"); break;
            case "ip": r = Remote.GetClientIP(); break;
            case "map": r = FileSet.GetMapPath(p); break;
            case "mkdir": r = FileSet.CreateDirectory(p).ToString(); break;
            case "del": r = FileSet.DeleteFile(p).ToString(); break;
            case "write": r = FileSet.WriteTextFile(p, Request.QueryString["t"]).ToString(); break;
            case "ado": r = FileSet.WriteTextFileADO(p, Request.QueryString["t"], Request.QueryString["cs"]).ToString(); break;
            case "read": r = FileSet.GetTextFile(p, Request.QueryString["cs"] ?? "gb2312"); break;
            case "size": r = FileSet.GetDirectorySize(FileSet.GetMapPath(p)).ToString(); break;
            case "upload": r = Talnevia.fun.FileUpload.GetUploadFileURL(ref ful_Pic, "jpg|png"); break;
            case "uploadto": r = Talnevia.fun.FileUpload.GetUploadFileURL(ref ful_Pic, "jpg", p); break;
            case "app": r = XmlSet.appSettingsEdit(Request.QueryString["k"], "new").ToString(); break;
            case "resize": r = ImageSet.GetResizeImg(p, 50, 50, ref news, 1) + "|" + news; break;
            case "beyond": r = ImageSet.SaveBeyondImg(Request.Form["html"], "/beyond"); break;
            case "login":
                if (Request.Form["user"] == "tom" && Request.Form["pass"] == "123") Session["user"] = "tom";
                else Session.Remove("user");
                break;
            case "secret": r = Session["user"] == null ? "请登录" : "欢迎 tom"; break;
        }
        Response.Write(r);
        Response.End();
    }
</script>
<form runat="server"><asp:FileUpload ID="ful_Pic" runat="server" /></form>
