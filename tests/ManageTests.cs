/*
 * Exercises the template, comment and guestbook administration by running page code inside hosted
 * requests that carry the Site.Admin cookie. It then checks files under the site root and rows in
 * the database. Each step either opens a page object with Pages.Open, fills its named controls and
 * invokes Button1_Click, or calls the library functions in the order the page's own code would.
 * SaveTemplate, PostComment and Audit wrap these patterns. Each test is therefore a run of admin
 * actions, each followed by checks on the stored data and the republished public page.
 */
using System;
using System.Data;
using System.IO;
using System.Web;
using System.Web.UI.WebControls;
using Xunit;

namespace renveNia.CMS.Tests
{
    // Templates, comments and the guestbook in the administration, begun behind the trial check.
    public class ManageTests : IClassFixture<Site>
    {
        private readonly Site _site;
        public ManageTests(Site site) { _site = site; }

        // TemplateAdd or, with old set, TemplateModify (?TemplateFile=old): its Button1_Click; Label1's text is returned.
        private Reply SaveTemplate(string name, string content, string old = null)
        {
            // old picks both the page and its query. Null means TemplateAdd with an empty query;
            // otherwise it is TemplateModify with TemplateFile=old. old reaches the lambda as
            // a[2], and it is "" for an add, which is the value the lambda tests.
            return _site.Host.Call(old == null ? "/admin/Info/TemplateAdd.aspx" : "/admin/Info/TemplateModify.aspx", old == null ? "" : "TemplateFile=" + old, "", Site.Admin, a =>
            {
                var label = new Label();
                var name1 = new TextBox { Text = a[0] };
                var content1 = new TextBox { Text = a[1] };
                // Both pages are opened with the same three control IDs, so the click reads the
                // name and content boxes and writes its answer into label. The cast gives the two
                // branches one type.
                Pages.Click(a[2] == "" ? (System.Web.UI.Page)Pages.Open<admin_Info_TemplateAdd>("TemplateName", name1, "TemplateContent", content1, "Label1", label)
                    : Pages.Open<admin_Info_TemplateModify>("TemplateName", name1, "TemplateContent", content1, "Label1", label));
                return label.Text;
            }, name, content, old ?? "");
        }

        [Fact]
        public void Templates_AddListCopyModifyDelete()
        {
            // The saved file holds the content exactly, with the {site:name} tag not expanded.
            Assert.Contains("模板添加成功", SaveTemplate("mine.html", "<p>{site:name} one</p>").Body);
            Assert.Equal("<p>{site:name} one</p>", _site.Read("/Template/mine.html"));

            // TemplateShow?CopyFile=mine.html, then its list
            string list = _site.Host.Call("/admin/Info/TemplateShow.aspx", "CopyFile=mine.html", null, Site.Admin, a =>
            {
                string file = HttpContext.Current.Request["CopyFile"];
                renveNia_Info.TemplateAdd("/Template/", "Copy_" + file, renveNia_Info.TemplateRead("/Template/" + file));
                return renveNia_Info.TemplateList();
            }).Body;
            Assert.Equal("<p>{site:name} one</p>", _site.Read("/Template/Copy_mine.html"));
            // After the copy, the list still offers mine.html for deletion and links the copy for
            // modification.
            Assert.Contains("?delFile=mine.html", list);
            Assert.Contains("TemplateModify.aspx?TemplateFile=Copy_mine.html", list);

            // TemplateModify: new content under a new name replaces the old file
            Assert.Contains("模板修改成功", SaveTemplate("moved.htm", "<p>two</p>", "Copy_mine.html").Body);
            Assert.Equal("<p>two</p>", _site.Read("/Template/moved.htm"));
            // A save with a new name removes the file under the old name.
            Assert.False(_site.Exists("/Template/Copy_mine.html"));

            // TemplateShow?delFile=moved.htm
            list = _site.Host.Call("/admin/Info/TemplateShow.aspx", "delFile=moved.htm", null, Site.Admin, a =>
            {
                // The file is deleted first and the list is built afterwards, so the removed
                // template must be absent from it.
                renveNia_Function.FileDelete("/Template/" + HttpContext.Current.Request["delFile"]);
                return renveNia_Info.TemplateList();
            }).Body;
            Assert.False(_site.Exists("/Template/moved.htm"));
            Assert.DoesNotContain("moved.htm", list);
        }

