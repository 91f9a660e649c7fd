<%@ WebHandler Language="C#" Class="SessionCode" %>
// Test helper: answers the captcha text that VerifyCode.ashx kept in this session.
public class SessionCode : System.Web.IHttpHandler, System.Web.SessionState.IRequiresSessionState
{
    public bool IsReusable { get { return true; } }
    public void ProcessRequest(System.Web.HttpContext context)
    {
        context.Response.Write(context.Session["VerifyCode"]);
    }
}
