/*
 * Drives the CMS administration's content pages for columns, articles, specials and labels by
 * running page handlers inside requests hosted by the shared Site fixture. Each result is checked
 * three ways: in the database through scalar SQL, in the response body, and in the published files
 * under the site root. Pages are built by pairing control IDs with fresh controls in Pages.Open
 * and firing their button with Pages.Click. The query string and form body supply the Request
 * values each handler reads. Because one Site instance serves every test in the class, tests
 * create columns, specials and labels with their own names and directories.
 */
using System;
using System.IO;
using System.Web;
using System.Web.UI.WebControls;
using FredCK.FCKeditorV2;
using Xunit;

namespace renveNia.CMS.Tests
{
    // Columns, articles, specials and labels in the administration, begun behind the trial check.
    public class ContentTests : IClassFixture<Site>
    {
        /// <summary>
        /// One fixture instance is shared by all tests in this class (xUnit IClassFixture), so
        /// database rows and published files persist from one test to the next.
        /// </summary>
        private readonly Site _site;
        public ContentTests(Site site) { _site = site; }

        /// <summary>
        /// Runs any SQL through the fixture and returns its scalar as text; updates and inserts
        /// also go through here, with the result ignored.
        /// </summary>
        private string Q(string sql) { return _site.Scalar(sql); }

        /// <summary>
        /// OrderID is the column's position in the flattened tree, where a parent is followed by
        /// its descendants; the sort tests compare these numbers.
        /// </summary>
        private int Order(int column) { return int.Parse(Q("select [OrderID] from [renveNia_Column] where [ColumnID]=" + column)); }

        // ColumnShow?ColumnID=N&SortStatus=1|2: ColumnSort
        private string Sort(int column, int status)
        {
            // Calls ColumnSort with the same Request values ColumnShow reads, so the refusal
            // messages at either end come back in the body.
            return _site.Host.Call("/admin/Info/ColumnShow.aspx", "ColumnID=" + column + "&SortStatus=" + status, null, Site.Admin, a =>
            {
                renveNia_Info.ColumnSort(Convert.ToInt32(HttpContext.Current.Request["ColumnID"]), Convert.ToInt32(HttpContext.Current.Request["SortStatus"]));
                return "";
            }).Body;
        }

        // InfoModify's Button1_Click (ASpecialID posted when given); it republishes the article.
        private Reply Modify(int id, string title, string content, string special = "")
        {
            // The values passed after the lambda arrive as a, so a[0] is the title and a[1] the
            // editor content. An empty special sends an empty form body rather than an empty
            // ASpecialID. The other controls are the ones the page's handler touches, mostly left
            // blank.
            return _site.Host.Call("/admin/Info/InfoModify.aspx", "InfoID=" + id, special == "" ? "" : "ASpecialID=" + special, Site.Admin, a => Pages.Click(Pages.Open<admin_Info_InfoModify>(
                "TitleColor", new DropDownList { Items = { "" } }, "Title", new TextBox { Text = a[0] }, "IsPic", new Label { Text = "0" }, "IsAudit2", new RadioButton(),
                "SubTitle", new TextBox(), "FileUpload1", new FileUpload(), "OldInfoPic", new Label(), "Intro", new TextBox(), "Content", new FCKeditor { Value = a[1] },
                "FileUpload2", new FileUpload(), "OldAnnexPath", new Label(), "Author", new TextBox(), "CopyFrom", new TextBox(), "PubTime", new TextBox(),
                "Keywords", new TextBox(), "Description", new TextBox(), "IsComment2", new RadioButton(), "ExtLink", new TextBox())), title, content);
        }


