<%@ Page Language="C#" %>
<%@ Import Namespace="CyriRo" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            ZHXml.SetXmlForList(Types, "type");
            Keys.Text = string.Join(",", Types.DataKey());
            Nodes.SetDataSource("color");
            Nodes.DataBind();
            ZHXml.SetXmlForList(TypeDrop, "type");
            ZHXml.SetXmlForList(ColorSelect, "color");
        }
        string key = Request.QueryString["key"];
        if (string.IsNullOrEmpty(key))
        {
            Articles.SetDataSource(Pager.PageSize, ZHXml.GetSqlPage("Article", "list"));
            Pager.SetPageCount(ZHXml.GetSql("Article", "count"));
        }
        else
        {
            SqlPar search = ZHXml.GetSearchSqlPage("Article", "search", 0);
            search.SetParValue("%" + key + "%");
            Articles.SetDataSource("DB", Pager.PageSize, search);
            SqlPar count = ZHXml.GetSearchSql("Article", "searchcount", 0);
            count.SetParValue("%" + key + "%");
            Pager.SetPageCount("DB", count);
        }
        Articles.DataBind();
        SqlPar bytype = ZHXml.GetSql("Article", "bytype");
        bytype.SetParValue(3);
        ByType.SetDataSource(bytype);
        ByType.DataBind();
    }
    protected void Search_Click(object sender, EventArgs e)
    {
        Response.Redirect("Default.aspx?key=" + Server.UrlEncode(Key.Text));
    }
    protected void Add_Click(object sender, EventArgs e)
    {
        SqlPar add = ZHXml.GetCirculationSql("Article", "add", 2);
        add.SetParValue(Title1.Text.Length > 0 ? Title1.Text : null, Title2.Text.Length > 0 ? Title2.Text : null);
        using (ZH zh = new ZH())
            Added.Text = zh.GetScalar(add).ToString();
    }
    protected void Area_Click(object sender, EventArgs e)
    {
        Chosen.Text = string.Format("Area: {0} {1}; Cats: {2} {3}", Area.Value, Server.HtmlEncode(Area.Text), Cats.Value, Server.HtmlEncode(Cats.ValueDetail));
    }
    protected void Send_Click(object sender, EventArgs e)
    {
        foreach (CyriRo.ListItem item in Types.Items)
        {
            Posted.Text += string.Format("<li>{0}: checked {1}, radio {2}, text {3}</li>",
                ((LICheckBox)item.FindControl("Pick")).Value, ((LICheckBox)item.FindControl("Pick")).Checked,
                ((LIRadio)item.FindControl("One")).Checked, Server.HtmlEncode(((LITextBox)item.FindControl("Name")).Value));
        }
        Posted.Text += "<li>select: " + TypeDrop.SelectedValue + " " + ColorSelect.Value + "</li>";
    }
    protected void Check_Click(object sender, EventArgs e)
    {
        string code = (string)Session["VerifyCode"];
        CodeResult.Text = code != null && string.Equals(code, CodeText.Text, StringComparison.OrdinalIgnoreCase) ? "验证码正确" : "验证码错误";
    }
    private void Show(UpLoadResult r)
    {
        Uploaded.Text += string.Format("<li>{0} {1} {2}</li>", r.State, Server.HtmlEncode(r.Error), r.FileName);
        if (r.State != UpLoadState.Success || string.IsNullOrEmpty(r.FileName))
            return;
        ZHFile.BlockMap("/upload/" + r.FileName, 200, 200, "White", "/upload/s_");
        System.Drawing.Size size = ZHFile.GetImg("/upload/s_" + r.FileName);
        Uploaded.Text += string.Format("<li><img src=\"/upload/s_{0}\" alt=\"\" /> {1}x{2}</li>", r.FileName, size.Width, size.Height);
    }
    protected void UpOne_Click(object sender, EventArgs e)
    {
        Show(ZHFile.UpFile(OneFile, ".jpg,.gif,.png", 512, null, "/upload/", false));
    }
    protected void UpMany_Click(object sender, EventArgs e)
    {
        System.Collections.Generic.List<HttpPostedFile> many = new System.Collections.Generic.List<HttpPostedFile>();
        for (int i = 0; i < Request.Files.Count; i++)
            if (Request.Files.AllKeys[i] == "ManyFiles")
                many.Add(Request.Files[i]);
        foreach (UpLoadResult r in ZHFile.UpMultiFile(many.ToArray(), ".jpg,.gif,.png", 512, null, "/upload/", false))
            Show(r);
    }
