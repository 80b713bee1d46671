<%@ Page Language="C#" %>
<%@ Import Namespace="Talnevia.fun" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        //验证码图片
        if (Request.QueryString["img"] == "1")
        {
            CheckCode.DrawImage(4, "CheckCode");
            Response.End();
        }
        if (!IsPostBack)
        {
            return;
        }
        //检查验证码
        if (tb_Code.Text != "")
        {
            lbl_Msg.Text = tb_Code.Text == (string)Session["CheckCode"] ? "验证码正确" : "验证码错误";
        }
        //上传图片并生成缩略图
        if (ful_Pic.HasFile)
        {
            string url = Talnevia.fun.FileUpload.GetUploadFileURL(ref ful_Pic, "gif|jpg|bmp|png|jpeg");
            if (url.StartsWith("~/"))
            {
                string news = "";
                string small = ImageSet.GetResizeImg(url, 100, 100, ref news, 4);
                lbl_Msg.Text += " 已上传：" + url + " 缩略图：" + small + " (" + news + ")";
            }
            else
            {
                lbl_Msg.Text += " " + url;
            }
        }
    }
</script>
<html>
<body>
    <form id="form1" runat="server" enctype="multipart/form-data">
        <img src="Default.aspx?img=1" alt="验证码" />
        <asp:TextBox ID="tb_Code" runat="server" />
        <asp:FileUpload ID="ful_Pic" runat="server" />
        <asp:Button ID="btn_Submit" runat="server" Text="提交" />
        <p><asp:Label ID="lbl_Msg" runat="server" /></p>
    </form>
</body>
</html>