        [Fact]
        public void Columns_TreeAddModifyDelete()
        {
            int desk = _site.AddColumn("Desk", "desk");
            // Type "2" with a parent makes a child column. It gets Depth 1, and the parent's
            // arrChildID lists itself and then the child, e.g. "7,8" for desk 7 and local 8.
            int local = _site.AddColumn("Local", "local", "2", desk);
            Assert.Equal("1", Q("select [Depth] from [renveNia_Column] where [ColumnID]=" + local));
            Assert.Equal(desk + "," + local, Q("select [arrChildID] from [renveNia_Column] where [ColumnID]=" + desk));

            // ColumnModify (ColumnID=local): new name and directory under the same parent
            string done = _site.Host.Call("/admin/Info/ColumnModify.aspx", "ColumnID=" + local, "ParentID=" + desk + "&ColumnTemplate=/Template/column.html&InfoTemplate=/Template/info.html", Site.Admin, a => Pages.Click(Pages.Open<admin_Info_ColumnModify>(
                "ColumnType", new DropDownList { Items = { "2" } }, "OldParentID", new Label { Text = a[0] }, "ColumnName", new TextBox { Text = "Town" }, "ColumnDir", new TextBox { Text = "town" },
                "Label1", new Label(), "Label2", new Label(), "FileUpload1", new FileUpload(), "OldColumnPic", new Label(), "Readme", new FCKeditor(),
                "Keywords", new TextBox(), "Description", new TextBox(), "ExtLink", new TextBox())), desk.ToString()).Body;
            // OldParentID (a[0]) and the posted ParentID are both desk, so this modify renames and
            // re-dirs the column without moving it in the tree.
            Assert.Contains("栏目修改\"操作成功", done);

            // ColumnShow's tree: the child under its parent, with its path
            string list = _site.Host.Call("/admin/Info/ColumnShow.aspx", "", null, Site.Admin, a => renveNia_Info.ColumnList()).Body;
            // Position of the child's row text in the tree HTML; the parent's text must come first
            // and the child must be found at all.
            int row = list.IndexOf("Town&nbsp;(" + local + ")");
            Assert.True(list.IndexOf("Desk&nbsp;(" + desk + ")") < row && row > 0, list);
            // The slice runs from the last "<tr" before the child's text up to that text, so
            // end.gif must sit in the child's own row, marking it as the parent's last child.
            Assert.Contains("end.gif", list.Substring(list.LastIndexOf("<tr", row), row - list.LastIndexOf("<tr", row)));
            Assert.Contains(">/desk/<font color=\"#ff0000\">town</font>/</td>", list);

            // ColumnShow?delID=local: the column, its articles and their pages go
            int article = _site.AddArticle(local, "Fair");
            // The published URL starts with the new directory chain, showing the modify's "town"
            // directory took effect under "desk".
            string page = _site.Url(article);
            Assert.StartsWith("/desk/town/", page);
            Assert.True(_site.Exists(page));
            // ColumnDel is called with the delID read from the request, as ColumnShow would read
            // it.
            _site.Host.Call("/admin/Info/ColumnShow.aspx", "delID=" + local, null, Site.Admin, a =>
            {
                renveNia_Info.ColumnDel(Convert.ToInt32(HttpContext.Current.Request["delID"]));
                return "";
            });
            Assert.Equal("0", Q("select count(*) from [renveNia_Column] where [ColumnID]=" + local));
            Assert.Equal("0", Q("select count(*) from [renveNia_Info] where [InfoID]=" + article));
            Assert.False(_site.Exists(page));
            // Deleting the child also strips it from the parent's arrChildID, leaving only the
            // parent's own ID.
            Assert.Equal(desk.ToString(), Q("select [arrChildID] from [renveNia_Column] where [ColumnID]=" + desk));
        }

