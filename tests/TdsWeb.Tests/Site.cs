/*
 * Shared helpers that give the tests access to the running site and its PostgreSQL database. Site
 * resets state, seeds deductions, runs SQL and reads generated files back from the Oltas folder.
 * Browser keeps one cookie session, posts the page form the way a browser does after a button
 * click, and parses alerts, tags and attribute values out of the returned HTML with regular
 * expressions. Every test resets the same database and folder, so test parallelization is turned
 * off for the assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TdsWeb.Tests
{
    /// <summary>
    /// The running site (scripts/start.sh) and its database. Reset gives every test two branches,
    /// no deductions, challans or statuses, and no generated files.
    /// </summary>
    public static class Site
    {
        public const string PageUrl = "http://127.0.0.1:8080/Challan/ChallansPaymentIntegration.aspx";
        /// <summary>
        /// Five levels up from the test output folder, then src/UserFiles; Reset deletes this whole
        /// tree.
        /// </summary>
        public static readonly string UserFiles = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../src/UserFiles"));
        /// <summary>
        /// The 2026-27 folder, matching the fin_year 2026 that Deduct writes.
        /// </summary>
        public static readonly string Oltas = Path.Combine(UserFiles, "2026-27", "1", "Oltas");
        /// <summary>
        /// Format ddMMyyyy, as used in the generated file names and TTUM lines.
        /// </summary>
        public static readonly string Today = DateTime.Now.ToString("ddMMyyyy");

        public static void Reset()
        {
            // RESTART IDENTITY makes ids start at 1 in every test, which tests rely on when they
            // link rows by id. rt_file is zeroed rather than truncated, and branches 1 and 2 get
            // fixed codes.
            Execute("TRUNCATE deduction, challan, branch, oltas_status, oltas_details, data_audit, section_status RESTART IDENTITY; " +
                    "UPDATE rt_file SET number = 0; INSERT INTO branch VALUES (1, '0045', '004510001'), (2, '0078', '007820002')");
            // Deleting old output keeps File's pattern lookups down to this test's files, since
            // File demands exactly one match.
            if (Directory.Exists(UserFiles))
            {
                Directory.Delete(UserFiles, true);
            }
        }

        /// <summary>
        /// A deduction of fin year 2026 (2026-27) without a challan.
        /// </summary>
        public static void Deduct(int branch, int month, string formType, string nature, string majorHead, decimal amount)
        {
            // Values bind by position to @p0 through @p5, the names Scalar gives them.
            Execute("INSERT INTO deduction (branch_id, fin_year, month, form_type, nature_of_payment, major_head, amount) VALUES (@p0, 2026, @p1, @p2, @p3, @p4, @p5)",
                    branch, month, formType, nature, majorHead, amount);
        }

        public static void Execute(string sql, params object[] values)
        {
            // The scalar result is dropped; the tests pass several statements in one string here.
            Scalar(sql, values);
        }

        public static object Scalar(string sql, params object[] values)
        {
            // Opens a new connection on every call. count(*) comes back as a long, hence the 2L
            // and 0L the tests compare with.
            using (NpgsqlConnection connection = new NpgsqlConnection("Host=127.0.0.1;Database=tds;Username=tds;Password=tds"))
            {
                connection.Open();
                NpgsqlCommand command = new NpgsqlCommand(sql, connection);
                for (int i = 0; i < values.Length; i++)
                {
                    // The i-th value becomes parameter p followed by i, so the SQL must refer to
                    // them as @p0, @p1 and so on.
                    command.Parameters.AddWithValue("p" + i, values[i]);
                }
                return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// The one file of the branch's Oltas folder that the pattern names.
        /// </summary>
        public static string File(string pattern)
        {
            // Throws when no file or more than one file matches, which the tests use as a check
            // that exactly one was written.
            return Directory.GetFiles(Oltas, pattern).Single();
        }

        public static string[] Lines(string pattern)
        {
            return System.IO.File.ReadAllLines(File(pattern));
        }

        /// <summary>
        /// The entries of a zip file of the Oltas folder, by name, with their text.
        /// </summary>
        public static Dictionary<string, string> Zip(string pattern)
        {
            using (ZipArchive zip = new ZipArchive(System.IO.File.OpenRead(File(pattern))))
            {
                // Entries are keyed by name alone and read as text, so two entries sharing a name
                // in different folders would throw on the duplicate key.
                return zip.Entries.ToDictionary(entry => entry.Name, entry => new StreamReader(entry.Open()).ReadToEnd());
            }
        }
    }

    /// <summary>
    /// One user at the page: posts the form back as a browser does, with the page's hidden and text
    /// inputs, the chosen bank's hdnIsXXX field set to "1" and the others empty.
    /// </summary>
    public class Browser
    {
        /// <summary>
        /// Every bank flag the form posts; the chosen one is sent as 1 and all others empty.
        /// </summary>
        private static readonly string[] Banks = "UBI UCO SBP CB KB CBI AB UB Synd OBC Corp JK TMB BOM KGSGB".Split(' ');
        /// <summary>
        /// Shared by every request of this Browser, so the server session follows the user across
        /// clicks and downloads.
        /// </summary>
        private readonly CookieContainer cookies = new CookieContainer();
        private readonly string bank;

        public Browser(string bank)
        {
            this.bank = bank;
            // The first request carries no form, so it is a GET giving the page in its initial
            // state.
            Page = Encoding.UTF8.GetString(Send(Site.PageUrl, null));
        }

        public string Page { get; private set; }

        /// <summary>
        /// Clicks the button, with month 12 unless the fields (name, value, ...) say otherwise.
        /// </summary>
        public Browser Click(string button, params string[] fields)
        {
            // Fails when the button is missing or disabled, as a user could not click it either.
            Assert.True(Enabled(button), button + " is not there to click");
            Dictionary<string, string> form = new Dictionary<string, string>();
            // Carries back the hidden and text inputs of the current page, HTML-decoded, so the
            // state the page wrote returns with the postback. Inputs without a value post empty.
            foreach (Match input in Regex.Matches(Page, "<input [^>]*type=\"(?:hidden|text)\"[^>]*>"))
            {
                form[Attribute(input.Value, "name")] = WebUtility.HtmlDecode(Attribute(input.Value, "value") ?? "");
            }
            // Bank flags override whatever the page wrote for them.
            foreach (string name in Banks)
            {
                form["hdnIs" + name] = name == bank ? "1" : "";
            }
            // Set after the page's inputs and before the caller's fields, so December applies
            // unless a field names ddlMonth.
            form["ddlMonth"] = "12";
            // Fields come as name and value pairs, so their count must be even; a later pair
            // replaces an earlier one.
            for (int i = 0; i < fields.Length; i += 2)
            {
                form[fields[i]] = fields[i + 1];
            }
            // The server learns which button was clicked from its name being present in the form.
            form[button] = "clicked";
            string body = string.Join("&", form.Select(field => field.Key + "=" + Uri.EscapeDataString(field.Value)));
            Page = Encoding.UTF8.GetString(Send(Site.PageUrl, body));
            return this;
        }

        public string[] Alerts
        {
            // Takes the text between alert(' and '); as it stands in the script, so escapes such
            // as \n stay as two characters.
            get { return Regex.Matches(Page, @"alert\('(.*?)'\);").Cast<Match>().Select(m => m.Groups[1].Value).ToArray(); }
        }

        public bool Shows(string id)
        {
            return Tag(id) != null;
        }

        public bool Enabled(string id)
        {
            // Any occurrence of disabled in the tag counts, not only the attribute.
            return Shows(id) && !Tag(id).Contains("disabled");
        }

        public string Text(string id)
        {
            // Returns the text after the element with that id up to the next tag, or empty when
            // there is no such element.
            return Regex.Match(Page, "id=\"" + id + "\"[^>]*>([^<]*)<").Groups[1].Value;
        }

        public string Value(string id)
        {
            // Null when the tag has no value attribute; the tag itself must be on the page.
            return WebUtility.HtmlDecode(Attribute(Tag(id), "value"));
        }

        /// <summary>
        /// The Content-Disposition header of the last response.
        /// </summary>
        public string Disposition { get; private set; }

        /// <summary>
        /// Follows the link as a browser resolves it (backslashes as slashes) and gives the bytes sent.
        /// </summary>
        public byte[] Download(string linkId)
        {
            // The href is HTML-decoded, its backslashes turned into slashes and resolved against
            // the page URL, then fetched with a GET.
            return Send(new Uri(new Uri(Site.PageUrl), WebUtility.HtmlDecode(Attribute(Tag(linkId), "href")).Replace('\\', '/')).ToString(), null);
        }

        private string Tag(string id)
        {
            // Takes the first element whose tag carries this id, or null when none does.
            Match tag = Regex.Match(Page, "<[a-z]+ [^>]*id=\"" + id + "\"[^>]*>");
            return tag.Success ? tag.Value : null;
        }

        private static string Attribute(string tag, string name)
        {
            // The leading space stops a longer attribute name that ends in the same word from
            // matching.
            Match value = Regex.Match(tag, " " + name + "=\"([^\"]*)\"");
            return value.Success ? value.Groups[1].Value : null;
        }

        private byte[] Send(string url, string form)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.CookieContainer = cookies;
            // With a form the request is a URL-encoded POST; without one it stays a GET.
            if (form != null)
            {
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                byte[] body = Encoding.UTF8.GetBytes(form);
                request.GetRequestStream().Write(body, 0, body.Length);
            }
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (MemoryStream bytes = new MemoryStream())
                {
                    // Recorded for every response, so it always reflects the last request.
                    Disposition = response.Headers["Content-Disposition"];
                    response.GetResponseStream().CopyTo(bytes);
                    return bytes.ToArray();
                }
            }
            catch (WebException error) when (error.Response != null)
            {
                // An error status with a body, such as a server error page, is rethrown with that
                // body as the message so it shows in the test output.
                throw new Exception(new StreamReader(error.Response.GetResponseStream()).ReadToEnd(), error);
            }
        }
    }
}
