/*
 * Admin system tests, run against one Site shared by every test in the class, so the database and
 * files persist from test to test. Most checks call page handlers or the system helper methods
 * inside a hosted request context, then inspect the database through Scalar and the site files
 * through Read and Exists. The download check instead goes through the full pipeline with
 * Host.Request. The two private helpers drive the account pages the same way.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI.WebControls;
using Xunit;

namespace renveNia.CMS.Tests
{
    // Site settings, backups and accounts, begun behind the trial check.
    public class SystemTests : IClassFixture<Site>
    {
        private readonly Site _site;
        /// <summary>
        /// xUnit creates Site once for this class and passes it to each test's constructor.
        /// </summary>
        public SystemTests(Site site) { _site = site; }

        private const string Md5Of123456 = "E10ADC3949BA59ABBE56E057F20F883E";

        [Fact]
        public void SysConfig_SavesConfigXml_AndRegeneratesHomeWithChosenTemplateAndSuffix()
        {
            // The template uses every site placeholder, so the rendered home page shows which
            // settings were applied.
            File.WriteAllText(Path.Combine(_site.Root, "Template", "home2.html"), "<title>{site:name}</title><meta content=\"{site:keywords}\">{site:description} home2");
            // The template choices go in as URL-encoded form fields (%2F for '/'), while the text
            // settings are set on the page's controls.
            Reply r = _site.Host.Call("/admin/System/SysConfig.aspx", "", "IndexTemplate=%2FTemplate%2Fhome2.html&SearchTemplate=%2FTemplate%2Fsearch.html", Site.Admin,
                a => Pages.Click(Pages.Open<admin_System_SysConfig>("SiteName", new TextBox { Text = "Harbour News" }, "SiteKey", new TextBox { Text = "harbour,news" },
                    "SiteDes", new TextBox { Text = "News of the harbour" }, "FileSuffix", new DropDownList { Items = { ".htm" } })));
            Assert.Contains("网站设置更新成功", r.Body);
            string config = _site.Read("/xml/Config.xml");
            foreach (string node in new[] { "<SiteName>Harbour News</SiteName>", "<SiteKey>harbour,news</SiteKey>", "<SiteDes>News of the harbour</SiteDes>",
                "<FileSuffix>.htm</FileSuffix>", "<IndexTemplate>/Template/home2.html</IndexTemplate>", "<SearchTemplate>/Template/search.html</SearchTemplate>" })
                Assert.Contains(node, config);
            // The home page is checked at /index.htm because the chosen suffix is .htm; each
            // placeholder must be replaced, so {site:name} becomes "Harbour News".
            Assert.StartsWith("<title>Harbour News</title><meta content=\"harbour,news\">News of the harbour home2", _site.Read("/index.htm"));
        }

        [Fact]
        public void Backups_MakeListDownloadDelete_OnePerDay()
        {
            string path = "/UploadFile/DataBase/" + DateTime.Now.ToString("yyyy-MM-dd") + ".bak";
            // a backup that fails (its folder missing) leaves no record behind
            Directory.Delete(Path.Combine(_site.Root, "UploadFile", "DataBase"));
            // The deletion above is not recursive, so it works only while the folder is still
            // empty; this call then expects the failing backup's output to contain the text
            // asserted.
            Assert.Contains("Sys_D01", _site.Host.Call("/admin/System/SysDatabase.aspx", "backup=1", null, Site.Admin, a => renveNia_System.DatabaseBackup().ToString()).Body);
            Directory.CreateDirectory(Path.Combine(_site.Root, "UploadFile", "DataBase"));
            Assert.Equal("0", _site.Scalar("select count(*) from [renveNia_Database]"));
            // SysDatabase?backup=1
            Reply r = _site.Host.Call("/admin/System/SysDatabase.aspx", "backup=1", null, Site.Admin, a => renveNia_System.DatabaseBackup() + "|" + renveNia_System.DatabaseData());
            // True from the backup, then the list markup after the separator, carrying today's
            // date and the file's download link.
            Assert.StartsWith("True|", r.Body);
            Assert.Contains("<td class=\"t_row\">" + DateTime.Now.ToString("yyyy-MM-dd") + "</td>", r.Body);
            Assert.Contains("/common/LoadFile.aspx?filePath=" + path + "'", r.Body);
            byte[] bak = File.ReadAllBytes(Path.Combine(_site.Root, path.TrimStart('/')));
            // The file's first 16 bytes must be an SQLite header, and somewhere in the file the
            // renveNia_Info table definition must appear.
            Assert.Equal("SQLite format 3\0", Encoding.ASCII.GetString(bak, 0, 16));
            Assert.Matches(@"CREATE TABLE\W+renveNia_Info\W", Encoding.UTF8.GetString(bak));

            // the same day again is refused, and the first backup stays
            Assert.Equal("False", _site.Host.Call("/admin/System/SysDatabase.aspx", "backup=1", null, Site.Admin, a => renveNia_System.DatabaseBackup().ToString()).Body);
            Assert.Equal("1", _site.Scalar("select count(*) from [renveNia_Database]"));

            // the list's download link
            Reply file = _site.Host.Request("GET", "/common/LoadFile.aspx", "filePath=" + path, null, null);
            // Goes through the full pipeline, so the page's own file response must return exactly
            // the bytes on disk.
            Assert.Equal(bak, file.Bytes);
            Assert.StartsWith("attachment;filename=", file.Headers["Content-Disposition"]);

            // SysDatabase?delID=..: file and record go, and a new backup may be made
            string id = _site.Scalar("select [DbID] from [renveNia_Database]");
            // The handler reads delID from the current request, just as the page would.
            _site.Host.Call("/admin/System/SysDatabase.aspx", "delID=" + id, null, Site.Admin, a => { renveNia_System.DatabaseDel(Convert.ToInt32(HttpContext.Current.Request["delID"])); return ""; });
            Assert.False(_site.Exists(path));
            Assert.Equal("0", _site.Scalar("select count(*) from [renveNia_Database]"));
            // Deleting the record frees today's slot, so a second backup on the same day succeeds.
            Assert.Equal("True", _site.Host.Call("/admin/System/SysDatabase.aspx", "backup=1", null, Site.Admin, a => renveNia_System.DatabaseBackup().ToString()).Body);
            Assert.True(_site.Exists(path));
        }

        // AdminAdd's Button1_Click, after the page's validation as the button's postback runs it; Label1's text is returned first.
        private Reply AddAdmin(string email, string password)
        {
            return _site.Host.Call("/admin/System/AdminAdd.aspx", "", "", Site.Admin, a =>
            {
                var label = new Label();
                var page = Pages.Open<admin_System_AdminAdd>("Email", new TextBox { Text = a[0] }, "Password1", new TextBox { Text = a[1] },
                    "Password2", new TextBox { Text = a[1] }, "Label1", label);
                // Runs the validators first, so the click handler sees the page's validation
                // state.
                page.Validate();
                Pages.Click(page);
                return label.Text;
            }, email, password);
        }

        // AdminShow?<query>: what its Page_Load does after the check; returns the list it shows.
        private string AdminShow(string query)
        {
            return _site.Host.Call("/admin/System/AdminShow.aspx", query, null, Site.Admin, a =>
            {
                var q = HttpContext.Current.Request;
                // The list is built before any deletion or reset, so the call that deletes an
                // account still returns a list that includes it.
                string list = renveNia_System.AdminData();
                if (q["delID"] != null)
                    renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "delete from [renveNia_Admin] where [AdminID]=" + Convert.ToInt32(q["delID"]));
                if (q["defaultID"] != null)
                    renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "update  [renveNia_Admin] set [Password]='" + renveNia_Function.MD5("123456") + "'  where [AdminID]=" + Convert.ToInt32(q["defaultID"]));
                return list;
            }).Body;
        }

        [Fact]
        public void Accounts_AddListResetDelete()
        {
            Assert.Contains("\"添加帐号\"操作成功", AddAdmin("editor@example.org", "s3cret!").Body);
            string id = _site.Scalar("select [AdminID] from [renveNia_Admin] where [Email]='editor@example.org'");
            Assert.Equal("0", _site.Scalar("select [IsSystem] from [renveNia_Admin] where [AdminID]=" + id));
            // Uppercase hex MD5 of the UTF-8 password, worked out independently to compare with
            // the stored value.
            string hash = string.Concat(System.Security.Cryptography.MD5.Create().ComputeHash(Encoding.UTF8.GetBytes("s3cret!")).Select(b => b.ToString("X2")));
            Assert.Equal(hash, _site.Scalar("select [Password] from [renveNia_Admin] where [AdminID]=" + id));

            // A single call both lists accounts and resets this account's password, which must
            // then match the constant.
            string list = AdminShow("defaultID=" + id);
            Assert.Contains("editor@example.org", list);
            Assert.Contains("?delID=" + id + "'", list);
            Assert.Equal(Md5Of123456, _site.Scalar("select [Password] from [renveNia_Admin] where [AdminID]=" + id));

            // The returned list is not needed here; only the row's removal is checked.
            AdminShow("delID=" + id);
            Assert.Equal("0", _site.Scalar("select count(*) from [renveNia_Admin] where [AdminID]=" + id));
        }

        [Fact]
        public void Accounts_SystemAccountOffersNoActions_AndDuplicateEmailIsRefused()
        {
            // Exactly one IsSystem account is expected; its row must show no delete or reset
            // links.
            string system = _site.Scalar("select [AdminID] from [renveNia_Admin] where [IsSystem]=1");
            string list = AdminShow("");
            Assert.Contains("admin@renvenia.local", list);
            Assert.DoesNotContain("?delID=" + system + "'", list);
            Assert.DoesNotContain("?defaultID=" + system + "'", list);

            // Adding an existing email must leave the label's refusal text first in the body, with
            // no success text, a single row, and the system account's password unchanged.
            Reply r = AddAdmin("admin@renvenia.local", "other1");
            Assert.StartsWith("登录邮箱已经存在", r.Body);
            Assert.DoesNotContain("操作成功", r.Body);
            Assert.Equal("1", _site.Scalar("select count(*) from [renveNia_Admin] where [Email]='admin@renvenia.local'"));
            Assert.Equal(Md5Of123456, _site.Scalar("select [Password] from [renveNia_Admin] where [AdminID]=" + system));
        }
    }
}