        [Fact]
        public void ColumnPictures_OnlyImages_OldKeptUntilTheModifyGoesThrough()
        {
            int top = _site.AddColumn("Pics", "pics");
            int col = _site.AddColumn("Pic A", "pica", "2", top);
            _site.AddColumn("Pic B", "picb", "2", top);
            // tail is a later top-level column; its OrderID is saved so a refused add can be shown
            // not to have shifted the ordering.
            int tail = _site.AddColumn("Pics tail", "picstail"), at = Order(tail);
            string dir = Path.Combine(_site.Root, "UploadFile", "ColumnFile"), form = "ParentID=" + top + "&ColumnTemplate=/Template/column.html&InfoTemplate=/Template/info.html";
            File.WriteAllText(Path.Combine(dir, "old.gif"), "GIF89a");
            Q("update [renveNia_Column] set [ColumnPic]='/UploadFile/ColumnFile/old.gif' where [ColumnID]=" + col);
            // Counted after old.gif is written, so later comparisons expect exactly the files
            // present now.
            int files = Directory.GetFiles(dir).Length;
            // ColumnModify (ColumnID=col) with a file posted as its picture: Label1's text, then the page's output
            Func<string, string, string> modify = (name, file) => _site.Host.Call("/admin/Info/ColumnModify.aspx", "ColumnID=" + col, Site.Upload(form, "FileUpload1", file, "GIF89a"), Site.Admin, a =>
            {
                var label = new Label();
                // a[0] is the column name and a[2] the parent ID for OldParentID. The posted
                // file's name and content go through Site.Upload rather than through the controls.
                Pages.Click(Pages.Open<admin_Info_ColumnModify>("ColumnType", new DropDownList { Items = { "2" } }, "OldParentID", new Label { Text = a[2] }, "ColumnName", new TextBox { Text = a[0] },
                    "ColumnDir", new TextBox { Text = "pica" }, "Label1", label, "Label2", new Label(), "FileUpload1", new FileUpload(), "OldColumnPic", new Label { Text = "/UploadFile/ColumnFile/old.gif" },
                    "Readme", new FCKeditor(), "Keywords", new TextBox(), "Description", new TextBox(), "ExtLink", new TextBox()));
                return label.Text;
            }, name, file, top.ToString()).Body;

            // a script is refused, and so is a picture with a sibling's name: the old picture and the record stay, no file is left
            Assert.Contains("栏目图片只能是", modify("Pic A", "shell.aspx"));
            // "Pic B" already exists under the same parent, so the name check fails before the
            // valid .gif upload is kept.
            Assert.StartsWith("栏目名称重复", modify("Pic B", "new.gif"));
            // A script posted to ColumnAdd; the asserts below show no row, no shifted OrderID and
            // no new file resulted.
            _site.Host.Call("/admin/Info/ColumnAdd.aspx", "", Site.Upload(form, "FileUpload1", "shell.aspx", "x"), Site.Admin, a => Pages.Click(Pages.Open<admin_Info_ColumnAdd>(
                "ColumnType", new DropDownList { Items = { "2" } }, "ColumnName", new TextBox { Text = "Pic C" }, "ColumnDir", new TextBox { Text = "picc" }, "Label1", new Label(),
                "Label2", new Label(), "FileUpload1", new FileUpload(), "Readme", new FCKeditor(), "Keywords", new TextBox(), "Description", new TextBox(), "ExtLink", new TextBox())));
            Assert.Equal("0", Q("select count(*) from [renveNia_Column] where [ColumnDir]='picc'"));
            Assert.Equal(at, Order(tail));
            Assert.Equal(files, Directory.GetFiles(dir).Length);
            Assert.Equal("/UploadFile/ColumnFile/old.gif", Q("select [ColumnPic] from [renveNia_Column] where [ColumnID]=" + col));
            Assert.True(File.Exists(Path.Combine(dir, "old.gif")));

            // a picture goes through and replaces the old one
            Assert.Contains("栏目修改\"操作成功", modify("Pic A", "new.gif"));
            string pic = Q("select [ColumnPic] from [renveNia_Column] where [ColumnID]=" + col);
            // On success the stored path points at a new .gif that exists on the site, and old.gif
            // has been removed from disk.
            Assert.True(pic.EndsWith(".gif") && _site.Exists(pic) && !File.Exists(Path.Combine(dir, "old.gif")), pic);
        }

        [Fact]
        public void ColumnSort_SwapsWithNeighbourCarryingChildren_EndsCannotMove()
        {
            int parent = _site.AddColumn("Sorted", "sorted");
            int x = _site.AddColumn("X", "x", "2", parent);
            int y = _site.AddColumn("Y", "y", "2", parent);
            int z = _site.AddColumn("Z", "z", "2", parent);
            int x1 = _site.AddColumn("X1", "x1", "2", x);
            // Flattened order is X, X1, Y, Z, since X1 follows its parent X before X's next
            // sibling.
            Assert.True(Order(x) < Order(x1) && Order(x1) < Order(y) && Order(y) < Order(z));
            int first = Order(x), last = Order(z);

            // Y up: it takes X's place, X moves down with its child
            Sort(y, 1);
            Assert.Equal(first, Order(y));
            Assert.Equal(first + 1, Order(x));
            Assert.Equal(first + 2, Order(x1));
            Assert.Equal(last, Order(z));

            // X down: it swaps with Z, its next sibling, still carrying X1
            Sort(x, 2);
            Assert.Equal(first + 1, Order(z));
            Assert.Equal(first + 2, Order(x));
            Assert.Equal(first + 3, Order(x1));

            // first can't move up, last can't move down; nothing changes
            Assert.Contains("此栏目已在最前面，无法移动", Sort(y, 1));
            Assert.Contains("此栏目已在最后面，无法移动", Sort(x, 2));
            Assert.Equal(new[] { first, first + 1, first + 2, first + 3 }, new[] { Order(y), Order(z), Order(x), Order(x1) });
        }

