<%@ Page Language="C#" %>
<%@ Import Namespace="CyriRo" %>
<script runat="server">
    // Test page: a capped List and three SentPage forms over the articles.
    protected void Page_Load(object sender, EventArgs e)
    {
        Capped.SetDataSource(3, ZHXml.GetSqlPage("Article", "list"));
        Capped.DataBind();
        foreach (SentPage pager in new[] { Steps, Rewrite, Script })
            pager.SetPageCount(ZHXml.GetSql("Article", "count"));
    }
</script>
<form runat="server">
<cr:List ID="Capped" runat="server" TopMax="7"><ListUL><cr:LI runat="server" Field="0,1" Fieldformat="{0}:{1}" /></ListUL></cr:List>
<cr:SentPage ID="Steps" runat="server" Step="2" PageSize="2" SentCount="4" TopMax="7" PageFormat="[{2}/{3}|{4}|{5}|{6}|{7}|{8}|{9}]" />
<cr:SentPage ID="Rewrite" runat="server" IsreWrite="true" PageFormat="[{6}]" />
<cr:SentPage ID="Script" runat="server" Script="javascript:go({0},'{1}')" PageFormat="[{6}]" />
</form>
