using System;
using System.Configuration;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.UI;
using Jalsano.Framework;

/// <summary>
/// Base of the application's pages: the log, folders, alerts, the encrypted query strings of the
/// download links, the branch settings and the status of a form section.
/// </summary>
public class BasePage : System.Web.UI.Page
{
    public string Key
    {
        get { return ConfigurationManager.AppSettings["Key"]; }
    }

    public string StaffBranchCode
    {
        get { return ConfigurationManager.AppSettings["StaffBranchCode"] ?? ""; }
    }

    public string OPBranchCode
    {
        get { return ConfigurationManager.AppSettings["OPBranchCode"] ?? ""; }
    }

    public string VendorBranchcode
    {
        get { return ConfigurationManager.AppSettings["VendorBranchcode"] ?? ""; }
    }

    public string ABConcept
    {
        get { return ConfigurationManager.AppSettings["ABConcept"] ?? ""; }
    }

    /// <summary>
    /// Appends a timestamped line to Logs\TdsWeb.log under the site.
    /// </summary>
    public void WriteToLogFile(string text)
    {
        string folder = Server.MapPath("~") + "\\Logs";
        CreateFolder(folder);
        File.AppendAllText(folder + "\\TdsWeb.log", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " " + text + Environment.NewLine);
    }

    public void CreateFolder(string path)
    {
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
    }

    /// <summary>
    /// Shows the message in a browser alert when the current page loads. A "\n" written in the
    /// message (a backslash and an n) starts a new line in the alert.
    /// </summary>
    public static void ShowAlertMessage(string message)
    {
        Page page = (Page)HttpContext.Current.Handler;
        page.ClientScript.RegisterStartupScript(typeof(BasePage), "alert", "alert('" + message.Replace("'", "\\'") + "');", true);
    }

    /// <summary>
    /// Encrypts text with the key, for a query string value (Base64, URL-encoded). The flag is
    /// accepted and not used.
    /// </summary>
    public static string Encrypt_Query_String_Others(string text, string key, bool flag)
    {
        using (Aes aes = CreateAes(key))
        {
            byte[] plain = Encoding.UTF8.GetBytes(text);
            return HttpUtility.UrlEncode(Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length)));
        }
    }

    /// <summary>
    /// Decrypts a value made by Encrypt_Query_String_Others, as read back from the query string.
    /// </summary>
    public static string Decrypt_Query_String_Others(string text, string key, bool flag)
    {
        using (Aes aes = CreateAes(key))
        {
            byte[] cipher = Convert.FromBase64String(text);
            return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(cipher, 0, cipher.Length));
        }
    }

    private static Aes CreateAes(string key)
    {
        Aes aes = Aes.Create();
        aes.Key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(key));
        aes.IV = MD5.Create().ComputeHash(aes.Key);
        return aes;
    }

    /// <summary>
    /// The stored status of a form section ("" when none is stored).
    /// </summary>
    public string LoadLockedDedDetails(int section, int sectionId)
    {
        return Common.ConvertToString(SqlHelper.ExecuteScalar("SELECT status FROM section_status WHERE section = @p0 AND section_id = @p1", section, sectionId));
    }

    public void UpdateStatus(int section, int count, int sectionId)
    {
        SqlHelper.ExecuteNonQuery("INSERT INTO section_status (section, section_id, status) VALUES (@p0, @p1, @p2) " +
                                  "ON CONFLICT (section, section_id) DO UPDATE SET status = EXCLUDED.status", section, sectionId, count);
    }
}