        [Fact]
        public void TemplateNames_WithoutPageExtensionOrTaken_AreRefused()
        {
            string index = _site.Read("/Template/index.html");
            // Three refusals: a name with no extension, a name whose extension is not a page type,
            // and the name of an existing template. Each answer starts with the template-name
            // message and contains no success text.
            foreach (string name in new[] { "noext", "evil.aspx", "index.html" })
            {
                Reply r = SaveTemplate(name, "bad");
                Assert.StartsWith("模板名称", r.Body);
                Assert.DoesNotContain("成功", r.Body);
            }
            // The refused names with new extensions leave no files behind.
            Assert.False(_site.Exists("/Template/noext") || _site.Exists("/Template/evil.aspx"));
            // renaming onto another template is refused too, and leaves both files as they were
            SaveTemplate("keep.html", "kept");
            Assert.StartsWith("模板名称已经存在", SaveTemplate("index.html", "bad", "keep.html").Body);
            Assert.Equal(index, _site.Read("/Template/index.html"));
            Assert.Equal("kept", _site.Read("/Template/keep.html"));
            // keeping its name does not let a template be saved as another type
            Assert.StartsWith("模板名称错误", SaveTemplate("evil.aspx", "bad", "evil.aspx").Body);
            Assert.False(_site.Exists("/Template/evil.aspx"));
        }

        [Fact]
        public void TemplateNames_OutsideTheTemplateFolder_AreRefused()
        {
            // A real page in the site root, outside Template, gives the overwrite and rename cases
            // an existing target.
            File.WriteAllText(Path.Combine(_site.Root, "outside.html"), "site page");
            // A path that climbs out with "../" is refused whether it is the new name alone, both
            // names, or only the old name. No file is created and the outside page keeps its text.
            Assert.StartsWith("模板名称错误", SaveTemplate("../added.html", "bad").Body);
            Assert.StartsWith("模板名称错误", SaveTemplate("../outside.html", "bad", "../outside.html").Body);
            Assert.StartsWith("模板名称错误", SaveTemplate("moved.html", "bad", "../outside.html").Body);
            Assert.False(_site.Exists("/added.html") || _site.Exists("/Template/moved.html"));
            Assert.Equal("site page", _site.Read("/outside.html"));
        }

        /// <summary>
        /// Posts the public comment form with no cookies and returnURL=/. The email is built from
        /// the nickname, and the tests find rows by Nickname, so nicknames must differ.
        /// </summary>
        private void PostComment(int id, string nick, string text)
        {
            _site.Host.Request("POST", "/common/CommentSave.aspx", "id=" + id, "comment_nickname=" + nick + "&comment_email=" + HttpUtility.UrlEncode(nick + "@example.org") +
                "&comment_content=" + HttpUtility.UrlEncode(text) + "&returnURL=/", null);
        }

        [Fact]
        public void Comments_ListAndDeleteOneOrChecked_RepublishArticle()
        {
            // A fresh column and an article in it. AddArticle returns the article id used by every
            // later query.
            int id = _site.AddArticle(_site.AddColumn("Talk", "talk"), "Talked about");
            PostComment(id, "Ann", "First words");
            PostComment(id, "Bob", "Second words");
            // page is the article's published URL. Each posted comment republishes it, as the next
            // assertion shows.
            string page = _site.Url(id);
            Assert.Contains("Second words", _site.Read(page));
            string ann = _site.Scalar("select [CommentID] from [renveNia_Comment] where [Nickname]='Ann'");
            string bob = _site.Scalar("select [CommentID] from [renveNia_Comment] where [Nickname]='Bob'");

            // CommentShow?delID=<Ann's>
            string list = _site.Host.Call("/admin/Info/CommentShow.aspx", "delID=" + ann, null, Site.Admin, a =>
            {
                // The list is built before the delete, so it still shows Ann's row with her email,
                // and also Bob's delete link.
                string before = renveNia_Info.CommentList(1);
                renveNia_Info.CommentDel(HttpContext.Current.Request["delID"]);
                return before;
            }).Body;
            Assert.Contains("Talked about", list);
            Assert.Contains("Ann@example.org", list);
            Assert.Contains("&delID=" + bob, list);
            // Deleting one comment removes its row and republishes the article without it, while
            // the other comment stays.
            Assert.Equal("0", _site.Scalar("select count(*) from [renveNia_Comment] where [CommentID]=" + ann));
            Assert.DoesNotContain("First words", _site.Read(page));
            Assert.Contains("Second words", _site.Read(page));

            // the checked ones, posted to Button1
            Reply r = _site.Host.Call("/admin/Info/CommentShow.aspx", "", "CommentID=" + bob, Site.Admin, a => Pages.Click(Pages.Open<admin_Info_CommentShow>()));
            Assert.Contains("CommentShow.aspx", r.Location);
            // With both comments gone, both the rows and the article's CommentCount go to 0.
            Assert.Equal("0", _site.Scalar("select count(*) from [renveNia_Comment] where [InfoID]=" + id));
            Assert.Equal("0", _site.Scalar("select [CommentCount] from [renveNia_Info] where [InfoID]=" + id));
            Assert.DoesNotContain("Second words", _site.Read(page));
        }