        [Fact]
        public void Articles_IndexCountsListTopModifyDelete()
        {
            int col = _site.AddColumn("Blog", "blog");
            int one = _site.AddArticle(col, "First post");
            int two = _site.AddArticle(col, "Second post");

            string index = _site.Host.Call("/admin/Info/InfoIndex.aspx", "", null, Site.Admin, a => renveNia_Info.InfoIndex()).Body;
            // The index lists the column with its article count in parentheses, two here.
            Assert.Contains(">Blog</a>&nbsp;(2)", index);
            Assert.Contains("InfoShow.aspx?ColumnID=" + col, index);

            // InfoShow?IsTop=1&InfoID=one stores the flag; the list marks it
            Q("update [renveNia_Info] set [IsTop]=1 where [InfoID]=" + one);
            // InfoList is given the numeric ColumnID from the request and page 1.
            string list = _site.Host.Call("/admin/Info/InfoShow.aspx", "ColumnID=" + col, null, Site.Admin, a =>
                renveNia_Info.InfoList(renveNia_Function.RequestIsNumber("ColumnID"), 1)).Body;
            Assert.Contains("顶</font>&nbsp;First post</a>", list);
            // The markup holds two spaces before target; the untopped article links to its
            // published URL.
            Assert.Contains("<a href=\"" + _site.Url(two) + "\"  target=\"_blank\">Second post</a>", list);

            // Modify republishes, so the article's static page is read back with the new title and
            // body.
            Assert.Contains("信息修改成功", Modify(one, "First post, revised", "<p>New body</p>").Body);
            string page = _site.Read(_site.Url(one));
            Assert.Contains("<h1>First post, revised</h1>", page);
            Assert.Contains("<p>New body</p>", page);

            // InfoShow's delete button: the article goes and the column page is rebuilt without it
            _site.Host.Call("/admin/Info/InfoShow.aspx", "ColumnID=" + col, "InfoID=" + two, Site.Admin, a => Pages.Click(Pages.Open<admin_Info_InfoShow>()));
            Assert.Equal("0", Q("select count(*) from [renveNia_Info] where [InfoID]=" + two));
            // The column's index page is rebuilt from the remaining articles only.
            string column = _site.Read("/blog/index.html");
            Assert.Contains("First post, revised", column);
            Assert.DoesNotContain("Second post", column);
        }

        [Fact]
        public void Articles_UploadsKeepToPictureAndAttachmentTypes()
        {
            int col = _site.AddColumn("Files", "files");
            int id = _site.AddArticle(col, "Report");
            // InfoAdd, InfoPage (ColumnID) or InfoModify (InfoID) posted with one file as the picture (FileUpload1) or the attachment (FileUpload2)
            Func<string, string, string, string> post = (page, control, file) => _site.Host.Call("/admin/Info/" + page, "ColumnID=" + col + "&InfoID=" + id, Site.Upload("", control, file, "content"), Site.Admin, a =>
            {
                object[] c = { "TitleColor", new DropDownList { Items = { "" } }, "Title", new TextBox { Text = "Report" }, "IsPic", new Label { Text = "0" }, "IsAudit2", new RadioButton(),
                    "SubTitle", new TextBox(), "FileUpload1", new FileUpload(), "OldInfoPic", new Label(), "Intro", new TextBox(), "Content", new FCKeditor { Value = "Body" },
                    "FileUpload2", new FileUpload(), "OldAnnexPath", new Label(), "Author", new TextBox(), "CopyFrom", new TextBox(), "PubTime", new TextBox(),
                    "Keywords", new TextBox(), "Description", new TextBox(), "IsComment2", new RadioButton(), "ExtLink", new TextBox(), "InfoID", new Label { Text = "0" } };
                // Casting one branch to Page gives the nested conditional a common type, as the
                // three page classes differ.
                return Pages.Click(a[0] == "InfoAdd.aspx" ? Pages.Open<admin_Info_InfoAdd>(c) : a[0] == "InfoPage.aspx" ? (System.Web.UI.Page)Pages.Open<admin_Info_InfoPage>(c) : Pages.Open<admin_Info_InfoModify>(c));
            }, page).Body;

            // a server page is refused, before anything is stored
            foreach (string upload in new[] { "InfoAdd.aspx FileUpload1", "InfoAdd.aspx FileUpload2", "InfoModify.aspx FileUpload1", "InfoModify.aspx FileUpload2", "InfoPage.aspx FileUpload1" })
                Assert.Contains("很抱歉", post(upload.Split(' ')[0], upload.Split(' ')[1], "shell.aspx"));
            // Still only the one article from setup, so the refused InfoAdd stored nothing.
            Assert.Equal("1", Q("select count(*) from [renveNia_Info] where [ColumnID]=" + col));
            // The original article's picture and attachment fields are still empty after the
            // refused modifies.
            Assert.Equal("1", Q("select count(*) from [renveNia_Info] where [InfoPic]='' and [AnnexPath]='' and [InfoID]=" + id));
            // No .aspx file exists anywhere under UploadFile, so none of the refused uploads left
            // a file behind.
            Assert.Empty(Directory.GetFiles(Path.Combine(_site.Root, "UploadFile"), "*.aspx", SearchOption.AllDirectories));

            // a picture and an allowed attachment are stored
            Assert.Contains("信息修改成功", post("InfoModify.aspx", "FileUpload2", "notes.pdf"));
            Assert.True(_site.Exists(Q("select [AnnexPath] from [renveNia_Info] where [InfoID]=" + id)));
            // A .jpg through InfoAdd creates a second article marked IsPic=1 with the picture path
            // stored.
            Assert.Contains("信息添加成功", post("InfoAdd.aspx", "FileUpload1", "photo.jpg"));
            Assert.EndsWith(".jpg", Q("select [InfoPic] from [renveNia_Info] where [IsPic]=1 and [ColumnID]=" + col));
        }

