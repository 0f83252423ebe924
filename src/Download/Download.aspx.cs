using System;
using System.IO;

/// <summary>
/// Sends the file whose path the URL query value holds, encrypted with Key, as an attachment.
/// </summary>
public class Download_Download : BasePage
{
    protected void Page_Load(object sender, EventArgs e)
    {
        string path = Decrypt_Query_String_Others(Request.QueryString["URL"], Key, false);
        Response.ContentType = "application/octet-stream";
        Response.AddHeader("Content-Disposition", "attachment; filename=" + Path.GetFileName(path));
        Response.TransmitFile(path);
        Response.End();
    }
}