        // MsgShow?MsgID=..&IsAudit=..: what its Page_Load does then.
        private void Audit(string msg, int audit)
        {
            _site.Host.Call("/admin/Info/MsgShow.aspx", "MsgID=" + msg + "&IsAudit=" + audit, null, Site.Admin, a =>
            {
                var q = HttpContext.Current.Request;
                // Both query values pass through Convert.ToInt32 before the update. Then the
                // guestbook article whose id Config.xml keeps under MsgID is republished. That
                // config entry must point at the guestbook article the test created.
                renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "update [renveNia_Msg] set [IsAudit]=" + Convert.ToInt32(q["IsAudit"]) + " where [MsgID] in (" + Convert.ToInt32(q["MsgID"]) + ")");
                renveNia_Html.HtmlInfo(Convert.ToInt32(renveNia_Function.XMLRead("/xml/Config.xml", "configuration.MsgID")));
                return "";
            });
        }

        [Fact]
        public void Guestbook_ShowHideAndDelete_RepublishTheGuestbookPage()
        {
            // The column's article template is message.html, the guestbook layout that lists the
            // approved messages.
            int id = _site.AddArticle(_site.AddColumn("Guestbook", "guestbook", infoTemplate: "/Template/message.html"), "Leave a word");
            string page = _site.Url(id);
            // A new message is stored unapproved, so the page does not show it yet.
            _site.Host.Request("POST", "/common/MsgSave.aspx", "id=" + id, "msg_nickname=Carol&msg_email=c%40example.org&msg_content=Hello+guestbook&returnURL=/", null);
            string msg = _site.Scalar("select [MsgID] from [renveNia_Msg] where [Nickname]='Carol'");
            Assert.DoesNotContain("Hello guestbook", _site.Read(page));

            string list = _site.Host.Call("/admin/Info/MsgShow.aspx", "", null, Site.Admin, a => renveNia_Info.MsgList(1)).Body;
            Assert.Contains("Hello guestbook", list);
            // The list offers an approve link of the form MsgID=<id>&IsAudit=1 for the new
            // message.
            Assert.Contains("MsgID=" + msg + "&IsAudit=1", list);

            // Approving publishes the message on the page, and withdrawing removes it again,
            // because each Audit call republishes.
            Audit(msg, 1);
            Assert.Contains("Hello guestbook", _site.Read(page));
            Audit(msg, 0);
            Assert.DoesNotContain("Hello guestbook", _site.Read(page));

            // The message is approved again before deletion, so the final check shows that the
            // delete itself takes it off the page.
            Audit(msg, 1);
            Reply r = _site.Host.Call("/admin/Info/MsgShow.aspx", "", "MsgID=" + msg, Site.Admin, a => Pages.Click(Pages.Open<admin_Info_MsgShow>()));
            Assert.Contains("MsgShow.aspx", r.Location);
            Assert.Equal("0", _site.Scalar("select count(*) from [renveNia_Msg] where [MsgID]=" + msg));
            Assert.DoesNotContain("Hello guestbook", _site.Read(page));
        }
    }
}