        [Fact]
        public void Articles_TopicBoxEncodesTopicNames()
        {
            // a topic name as SpecialAdd stores it (InputText keeps ' as &#39;), in the article's topic box and the topic list
            Q("insert into [renveNia_Special]([IsLocked],[SpecialName],[SpecialDir],[VisitURL]) values(1,'Rock &#39;n&#39; Roll <Live>','rock','/special/rock/index.html')");
            string box = _site.Host.Call("/admin/Info/InfoAdd.aspx", "", null, Site.Admin, a => renveNia_Info.SpecialBox("")).Body;
            Assert.Contains("/>Rock &#39;n&#39; Roll &lt;Live&gt;&nbsp;", box);
            string list = _site.Host.Call("/admin/Info/SpecialShow.aspx", "", null, Site.Admin, a => renveNia_Info.SpecialList(1)).Body;
            Assert.Contains("_blank\">Rock &#39;n&#39; Roll &lt;Live&gt;", list);
        }

        [Fact]
        public void InfoIndex_Create_RegeneratesWholeSiteBehindProgressBar()
        {
            int col = _site.AddColumn("Archive", "archive");
            int id = _site.AddArticle(col, "Old news");
            string page = _site.Url(id);
            // The article page and the home page are deleted, and a stray file is planted in the
            // column's folder, so regeneration must recreate the first two and clear the third.
            File.Delete(Path.Combine(_site.Root, page.TrimStart('/')));
            File.Delete(Path.Combine(_site.Root, "index.html"));
            File.WriteAllText(Path.Combine(_site.Root, "archive", "stale.html"), "gone");

            // create=1 runs HtmlAll, which writes the progress bar markup into the response and
            // ends by naming this page in SetCompleted.
            Reply r = _site.Host.Call("/admin/Info/InfoIndex.aspx", "create=1", null, Site.Admin, a => { renveNia_Html.HtmlAll("InfoIndex.aspx"); return ""; });
            Assert.Contains("<progress id=\"progress_bar\"", r.Body);
            Assert.Contains("SetCompleted('InfoIndex.aspx')", r.Body);
            Assert.Contains("Old news", _site.Read(page));
            Assert.Contains("Old news", _site.Read("/archive/index.html"));
            Assert.Contains("Old news", _site.Read("/index.html"));
            // The stale file is gone, so regeneration rebuilds the column's folder rather than
            // only writing over files.
            Assert.False(_site.Exists("/archive/stale.html"));

            // A failure (a file where the column's folder goes) is reported, not shown as finished.
            int blocked = _site.AddColumn("Blocked", "blocked");
            _site.AddArticle(blocked, "Blocked news");
            Directory.Delete(Path.Combine(_site.Root, "blocked"), true);
            // A plain file named like the column's folder makes writing its pages fail.
            File.WriteAllText(Path.Combine(_site.Root, "blocked"), "");
            r = _site.Host.Call("/admin/Info/InfoIndex.aspx", "create=1", null, Site.Admin, a => { renveNia_Html.HtmlAll("InfoIndex.aspx"); return ""; });
            // Removed straight after the call and before the asserts, so the shared site is
            // cleared even if an assert fails.
            File.Delete(Path.Combine(_site.Root, "blocked"));
            Assert.Contains("Htm_D05", r.Body);
            // The body carries the Htm_D05 marker and no SetCompleted call, so the failure is not
            // shown as finished.
            Assert.DoesNotContain("SetCompleted('", r.Body);
        }

