/*
 * Covers what a visitor sees: pages generated from templates, search, posting comments and
 * guestbook messages, the view and comment counters, the captcha image, file download and the
 * home-page refresh. Public pages are requested through the real pipeline with no cookies.
 * Generation happens either as part of Site.AddColumn and Site.AddArticle, or by calling the
 * renveNia_Html functions inside a hosted admin request. The checks read the generated HTML files
 * back with Site.Read and the stored rows with Site.Scalar. Every test in the class gets the same
 * Site instance, and each creates its columns under its own folder name.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.SessionState;
using Xunit;

namespace renveNia.CMS.Tests
{
    // The public site: publishing and the pages a visitor reaches.
    public class PublicTests : IClassFixture<Site>
    {
        private readonly Site _site;
        public PublicTests(Site site) { _site = site; }

        // ---- publishing ----

        [Fact]
        public void Publish_WritesArticleColumnSpecialAndIndexPages()
        {
            int col = _site.AddColumn("Pub", "pub");
            int id = _site.AddArticle(col, "First title", "<p>Pub body</p>");
            // A special is inserted directly, and its id is taken as the largest SpecialID. The
            // article joins it through ASpecialID, which is stored in the form "H<id>Z".
            _site.Scalar("insert into [renveNia_Special]([SpecialName],[SpecialDir],[SpecialTemplate]) values('Spring','spring','/Template/special.html')");
            string sid = _site.Scalar("select max([SpecialID]) from [renveNia_Special]");
            // PubTime is set to tomorrow at 15:30:00 in yyyy-MM-dd form, so finding it on the page
            // shows the page prints the stored time and not the time of generation.
            string pub = DateTime.Today.AddDays(1).ToString("yyyy-MM-dd") + " 15:30:00";
            _site.Scalar("update [renveNia_Info] set [Title]='Second title',[Author]='Ann Lee',[PubTime]='" + pub + "',[ASpecialID]='H" + sid + "Z' where [InfoID]=" + id);

            // The four generators run in one admin request, in this order: article, column,
            // special, home page. a[0], a[1] and a[2] are the article, column and special ids,
            // passed as strings. HtmlSpecial takes the same "H<id>Z" form stored on the article.
            _site.Host.Call("/admin/Info/InfoShow.aspx", "ColumnID=" + col, null, Site.Admin, a =>
            {
                renveNia_Html.HtmlInfo(int.Parse(a[0]));
                renveNia_Html.HtmlColumn(int.Parse(a[1]));
                renveNia_Html.HtmlSpecial("H" + a[2] + "Z");
                renveNia_Html.HtmlIndex();
                return "";
            }, id.ToString(), col.ToString(), sid);

            // link is the anchor that every listing page must contain for the renamed article.
            string url = _site.Url(id), link = "<a href=\"" + url + "\">Second title</a>";
            Assert.StartsWith("/pub/", url);
            string page = _site.Read(url);
            Assert.Contains("<title>Second title - renveNia CMS</title>", page);
            Assert.Contains("<h1>Second title</h1>", page);
            Assert.Contains("Ann Lee", page);
            Assert.Contains(pub, page);
            Assert.Contains("<div><p>Pub body</p></div>", page);
            Assert.Contains("<a href=\"/pub/index.html\">Pub</a>", page);
            Assert.Contains("action=\"/common/CommentSave.aspx?id=" + id + "\"", page);
            // No "{" left in the page means every template tag on the article page was replaced.
            Assert.DoesNotContain("{", page);
            Assert.Contains(link, _site.Read("/pub/index.html"));
            Assert.Contains(link, _site.Read("/special/spring/index.html"));
            Assert.Contains("<h1>Spring</h1>", _site.Read("/special/spring/index.html"));
            string index = _site.Read("/index.html");
            Assert.Contains("<h1>renveNia CMS</h1>", index);
            Assert.Contains("<meta name=\"keywords\" content=\"renveNia,CMS\">", index);
            Assert.Contains(link, index);
            Assert.Contains("<a href=\"/pub/index.html\">Pub</a>", index);

            // HtmlAll clears the generated pages and writes them all again.
            foreach (string f in new[] { url, "/pub/index.html", "/index.html" }) File.Delete(Path.Combine(_site.Root, f.TrimStart('/')));
            _site.Host.Call("/admin/Info/InfoIndex.aspx", "create=1", null, Site.Admin, a => { renveNia_Html.HtmlAll("InfoIndex.aspx"); return ""; });
            Assert.Contains("<h1>Second title</h1>", _site.Read(url));
            Assert.Contains(link, _site.Read("/pub/index.html"));
            Assert.Contains(link, _site.Read("/index.html"));
        }

        // Tag parameters: export(list,name,yes,no), list(n) with {renvenia:page}, column(mark) with {column:current}, {custom:..}.
        [Fact]
        public void Publish_TemplateTagParameters()
        {
            // The template tests each parameter. export prints its third argument when the second
            // is one of the |-separated first: "a" in "a|b" gives yes, and "c" gives no.
            // column(on) puts "on" into {column:current} for the column being generated. list(2)
            // takes two articles per page, and {renvenia:page} writes the pager. {custom:greet} is
            // a stored label.
            File.WriteAllText(Path.Combine(_site.Root, "Template", "tags.html"),
                "<b>{renvenia:export(a|b,a,yes,no)}</b><i>{renvenia:export(a|b,c,yes,no)}</i>\n" +
                "<ul>{renvenia:column(on)}<li class=\"{column:current}\">{column:name}</li>{/renvenia:column}</ul>\n" +
                "<ol>{renvenia:list(2)}<li>{info:title}</li>{/renvenia:list}</ol>\n<p>{renvenia:page}</p><em>{custom:greet}</em>");
            // The label content holds &#39; entities, which must come out as plain apostrophes.
            _site.Scalar("insert into [renveNia_Label]([LabelName],[LabelContent]) values('greet','Hello &#39;all&#39;')");
            int other = _site.AddColumn("Other", "other");
            int col = _site.AddColumn("Tags", "tags", columnTemplate: "/Template/tags.html");
            _site.AddArticle(other, "Elsewhere");
            // Three articles with two per page make two pages. Newest first, T3 and T2 go on
            // index.html and T1 on index_2.html, with no third page.
            foreach (string t in new[] { "T1", "T2", "T3" }) _site.AddArticle(col, t);

            string p1 = _site.Read("/tags/index.html"), p2 = _site.Read("/tags/index_2.html");
            Assert.Contains("<b>yes</b><i>no</i>", p1);
            Assert.Contains("<li class=\"on\">Tags</li>", p1);
            Assert.Contains("<li class=\"\">Other</li>", p1);
            // Exactly one entry carries "on", the column being generated.
            Assert.Single(Regex.Matches(p1, "class=\"on\""));
            Assert.Contains("<ol><li>T3</li><li>T2</li></ol>", p1);
            Assert.Contains("<ol><li>T1</li></ol>", p2);
            // The pager on page 1 links page 2 both by number and as Next, and shows 1/2.
            Assert.Contains("<a href=\"index_2.html\">2</a>", p1);
            Assert.Contains("<a href=\"index_2.html\">Next</a>", p1);
            Assert.Contains("<font>1/2</font>", p1);
            Assert.Contains("<a href=\"index.html\">Previous</a>", p2);
            Assert.Contains("<font>2/2</font>", p2);
            Assert.Contains("<em>Hello 'all'</em>", p1);
            Assert.False(_site.Exists("/tags/index_3.html"));
        }

        // ---- search ----

        [Fact]
        public void Search_ShowsResultsAndCountsKeyword()
        {
            int col = _site.AddColumn("Animals", "animals");
            int id = _site.AddArticle(col, "The quokka smiles");

            // The keyword is sent with spaces around it. The title, the highlight and the stored
            // keyword all use the trimmed "quokka".
            Reply r = _site.Host.Request("GET", "/Search.aspx", "keyword=" + HttpUtility.UrlEncode(" quokka "), null);
            Assert.Equal(200, r.Status);
            Assert.Contains("<title>quokka - renveNia CMS</title>", r.Body);
            Assert.Contains("找到相关结果约1个", r.Body);
            // Each hit shows its title with the keyword wrapped in a red font tag, followed by its
            // column link in brackets.
            Assert.Contains("<li><a href=\"" + _site.Url(id) + "\">The <font color=\"#ff0000\">quokka</font> smiles</a>", r.Body);
            Assert.Contains("[<a href=\"/animals/index.html\">Animals</a>]", r.Body);
            // The keyword row counts searches: 1 after the first request and 2 after the Page=1
            // request, so paging requests are counted too.
            Assert.Equal("1", _site.Scalar("select [Hits] from [renveNia_Keyword] where [KeyText]='quokka'"));
            _site.Host.Request("GET", "/Search.aspx", "keyword=quokka&Page=1", null);
            Assert.Equal("2", _site.Scalar("select [Hits] from [renveNia_Keyword] where [KeyText]='quokka'"));

            // An empty (or blank) keyword is refused and not counted.
            r = _site.Host.Request("GET", "/Search.aspx", "keyword=+++", null);
            Assert.Contains("alert('\\n请输入您要搜索的关键词！\\n')", r.Body);
            Assert.DoesNotContain("<ul>", r.Body);
            Assert.Equal("0", _site.Scalar("select count(*) from [renveNia_Keyword] where [KeyText]=''"));

            // The keyword is shown HTML-encoded.
            r = _site.Host.Request("GET", "/Search.aspx", "keyword=" + HttpUtility.UrlEncode("\"quokka\""), null);
            // The quotes come back as &quot; inside the value attribute of the search box.
            Assert.Contains("<input type=\"text\" name=\"keyword\" value=\"&quot;quokka&quot;\">", r.Body);
        }

        [Fact]
        public void Search_PagesResultsTenAtATime()
        {
            int col = _site.AddColumn("Zoo", "zoo");
            // Eleven matches at ten per page. Newest first, page 1 holds Zebra 11 down to Zebra 2,
            // and page 2 holds only Zebra 1.
            for (int i = 1; i <= 11; i++) _site.AddArticle(col, "Zebra " + i);

            string p1 = _site.Host.Request("GET", "/Search.aspx", "keyword=Zebra", null).Body;
            Assert.Contains("找到相关结果约11个", p1);
            Assert.Equal(10, Regex.Matches(p1, "<li>").Count);
            Assert.Contains("Zebra</font> 11</a>", p1);
            Assert.DoesNotContain("Zebra</font> 1</a>", p1);
            // The current page is a span, and the other pages are links that keep the keyword and
            // use page=N.
            Assert.Contains("<span>1</span><a href=\"Search.aspx?keyword=Zebra&page=2\">2</a>", p1);
            Assert.Contains("<a href=\"Search.aspx?keyword=Zebra&page=2\">Next</a>", p1);

            string p2 = _site.Host.Request("GET", "/Search.aspx", "keyword=Zebra&Page=2", null).Body;
            Assert.Single(Regex.Matches(p2, "<li>"));
            Assert.Contains("Zebra</font> 1</a>", p2);
            Assert.Contains("<a href=\"Search.aspx?keyword=Zebra&page=1\">Previous</a>", p2);
            Assert.Contains("<span>2</span>", p2);

            // A page that is not a number shows the first page.
            Reply p = _site.Host.Request("GET", "/Search.aspx", "keyword=Zebra&Page=two", null);
            Assert.Equal(200, p.Status);
            Assert.Contains("<span>1</span><a href=\"Search.aspx?keyword=Zebra&page=2\">2</a>", p.Body);
        }

        // ---- comments ----

        [Fact]
        public void Comment_IsStoredCountedAndPublished()
        {
            int id = _site.AddArticle(_site.AddColumn("Talk", "talk"), "Talk about it");
            string url = _site.Url(id);
            Reply r = _site.Host.Request("POST", "/common/CommentSave.aspx", "id=" + id,
                "comment_nickname=Bob&comment_email=bob%40mail.test&comment_content=" + HttpUtility.UrlEncode("Bob's view") + "&returnURL=" + HttpUtility.UrlEncode(url));

            // The reply is a script alert, then a redirect to returnURL with a query added after
            // it; the "?" ends the expected prefix.
            Assert.Contains("alert('\\n谢谢您的评论\\n');window.location.href='" + url + "?", r.Body);
            // The comment is stored approved (IsAudit=1). The article's CommentCount goes to 1,
            // and the republished page shows the comment in place of the empty-comments text.
            Assert.Equal("1", _site.Scalar("select count(*) from [renveNia_Comment] where [InfoID]=" + id + " and [Nickname]='Bob' and [Email]='bob@mail.test' and [IsAudit]=1"));
            Assert.Equal("1", _site.Scalar("select [CommentCount] from [renveNia_Info] where [InfoID]=" + id));
            string page = _site.Read(url);
            Assert.Contains("<li>Bob ", page);
            Assert.Contains("<br>Bob's view</li>", page);
            Assert.DoesNotContain("还没有人发表评论", page);

            // The return address is written as a script string and stays on this site.
            string form = "comment_nickname=Bob&comment_email=bob%40mail.test&comment_content=Again&returnURL=";
            Assert.Contains("href='/talk/it\\u0027s.html?", _site.Host.Request("POST", "/common/CommentSave.aspx", "id=" + id, form + "/talk/it's.html").Body);
            // An absolute address on another host is replaced by "/".
            Assert.Contains("href='/?", _site.Host.Request("POST", "/common/CommentSave.aspx", "id=" + id, form + "http://www.example.com/").Body);
        }

        [Fact]
        public void Comment_RefusesEmptyFieldsAndCutsLongText()
        {
            int id = _site.AddArticle(_site.AddColumn("Quiet", "quiet"), "Quiet one");
            // Each case leaves out or empties one field and expects that field's alert. None may
            // reach the thank-you alert, and no row or count may change.
            string[][] cases =
            {
                new[] { "comment_email=a%40b.c&comment_content=Hi", "昵称不能为空" },
                new[] { "comment_nickname=Al&comment_email=&comment_content=Hi", "邮件不能为空" },
                new[] { "comment_nickname=Al&comment_email=a%40b.c&comment_content=", "请你填写评论" },
            };
            foreach (string[] c in cases)
            {
                Reply r = _site.Host.Request("POST", "/common/CommentSave.aspx", "id=" + id, c[0] + "&returnURL=/x.html");
                Assert.Contains("alert('\\n" + c[1], r.Body);
                Assert.DoesNotContain("谢谢您的评论", r.Body);
            }
            Assert.Equal("0", _site.Scalar("select count(*) from [renveNia_Comment] where [InfoID]=" + id));
            Assert.Equal("0", _site.Scalar("select [CommentCount] from [renveNia_Info] where [InfoID]=" + id));
            Assert.Contains("还没有人发表评论", _site.Read(_site.Url(id)));

            // A comment is kept to 200 characters.
            _site.Host.Request("POST", "/common/CommentSave.aspx", "id=" + id, "comment_nickname=Al&comment_email=a%40b.c&comment_content=" + new string('x', 250) + "&returnURL=/x.html");
            Assert.Equal(new string('x', 200), _site.Scalar("select [Content] from [renveNia_Comment] where [InfoID]=" + id));
        }

        // ---- guestbook ----

        [Fact]
        public void Message_IsStoredForAuditAndPageRegenerated()
        {
            int col = _site.AddColumn("Guestbook", "guestbook", infoTemplate: "/Template/message.html");
            int id = _site.AddArticle(col, "Leave a message");
            string url = _site.Url(id);
            // The article page is deleted first, so finding it again shows that MsgSave
            // regenerates it.
            File.Delete(Path.Combine(_site.Root, url.TrimStart('/')));

            Reply r = _site.Host.Request("POST", "/common/MsgSave.aspx", "id=" + id, "msg_nickname=Amy&msg_email=amy%40mail.test&msg_content=Hello+there&returnURL=" + HttpUtility.UrlEncode(url));
            Assert.Contains("alert('\\n谢谢您的留言\\n');window.location.href='" + url + "?", r.Body);
            // Guestbook messages are stored with IsAudit=0, so the regenerated page has the form
            // but not the message.
            Assert.Equal("0", _site.Scalar("select [IsAudit] from [renveNia_Msg] where [Nickname]='Amy' and [Email]='amy@mail.test' and [Content]='Hello there'"));
            string page = _site.Read(url);
            Assert.Contains("action=\"/common/MsgSave.aspx?id=" + id + "\"", page);
            Assert.DoesNotContain("Hello there", page);

            // An empty nickname is refused, and nothing is stored for that email.
            r = _site.Host.Request("POST", "/common/MsgSave.aspx", "id=" + id, "msg_nickname=&msg_email=z%40mail.test&msg_content=Hi&returnURL=/x.html");
            Assert.Contains("昵称不能为空", r.Body);
            Assert.Equal("0", _site.Scalar("select count(*) from [renveNia_Msg] where [Email]='z@mail.test'"));

            // The return address is written as a script string and stays on this site.
            string form = "msg_nickname=Amy&msg_email=amy%40mail.test&msg_content=Again&returnURL=";
            Assert.Contains("href='/guestbook/it\\u0027s.html?", _site.Host.Request("POST", "/common/MsgSave.aspx", "id=" + id, form + "/guestbook/it's.html").Body);
            Assert.Contains("href='/?", _site.Host.Request("POST", "/common/MsgSave.aspx", "id=" + id, form + "http://www.example.com/").Body);
        }

        // ---- counters ----

        [Fact]
        public void ViewCount_ShowsAndCountsOnlyWithTj()
        {
            int id = _site.AddArticle(_site.AddColumn("Views", "views"), "Seen");
            // Without tj the counter is only shown. With tj=true it is raised before being
            // written. The answers therefore go 0, 1, 2, 2, and the row ends at 2.
            Assert.Equal("document.write(\"0\");", _site.Host.Request("GET", "/common/ViewCount.aspx", "ID=" + id, null).Body);
            Assert.Equal("document.write(\"1\");", _site.Host.Request("GET", "/common/ViewCount.aspx", "ID=" + id + "&tj=true", null).Body);
            Assert.Equal("document.write(\"2\");", _site.Host.Request("GET", "/common/ViewCount.aspx", "ID=" + id + "&tj=true", null).Body);
            Assert.Equal("document.write(\"2\");", _site.Host.Request("GET", "/common/ViewCount.aspx", "ID=" + id, null).Body);
            Assert.Equal("2", _site.Scalar("select [ViewCount] from [renveNia_Info] where [InfoID]=" + id));
        }

        [Fact]
        public void CommentCount_ShowsTheArticlesCount()
        {
            int id = _site.AddArticle(_site.AddColumn("Counted", "counted"), "Counted");
            // The count is set directly to 7, so the written value must come from the stored
            // column.
            _site.Scalar("update [renveNia_Info] set [CommentCount]=7 where [InfoID]=" + id);
            Assert.Equal("document.write(\"7\");", _site.Host.Request("GET", "/common/CommentCount.aspx", "ID=" + id, null).Body);
        }

        // ---- captcha ----

        [Fact]
        public void SecurityCode_SendsGifAndKeepsCodeInSession()
        {
            // Through the pipeline, with no session attached, the page still sends a GIF (its
            // first four bytes are "GIF8") and sets no vCode cookie.
            Reply r = _site.Host.Request("GET", "/common/SecurityCode.aspx", "", null);
            Assert.Equal(200, r.Status);
            Assert.Equal("GIF8", Encoding.ASCII.GetString(r.Bytes, 0, 4));
            Assert.StartsWith("image/gif", r.Headers["Content-Type"]);
            Assert.False(r.Cookies.ContainsKey("vCode"));

            // The page run with a session: the code is kept there (before the GIF), a new one each time, and no cookie carries it.
            Func<Reply> code = () => _site.Host.Call("/common/SecurityCode.aspx", "", null, null, a =>
            {
                // A fresh in-process session is attached to the hosted context, so the page has a
                // Session to store its code in.
                SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, new HttpSessionStateContainer("s", new SessionStateItemCollection(),
                    new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
                var page = Pages.Open<common_SecurityCode>();
                page.GetType().GetMethod("Page_Load", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(page, new object[] { page, EventArgs.Empty });
                return (string)HttpContext.Current.Session["vCode"];
            });
            Reply c1 = code(), c2 = code();
            // The returned session value comes first in the body, followed by the image the page
            // wrote. A body such as "abcdeGIF8…" shows a five-letter lower-case code that was
            // stored before the image.
            Assert.Matches("^[a-z]{5}GIF8", c1.Body);
            Assert.False(c1.Cookies.ContainsKey("vCode"));
            // Two runs give different codes.
            Assert.NotEqual(c1.Body.Substring(0, 5), c2.Body.Substring(0, 5));
        }

        // ---- download ----

        [Fact]
        public void LoadFile_SendsWholeFileAndRanges()
        {
            File.WriteAllText(Path.Combine(_site.Root, "UploadFile", "AnnexFile", "notes.txt"), "0123456789abcdef");
            Reply r = _site.Host.Request("GET", "/common/LoadFile.aspx", "filePath=/UploadFile/AnnexFile/notes.txt", null);
            Assert.Equal(200, r.Status);
            Assert.Equal("0123456789abcdef", r.Body);
            Assert.Equal("attachment;filename=notes.txt", r.Headers["Content-Disposition"]);

            // The last argument is a Range header. bytes=4-9 answers 206 with the six bytes at
            // offsets 4 through 9 inclusive, and Content-Range reports the 16-byte total.
            r = _site.Host.Request("GET", "/common/LoadFile.aspx", "filePath=/UploadFile/AnnexFile/notes.txt", null, null, "bytes=4-9");
            Assert.Equal(206, r.Status);
            Assert.Equal("456789", r.Body);
            Assert.Equal("bytes 4-9/16", r.Headers["Content-Range"]);

            // An open range from offset 10 runs to the last byte, 15, so "abcdef" is sent.
            r = _site.Host.Request("GET", "/common/LoadFile.aspx", "filePath=/UploadFile/AnnexFile/notes.txt", null, null, "bytes=10-");
            Assert.Equal(206, r.Status);
            Assert.Equal("abcdef", r.Body);
            Assert.Equal("bytes 10-15/16", r.Headers["Content-Range"]);

            // Only files in the upload folder are sent.
            r = _site.Host.Request("GET", "/common/LoadFile.aspx", "filePath=/UploadFile/../renveNia.config", null);
            // A path that climbs out of the upload folder must not return the config file's
            // contents.
            Assert.DoesNotContain("DbConnection", r.Body);
        }

        // ---- home page refresh ----

        [Fact]
        public void IndexUpdate_RegeneratesOnlyWhenOlderThanAnHour()
        {
            _site.AddColumn("Home", "home");
            string config = Path.Combine(_site.Root, "xml", "Config.xml");
            // IndexTime in Config.xml is moved 90 minutes back, past the one-hour limit.
            // index.html is removed so that its return proves the page was regenerated.
            File.WriteAllText(config, Regex.Replace(File.ReadAllText(config), "<IndexTime>.*</IndexTime>",
                "<IndexTime>" + DateTime.Now.AddMinutes(-90).ToString("yyyy-MM-dd HH:mm:ss") + "</IndexTime>"));
            string index = Path.Combine(_site.Root, "index.html");
            File.Delete(index);

            _site.Host.Request("GET", "/common/IndexUpdate.aspx", "", null);
            Assert.Contains(">Home</a>", _site.Read("/index.html"));
            // The refresh stamps IndexTime with the current time, checked within a window from
            // five minutes before to one minute after.
            DateTime stamp = DateTime.Parse(Regex.Match(File.ReadAllText(config), "<IndexTime>(.*)</IndexTime>").Groups[1].Value);
            Assert.InRange(stamp, DateTime.Now.AddMinutes(-5), DateTime.Now.AddMinutes(1));

            // The stamp is now fresh, so a second request must not write index.html again.
            File.Delete(index);
            _site.Host.Request("GET", "/common/IndexUpdate.aspx", "", null);
            Assert.False(File.Exists(index));
        }
    }
}
