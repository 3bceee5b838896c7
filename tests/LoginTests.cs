/*
 * Drives the administration login, and the pages behind it, through the hosted site. Login fetches
 * Default.aspx in a new session, copies that page's hidden and submit inputs through Form, and
 * posts the credentials back. LoginCookies then rebuilds the session, Admin and SecurityID cookies
 * that a browser would send next. Every test gets the same Site instance through IClassFixture and
 * reads what the pages stored with Site.Scalar. Tests that need their own account add it under a
 * separate email. Expires reads a cookie's expiry from the raw Set-Cookie headers, because only
 * that text shows whether a cookie was removed.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI.WebControls;
using Xunit;

namespace renveNia.CMS.Tests
{
    // The login through the real pipeline, the trial check, then the frame, home, logout, session checks and password.
    public class LoginTests : IClassFixture<Site>
    {
        private readonly Site _site;
        public LoginTests(Site site) { _site = site; }

        /// <summary>
        /// Alert text that the trial check writes. The tests only look for it inside bodies: where
        /// it appears shows how far a page got, and its absence shows the page was refused before
        /// that check.
        /// </summary>
        private const string Trial = "测试期已经结束";

        /// <summary>
        /// Hashes the UTF-8 bytes with MD5 and returns upper-case hex. BitConverter gives pairs
        /// such as "E1-0A-…", and removing the dashes leaves 32 characters, the form compared with
        /// the stored Password column.
        /// </summary>
        private static string Md5(string text)
        {
            return BitConverter.ToString(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "");
        }

        /// <summary>
        /// Inserts a non-system account directly with the hashed password, so the login page can
        /// find it. The email goes inside a quoted SQL literal, so it must not contain a single
        /// quote.
        /// </summary>
        private void AddAccount(string email, string password)
        {
            _site.Scalar("insert into [renveNia_Admin]([IsSystem],[Email],[Password]) values(0,'" + email + "','" + Md5(password) + "')");
        }

        /// <summary>
        /// Collects each hidden or submit input as an "&amp;name=value" pair with a URL-encoded
        /// value, so the post carries the page's own state fields and its button. For example,
        /// name="__VIEWSTATE" id="__VIEWSTATE" value="ab+c" becomes "&amp;__VIEWSTATE=ab%2bc". The
        /// pattern expects the attributes in the order type, name, optional id, value. An input
        /// written in another order is skipped.
        /// </summary>
        private static string Form(Reply page)
        {
            string form = "";
            foreach (Match m in Regex.Matches(page.Body, "<input type=\"(?:hidden|submit)\" name=\"(\\w+)\" (?:id=\"\\w+\" )?value=\"([^\"]*)\""))
                form += "&" + m.Groups[1].Value + "=" + HttpUtility.UrlEncode(m.Groups[2].Value);
            return form;
        }

        // Default.aspx as a browser uses it: GET the form in a new session, then post it back (or post again on the returned page).
        private Reply Login(string email, string password, bool remember, ref string session, Reply page = null)
        {
            // With no page given, a GET opens a new session, and its ASP.NET_SessionId cookie is
            // stored in the caller's session string. When the previous reply is passed instead,
            // its form is posted again in the same session, which is how the failure loops keep
            // one session.
            if (page == null)
            {
                page = _site.Host.Request("GET", "/admin/Default.aspx", "", null, null);
                session = "ASP.NET_SessionId=" + page.Cookies["ASP.NET_SessionId"];
            }
            // The page's own fields follow the credentials. The CheckBox1 pair is sent only when
            // remember is true, in the same way a browser leaves out an unticked box.
            string form = "Email=" + HttpUtility.UrlEncode(email) + "&Password=" + HttpUtility.UrlEncode(password) + (remember ? "&CheckBox1=on" : "") + Form(page);
            return _site.Host.Request("POST", "/admin/Default.aspx", "", form, session);
        }

        /// <summary>
        /// Builds the Cookie header that follows a successful login: the session, plus the Admin
        /// and SecurityID values taken from the login reply's Set-Cookie.
        /// </summary>
        private string LoginCookies(Reply reply, string session)
        {
            return session + "; Admin=" + reply.Cookies["Admin"] + "; SecurityID=" + reply.Cookies["SecurityID"];
        }

        /// <summary>
        /// Returns the expires text of the first Set-Cookie header for that name, or null if there
        /// is none. The prefix includes "=", so a name such as "Admin" cannot match a longer cookie
        /// name that starts the same way.
        /// </summary>
        private string Expires(Reply reply, string cookie)
        {
            foreach (string c in reply.Headers.GetValues("Set-Cookie"))
                if (c.StartsWith(cookie + "=")) return Regex.Match(c, "expires=([^;]+)").Groups[1].Value;
            return null;
        }

        [Fact]
        public void Login_RightPassword_OpensFrameWithSecurityIdAndRemembersEmail()
        {
            string session = null;
            // remember is true here, so the reply must also set remEmail.
            Reply r = Login("admin@renvenia.local", "123456", true, ref session);

            Assert.Equal(302, r.Status);
            // A successful login answers 302 to main.aspx with a 32-character upper-case hex ID.
            // The same value must come back as the SecurityID cookie, which ties the frame URL to
            // the cookie.
            Match id = Regex.Match(r.Location ?? "", "^/admin/main\\.aspx\\?ID=([0-9A-F]{32})$");
            Assert.True(id.Success, r.Location);
            Assert.Equal(id.Groups[1].Value, r.Cookies["SecurityID"]);
            // sid is the bare session id: the text after the first '=' in "ASP.NET_SessionId=xyz".
            string sid = session.Substring(session.IndexOf('=') + 1);
            // The Admin cookie pairs the account email with this session id. The frame checks
            // later compare it with the session.
            Assert.Equal("loginEmail=admin@renvenia.local&loginSessionID=" + sid, r.Cookies["Admin"]);
            Assert.Equal("admin@renvenia.local", r.Cookies["remEmail"]);
            // The client address must be recorded twice: on the online row keyed by this email and
            // session, and on the account itself.
            Assert.Equal("127.0.0.1", _site.Scalar("select [LoginIP] from [renveNia_Online] where [Email]='admin@renvenia.local' and [OSessionID]='" + sid + "'"));
            Assert.Equal("127.0.0.1", _site.Scalar("select [LoginIP] from [renveNia_Admin] where [Email]='admin@renvenia.local'"));

            // next visit: the remembered email fills the form
            Reply again = _site.Host.Request("GET", "/admin/Default.aspx", "", null, "remEmail=admin@renvenia.local");
            Assert.Contains("value=\"admin@renvenia.local\" name=\"Email\"", again.Body);
        }

        // The login's reader is closed before the redirect ends the request: once the pool is cleared, no connection stays open.
        [Fact]
        public void Login_Success_LeavesNoDatabaseConnectionOpen()
        {
            string session = null;
            Assert.Equal(302, Login("admin@renvenia.local", "123456", false, ref session).Status);
            // Clearing the pools inside a hosted request closes the idle pooled connections there.
            // Only a connection still in use could then stay established to the database port.
            _site.Host.Call("/", "", null, null, a => { System.Data.SqlClient.SqlConnection.ClearAllPools(); return ""; });
            int port = int.Parse(Regex.Match(_site.Read("/renveNia.config"), @"127\.0\.0\.1,(\d+)").Groups[1].Value);
            Assert.DoesNotContain(System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections(),
                c => c.RemoteEndPoint.Port == port && c.State == System.Net.NetworkInformation.TcpState.Established);
        }

        [Fact]
        public void Login_FailuresCountedAndMoreThanFiveBlock_UnknownAccountRefused()
        {
            // The account exists with a known password. The first login below uses an email that
            // has no account, and it must get a body message with no redirect.
            AddAccount("ed@renvenia.local", "secret");
            string session = null;
            Reply r = Login("nobody@renvenia.local", "secret", false, ref session);
            Assert.Contains("帐号不存在", r.Body);
            Assert.Null(r.Location);

            // Resetting r makes the first failing login open a fresh page. Each later attempt
            // reposts the previous reply's form.
            r = null;
            for (int i = 1; i <= 5; i++)
            {
                r = Login("ed@renvenia.local", "wrong", false, ref session, r);
                Assert.Contains("密码不正确", r.Body);
                // The counter is kept per email and rises by one per wrong password, from 1 to 5
                // in this loop.
                Assert.Equal(i.ToString(), _site.Scalar("select [FailNum] from [renveNia_Fail] where [Email]='ed@renvenia.local'"));
            }
            // five failures still let the right password in, which clears the count; "remember" unticked expires remEmail
            r = Login("ed@renvenia.local", "secret", false, ref session, r);
            Assert.Equal(302, r.Status);
            Assert.Equal("0", _site.Scalar("select [FailNum] from [renveNia_Fail] where [Email]='ed@renvenia.local'"));
            // With remember unticked, remEmail is sent with an expiry at or before now, which
            // makes a browser drop it. One second of slack allows for rounding.
            Assert.True(DateTime.Parse(Expires(r, "remEmail")).ToUniversalTime() <= DateTime.UtcNow.AddSeconds(1));

            r = null;
            // The count was cleared to 0, so six failures bring it to 6, one past five. At that
            // count even the right password gets the refusal message, no Location and no Admin
            // cookie.
            for (int i = 1; i <= 6; i++) r = Login("ed@renvenia.local", "wrong", false, ref session, r);
            Assert.Equal("6", _site.Scalar("select [FailNum] from [renveNia_Fail] where [Email]='ed@renvenia.local'"));
            r = Login("ed@renvenia.local", "secret", false, ref session, r);
            Assert.Contains("尝试次数太多", r.Body);
            Assert.Null(r.Location);
            Assert.False(r.Cookies.ContainsKey("Admin"));
        }

        [Fact]
        public void TrialCheck_EndsAdminPagesInItsAlert()
        {
            string session = null;
            Reply login = Login("admin@renvenia.local", "123456", false, ref session);
            string cookies = LoginCookies(login, session);

            // The query is the part of the login's Location after '?', for example "ID=0123…". The
            // trial alert must come after </html>, meaning main.aspx writes its whole frame before
            // the check adds to the end.
            Reply main = _site.Host.Request("GET", "/admin/main.aspx", login.Location.Substring(login.Location.IndexOf('?') + 1), null, cookies);
            Assert.True(main.Body.IndexOf(Trial) > main.Body.IndexOf("</html>"), main.Body);

            // On ColumnShow the alert comes out in place of the page, so its grid is never
            // written.
            Reply columns = _site.Host.Request("GET", "/admin/Info/ColumnShow.aspx", "", null, cookies);
            Assert.Contains("alert('" + Trial, columns.Body);
            Assert.DoesNotContain("GridView1", columns.Body);
        }

        [Fact]
        public void Frame_HomeAndLogout()
        {
            string session = null;
            Reply login = Login("admin@renvenia.local", "123456", false, ref session);
            string cookies = LoginCookies(login, session);

            // main.aspx writes the frame (SecurityMain passes, then SysMain) before its trial check
            Reply main = _site.Host.Request("GET", "/admin/main.aspx", "ID=" + login.Cookies["SecurityID"], null, cookies);
            Assert.Contains("<strong>admin@renvenia.local</strong>", main.Body);
            Assert.Contains("<iframe src=\"sysHome.aspx\"", main.Body);
            Assert.Contains("tChoose(this,'Info/InfoIndex.aspx')", main.Body);
            Assert.Contains("sysQuit.aspx", main.Body);

            // sysHome, behind its check
            string home = _site.Host.Call("/admin/sysHome.aspx", "", null, cookies, a => renveNia_Version.SysHome()).Body;
            Assert.Contains("当前版本：V1.0 beta2", home);

            // sysQuit through the pipeline: both login cookies expire, back to the login page
            Reply quit = _site.Host.Request("GET", "/admin/sysQuit.aspx", "", null, cookies);
            Assert.Equal(302, quit.Status);
            Assert.Equal("/admin/Default.aspx", quit.Location);
            foreach (string c in new[] { "Admin", "SecurityID" })
            {
                // Logout empties each login cookie and gives it an expiry at or before now. The
                // loop checks both names the same way.
                Assert.Equal("", quit.Cookies[c]);
                Assert.True(DateTime.Parse(Expires(quit, c)).ToUniversalTime() <= DateTime.UtcNow.AddSeconds(1), c);
            }
            // without them the frame is refused
            Assert.Contains("ETA02", _site.Host.Request("GET", "/admin/main.aspx", "ID=" + login.Cookies["SecurityID"], null, session).Body);
        }

        [Fact]
        public void Frame_RefusesMissingOrWrongSecurityId()
        {
            // Each row is the expected code, the query and the cookie header. The rows add one
            // fault at a time: no ID at all; a short ID with a matching short cookie; a
            // well-formed ID with no cookies; a SecurityID that differs while the admin cookie is
            // present; and a matching SecurityID without the admin cookie.
            string good = "0123456789ABCDEF0123456789ABCDEF";
            var cases = new[]
            {
                new[] { "ET000000", "", "" },
                new[] { "ETA01", "ID=123", "SecurityID=123" },
                new[] { "ETA02", "ID=" + good, "" },
                new[] { "ETA03", "ID=" + good, "SecurityID=FFFF456789ABCDEF0123456789ABCDEF; " + Site.Admin },
                new[] { "ETA04", "ID=" + good, "SecurityID=" + good },
            };
            // Each refusal must alert its code and send the browser back to Default.aspx. It must
            // also stop before both the menu and the trial check are written.
            foreach (var c in cases)
            {
                string body = _site.Host.Request("GET", "/admin/main.aspx", c[1], null, c[2]).Body;
                Assert.Contains("alert(\"" + c[0], body);
                Assert.Contains("window.location.href=\"Default.aspx\"", body);
                Assert.DoesNotContain("LeftMenu", body);
                Assert.DoesNotContain(Trial, body);
            }
        }

        // SecurityOnlines/SecurityURL/SecurityUpdate compare the Admin cookie with the session and renveNia_Online, and the
        // frame URL with SecurityID: a login elsewhere replaces the account's online row, so the older session is no longer online.
        [Fact]
        public void SessionChecks_SecondLoginReplacesOnlineRow()
        {
            AddAccount("two@renvenia.local", "secret");
            string first = null, second = null;
            Reply a = Login("two@renvenia.local", "secret", false, ref first);
            // first holds "ASP.NET_SessionId=xyz", and Split('=')[1] takes the id.
            Assert.Equal("1", _site.Scalar("select count(*) from [renveNia_Online] where [Email]='two@renvenia.local' and [OSessionID]='" + first.Split('=')[1] + "'"));

            // A second Login opens another session for the same account, so the session ids and
            // SecurityIDs must differ.
            Reply b = Login("two@renvenia.local", "secret", false, ref second);
            Assert.NotEqual(first, second);
            Assert.NotEqual(a.Cookies["SecurityID"], b.Cookies["SecurityID"]);
            // The first session's online row is removed, not left beside the new one, and exactly
            // one row exists for the second session.
            Assert.Equal("0", _site.Scalar("select count(*) from [renveNia_Online] where [OSessionID]='" + first.Split('=')[1] + "'"));
            Assert.Equal("1", _site.Scalar("select count(*) from [renveNia_Online] where [Email]='two@renvenia.local' and [OSessionID]='" + second.Split('=')[1] + "'"));
        }

        [Fact]
        public void ModifyPassword_ChecksOldPasswordAndStoresNewMd5()
        {
            AddAccount("pw@renvenia.local", "123456");
            // change runs the page's Button1_Click inside a request whose only cookie is an Admin
            // cookie holding the account email. The old and new passwords arrive as a[0] and a[1]
            // in the page's text boxes, and the label's text is returned into the body.
            Func<string, string, Reply> change = (oldPw, newPw) => _site.Host.Call("/admin/ModifyPassword.aspx", "", "", "Admin=loginEmail=pw@renvenia.local", a =>
            {
                var label = new Label();
                Pages.Click(Pages.Open<admin_ModifyPassword>("oldPassword", new TextBox { Text = a[0] }, "Password1", new TextBox { Text = a[1] }, "Label1", label));
                return label.Text;
            }, oldPw, newPw);

            // A wrong old password gets the page's message and leaves the stored hash exactly as
            // it was.
            Assert.Contains("您的旧密码不正确", change("654321", "abcdef").Body);
            Assert.Equal(Md5("123456"), _site.Scalar("select [Password] from [renveNia_Admin] where [Email]='pw@renvenia.local'"));

            // With the right old password, the stored value becomes the MD5 of the new one, and
            // the real login page then accepts the new password.
            Assert.Contains("修改密码\"操作成功", change("123456", "654321").Body);
            Assert.Equal(Md5("654321"), _site.Scalar("select [Password] from [renveNia_Admin] where [Email]='pw@renvenia.local'"));
            string session = null;
            Assert.Equal(302, Login("pw@renvenia.local", "654321", false, ref session).Status);
        }
    }
}