        [Fact]
        public void InfoPage_SinglePageColumnKeepsOneArticle()
        {
            // Type "3" makes a single-page column, edited through InfoPage instead of the article
            // list.
            int col = _site.AddColumn("About us", "about", "3");
            // a[0] goes to the InfoID label: "0" when the column has no article yet, or the
            // existing article's ID to update it.
            Func<string, string, Reply> save = (id, content) => _site.Host.Call("/admin/Info/InfoPage.aspx", "ColumnID=" + col, "", Site.Admin, a => Pages.Click(Pages.Open<admin_Info_InfoPage>(
                "InfoID", new Label { Text = a[0] }, "Title", new TextBox { Text = "About us" }, "Intro", new TextBox(), "Content", new FCKeditor { Value = a[1] },
                "Keywords", new TextBox(), "Description", new TextBox(), "IsComment2", new RadioButton(), "OldInfoPic", new Label(), "FileUpload1", new FileUpload())), id, content);

            Assert.Contains("单页更新成功", save("0", "<p>We are small</p>").Body);
            // Saving sets the column's VisitURL to its own index page, which holds the article
            // content.
            Assert.Equal("/about/index.html", Q("select [VisitURL] from [renveNia_Column] where [ColumnID]=" + col));
            Assert.Contains("<p>We are small</p>", _site.Read("/about/index.html"));

            string id1 = Q("select [InfoID] from [renveNia_Info] where [ColumnID]=" + col);
            Assert.Contains("单页更新成功", save(id1, "<p>We grew</p>").Body);
            // Saving with the existing ID updates that row, so the column still has exactly one
            // article.
            Assert.Equal("1", Q("select count(*) from [renveNia_Info] where [ColumnID]=" + col));
            Assert.Contains("<p>We grew</p>", _site.Read("/about/index.html"));

            string index = _site.Host.Call("/admin/Info/InfoIndex.aspx", "", null, Site.Admin, a => renveNia_Info.InfoIndex()).Body;
            // The index links a single-page column to InfoPage rather than InfoShow.
            Assert.Contains("InfoPage.aspx?ColumnID=" + col, index);
        }

        [Fact]
        public void Specials_AddPublishModifyLockDelete()
        {
            Func<string, string, string> add = (name, dir) => _site.Host.Call("/admin/Info/SpecialAdd.aspx", "", "SpecialTemplate=/Template/special.html", Site.Admin, a =>
            {
                var label = new Label();
                Pages.Click(Pages.Open<admin_Info_SpecialAdd>("SpecialName", new TextBox { Text = a[0] }, "SpecialDir", new TextBox { Text = a[1] }, "Label1", label,
                    "Label2", new Label(), "Readme", new FCKeditor { Value = "Topic intro" }, "FileUpload1", new FileUpload(), "Keywords", new TextBox(), "Description", new TextBox()));
                return label.Text;
            }, name, dir).Body;

            Assert.Contains("专题添加\"操作成功", add("Olympics", "olympics"));
            string sp = Q("select [SpecialID] from [renveNia_Special] where [SpecialDir]='olympics'");
            // A new special starts with IsLocked 1; later, 0 is the value that shows it as ended.
            Assert.Equal("1", Q("select [IsLocked] from [renveNia_Special] where [SpecialID]=" + sp));
            // Same name with a different directory is still refused, and only one row keeps that
            // name.
            Assert.Contains("专题名称重复", add("Olympics", "other"));
            Assert.Equal("1", Q("select count(*) from [renveNia_Special] where [SpecialName]='Olympics'"));

            // an article placed in the special publishes its page
            int id = _site.AddArticle(_site.AddColumn("Games", "games"), "Gold medal");
            // The special is posted as "H", its ID, then "Z", the same value format the topic box
            // offers (checked further down).
            Modify(id, "Gold medal", "<p>Won</p>", "H" + sp + "Z");
            string published = _site.Read("/special/olympics/index.html");
            Assert.Contains("<h1>Olympics</h1>", published);
            Assert.Contains(">Gold medal</a>", published);

            // The directory stays "olympics" while the name changes, so the published folder
            // deleted later is the same one.
            string modified = _site.Host.Call("/admin/Info/SpecialModify.aspx", "SpecialID=" + sp + "&Page=1", "SpecialTemplate=/Template/special.html", Site.Admin, a => Pages.Click(Pages.Open<admin_Info_SpecialModify>(
                "SpecialName", new TextBox { Text = "Olympic Games" }, "SpecialDir", new TextBox { Text = "olympics" }, "Label1", new Label(), "Label2", new Label(),
                "Readme", new FCKeditor(), "FileUpload1", new FileUpload(), "OldSpecialPic", new Label(), "Keywords", new TextBox(), "Description", new TextBox()))).Body;
            Assert.Contains("专题修改\"操作成功", modified);

            // SpecialShow?IsLocked=0&SpecialID=sp stores the flag: the list marks it ended and articles can no longer choose it
            string list = _site.Host.Call("/admin/Info/SpecialShow.aspx", "", null, Site.Admin, a => renveNia_Info.SpecialList(1)).Body;
            Assert.Contains("Olympic Games</a></td>", list);
            // While open, the list offers a link that would set IsLocked=0 for this special.
            Assert.Contains("&SpecialID=" + sp + "&IsLocked=0", list);
            Q("update [renveNia_Special] set [IsLocked]=0 where [SpecialID]=" + sp);
            // Both outputs are joined with "|" so one response body carries the list and the
            // article topic box.
            list = _site.Host.Call("/admin/Info/SpecialShow.aspx", "", null, Site.Admin, a => renveNia_Info.SpecialList(1) + "|" + renveNia_Info.SpecialBox("")).Body;
            Assert.Contains("结束</font>&nbsp;Olympic Games", list);
            // Once ended, the special's value no longer appears in the topic box, so articles
            // cannot choose it.
            Assert.DoesNotContain("value=\"H" + sp + "Z\"", list);

            // SpecialShow's delete button: the row and its published folder go
            _site.Host.Call("/admin/Info/SpecialShow.aspx", "", "SpecialID=" + sp, Site.Admin, a => Pages.Click(Pages.Open<admin_Info_SpecialShow>()));
            Assert.Equal("0", Q("select count(*) from [renveNia_Special] where [SpecialID]=" + sp));
            Assert.False(Directory.Exists(Path.Combine(_site.Root, "special", "olympics")));
        }