</script>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>CyriRo</title></head>
<body>
<form id="Main" runat="server" enctype="multipart/form-data">
    <h2>List</h2>
    <cr:List ID="Types" runat="server" CssClass="list" KeyField="1" Alternum="2" Alternat="odd,even" NotText="没有数据">
        <ListUL>
            <cr:LI ID="Short" runat="server" Field="0" FieldLength="2" FieldNothing="(未命名)" />
            <cr:LI ID="Css" runat="server" Field="1" XmlNode="type" XmlAttribute="css" Fieldformat="class: {0}" />
            <cr:Lia ID="Link" runat="server" Field="1" XmlNode="type" Par="1" LinkA="Default.aspx?type={0}" Target="_blank" />
            <cr:LICheckBox ID="Pick" runat="server" Field="1" />
            <cr:LIRadio ID="One" runat="server" Field="1" Text="选" />
            <cr:LITextBox ID="Name" runat="server" Field="0" Text="名称" />
        </ListUL>
    </cr:List>
    <p>DataKey: <asp:Literal ID="Keys" runat="server" /></p>
    <cr:List ID="Nodes" runat="server" IsTable="true" NotText="没有数据">
        <ListUL>
            <cr:LI runat="server" Field="0,1" Fieldformat="{0} = {1}" />
        </ListUL>
    </cr:List>
    <asp:DropDownList ID="TypeDrop" runat="server" />
    <select id="ColorSelect" runat="server"></select>
    <asp:Button ID="Send" runat="server" Text="提交" OnClick="Send_Click" />
    <ul id="posted"><asp:Literal ID="Posted" runat="server" /></ul>

    <h2>Articles</h2>
    <cr:List ID="Articles" runat="server" IsTable="true" CssClass="articles" NotText="没有文章">
        <ListUL>
            <cr:LI runat="server" Field="0" />
            <cr:Lia runat="server" Field="1" Par="1" LinkA="Default.aspx?key={0}" />
            <cr:LI runat="server" Field="2" XmlNode="type" />
            <cr:LI runat="server" Field="3" StringFormat="yyyy-MM-dd" />
            <cr:LI runat="server" Field="4" StringFormat="0.00" Fieldformat="￥{0}" />
        </ListUL>
    </cr:List>
    <cr:SentPage ID="Pager" runat="server" CssClass="pager" />
    <asp:TextBox ID="Key" runat="server" />
    <asp:Button ID="Search" runat="server" Text="搜索" OnClick="Search_Click" />
    <cr:List ID="ByType" runat="server" NotText="没有文章">
        <ListUL>
            <cr:LI runat="server" Field="0,1" StringFormat=",yyyy-MM-dd" Fieldformat="{0} ({1})" />
        </ListUL>
    </cr:List>
    <asp:TextBox ID="Title1" runat="server" />
    <asp:TextBox ID="Title2" runat="server" />
    <asp:Button ID="Add" runat="server" Text="添加两篇" OnClick="Add_Click" />
    <span id="added"><asp:Literal ID="Added" runat="server" /></span>

    <h2>LinkAge</h2>
    <cr:LinkAge ID="Area" runat="server" DataTable="region" IsFather="true" FatherText="请选择省份" Suntext="全部{0}" />
    <cr:MultipleSelectLinkAge ID="Cats" runat="server" DataTable="region" Str1="选择地区" Str2="省份" />
    <asp:Button ID="Choose" runat="server" Text="提交地区" OnClick="Area_Click" />
    <span id="chosen"><asp:Literal ID="Chosen" runat="server" /></span>

    <h2>VerifyCode</h2>
    <cr:VerifyCode ID="Code" runat="server" Length="5" Width="90" Height="26" Background="#FFFFEE" Color="Navy" Size="14" Bold="true" Top="3" Left="4" Border="0" Alt="看不清？点击换一张" />
    <asp:TextBox ID="CodeText" runat="server" />
    <asp:Button ID="Check" runat="server" Text="验证" OnClick="Check_Click" />
    <span id="coderesult"><asp:Literal ID="CodeResult" runat="server" /></span>

    <h2>ZHFile</h2>
    <input type="file" id="OneFile" runat="server" />
    <asp:Button ID="UpOne" runat="server" Text="上传" OnClick="UpOne_Click" />
    <input type="file" name="ManyFiles" multiple="multiple" />
    <asp:Button ID="UpMany" runat="server" Text="多文件上传" OnClick="UpMany_Click" />
    <ul id="uploaded"><asp:Literal ID="Uploaded" runat="server" /></ul>
</form>
</body>
</html>