        [Fact]
        public void SpecialPictures_OnlyImages_OldKeptUntilTheModifyGoesThrough()
        {
            string dir = Path.Combine(_site.Root, "UploadFile", "SpecialFile"), form = "SpecialTemplate=/Template/special.html";
            // The directory is the lower-cased name and the form body is given whole, so a call
            // can post plain fields or an upload.
            Func<string, string, string> add = (name, body) => _site.Host.Call("/admin/Info/SpecialAdd.aspx", "", body, Site.Admin, a => Pages.Click(Pages.Open<admin_Info_SpecialAdd>(
                "SpecialName", new TextBox { Text = a[0] }, "SpecialDir", new TextBox { Text = a[0].ToLower() }, "Label1", new Label(), "Label2", new Label(),
                "Readme", new FCKeditor(), "FileUpload1", new FileUpload(), "Keywords", new TextBox(), "Description", new TextBox())), name).Body;
            // A script picture stops SpecialAdd before a row is inserted.
            Assert.Contains("专题图片只能是", add("Shell", Site.Upload(form, "FileUpload1", "shell.aspx", "x")));
            Assert.Equal("0", Q("select count(*) from [renveNia_Special] where [SpecialName]='Shell'"));
            // Two plain specials are added; "Fairs" exists only to make a duplicate name for the
            // modify below.
            add("Expo", form);
            add("Fairs", form);
            string sp = Q("select [SpecialID] from [renveNia_Special] where [SpecialDir]='expo'");
            File.WriteAllText(Path.Combine(dir, "old.png"), "PNG");
            Q("update [renveNia_Special] set [SpecialPic]='/UploadFile/SpecialFile/old.png' where [SpecialID]=" + sp);
            int files = Directory.GetFiles(dir).Length;
            // SpecialModify (SpecialID=sp) with a file posted as its picture: Label1's text, then the page's output
            Func<string, string, string> modify = (name, file) => _site.Host.Call("/admin/Info/SpecialModify.aspx", "SpecialID=" + sp + "&Page=1", Site.Upload(form, "FileUpload1", file, "PNG"), Site.Admin, a =>
            {
                var label = new Label();
                Pages.Click(Pages.Open<admin_Info_SpecialModify>("SpecialName", new TextBox { Text = a[0] }, "SpecialDir", new TextBox { Text = "expo" }, "Label1", label, "Label2", new Label(),
                    "Readme", new FCKeditor(), "FileUpload1", new FileUpload(), "OldSpecialPic", new Label { Text = "/UploadFile/SpecialFile/old.png" }, "Keywords", new TextBox(), "Description", new TextBox()));
                return label.Text;
            }, name, file).Body;

            Assert.Contains("专题图片只能是", modify("Expo", "shell.aspx"));
            // "Fairs" belongs to another special, so the rename is refused even though the .png
            // upload itself is allowed.
            Assert.StartsWith("专题名称重复", modify("Fairs", "new.png"));
            Assert.Equal(files, Directory.GetFiles(dir).Length);
            Assert.Equal("/UploadFile/SpecialFile/old.png", Q("select [SpecialPic] from [renveNia_Special] where [SpecialID]=" + sp));
            Assert.True(File.Exists(Path.Combine(dir, "old.png")));

            Assert.Contains("专题修改\"操作成功", modify("Expo", "new.png"));
            string pic = Q("select [SpecialPic] from [renveNia_Special] where [SpecialID]=" + sp);
            // On success the new .png is stored and exists, and the old picture file has been
            // removed.
            Assert.True(pic.EndsWith(".png") && _site.Exists(pic) && !File.Exists(Path.Combine(dir, "old.png")), pic);
        }

        /// <summary>
        /// Returns Label1's text, where LabelAdd writes its success or refusal message.
        /// </summary>
        private string AddLabel(string name, string content)
        {
            return _site.Host.Call("/admin/Info/LabelAdd.aspx", "", "", Site.Admin, a =>
            {
                var label = new Label();
                Pages.Click(Pages.Open<admin_Info_LabelAdd>("LabelName", new TextBox { Text = a[0] }, "LabelContent", new TextBox { Text = a[1] }, "Label1", label));
                return label.Text;
            }, name, content).Body;
        }

        /// <summary>
        /// Same as AddLabel but against LabelModify with the label's ID in the query.
        /// </summary>
        private string ModifyLabel(string id, string name, string content)
        {
            return _site.Host.Call("/admin/Info/LabelModify.aspx", "LabelID=" + id, "", Site.Admin, a =>
            {
                var label = new Label();
                Pages.Click(Pages.Open<admin_Info_LabelModify>("LabelName", new TextBox { Text = a[0] }, "LabelContent", new TextBox { Text = a[1] }, "Label1", label));
                return label.Text;
            }, name, content).Body;
        }

        private string LabelId(string name) { return Q("select [LabelID] from [renveNia_Label] where [LabelName]='" + name + "'"); }

        [Fact]
        public void Labels_AddListModifyDelete_ContentReplacesTagInPublishedPage()
        {
            // The content contains an apostrophe, which must reach the published page as is.
            Assert.Contains("添加标签\"操作成功", AddLabel("phone", "Tom's shop: 555"));
            string id = LabelId("phone");
            string list = _site.Host.Call("/admin/Info/LabelShow.aspx", "", null, Site.Admin, a => renveNia_Info.LabelList(1)).Body;
            // The list shows the tag form {custom:name} that templates use.
            Assert.Contains("{custom:phone}", list);
            Assert.Contains("LabelModify.aspx?LabelID=" + id, list);

            // a template using {custom:phone}, then the home page published from it
            string template = Path.Combine(_site.Root, "Template", "index.html");
            // The home template is edited in place and the change stays in the shared site for
            // later tests.
            File.WriteAllText(template, File.ReadAllText(template).Replace("</body>", "<p id=\"phone\">{custom:phone}</p></body>"));
            // Publishes the home page through IndexUpdate with no admin user passed, then reads
            // the result back from disk.
            Func<string> home = () => { _site.Host.Call("/common/IndexUpdate.aspx", "", null, null, a => { renveNia_Html.HtmlIndex(); return ""; }); return _site.Read("/index.html"); };
            Assert.Contains("<p id=\"phone\">Tom's shop: 555</p>", home());

            Assert.Contains("修改标签\"操作成功", ModifyLabel(id, "phone", "Call 556"));
            // After the modify, republishing puts the new content where the tag was.
            Assert.Contains("<p id=\"phone\">Call 556</p>", home());

            // LabelShow's delete button
            _site.Host.Call("/admin/Info/LabelShow.aspx", "", "LabelID=" + id, Site.Admin, a => Pages.Click(Pages.Open<admin_Info_LabelShow>()));
            Assert.Equal("0", Q("select count(*) from [renveNia_Label] where [LabelID]=" + id));
        }

        [Fact]
        public void Labels_DuplicateNameRefused()
        {
            AddLabel("fax", "1");
            AddLabel("mail", "2");
            Assert.Contains("已经存在标签名称", AddLabel("fax", "3"));
            Assert.Equal("1", Q("select count(*) from [renveNia_Label] where [LabelName]='fax'"));

            string mail = LabelId("mail");
            // Renaming "mail" to the existing "fax" is refused, and the row keeps both its old
            // name and content.
            Assert.Contains("已经存在标签名称", ModifyLabel(mail, "fax", "4"));
            Assert.Equal("mail|2", Q("select [LabelName] from [renveNia_Label] where [LabelID]=" + mail) + "|" + Q("select [LabelContent] from [renveNia_Label] where [LabelID]=" + mail));
            // keeping its own name is not a duplicate
            Assert.Contains("操作成功", ModifyLabel(mail, "mail", "5"));
            Assert.Equal("5", Q("select [LabelContent] from [renveNia_Label] where [LabelID]=" + mail));
        }
    }
}
