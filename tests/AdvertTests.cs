/*
 * xUnit tests that drive the advert admin pages through a shared Site fixture and then check both
 * the database rows and the generated board scripts. The helpers add boards and adverts through
 * the pages' own click handlers. Show replays AdvertShow's lock, delete and move actions, each
 * followed by a script rebuild. The tests cover the board and advert life cycle, the three script
 * forms with locked adverts left out, moves at either end of the list, refused non-picture uploads
 * and deleting several boards at once. xUnit gives the whole class one fixture instance, and ids
 * are looked up by name, so each test uses names of its own.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using Xunit;

namespace renveNia.CMS.Tests
{
    // Advert boards and adverts, begun behind the trial check; each change rewrites /renvenia_adv/<ShowType>/<BoardID>.js.
    public class AdvertTests : IClassFixture<Site>
    {
        /// <summary>
        /// One instance is shared by every test in this class, so rows and scripts left by one test
        /// stay visible to the others.
        /// </summary>
        private readonly Site _site;
        public AdvertTests(Site site) { _site = site; }

        // BoardAdd's Button1_Click.
        private int AddBoard(string name, int type, int width = 120, int height = 90)
        {
            // The four trailing values (name, type, width, height) are read in the lambda by
            // position. The list holds one item, so that item's value is the selected ShowType.
            _site.Host.Call("/admin/Advert/BoardAdd.aspx", "", "", Site.Admin, a => Pages.Click(Pages.Open<admin_Advert_BoardAdd>(
                "ShowType", new DropDownList { Items = { a[1] } }, "BoardName", new TextBox { Text = a[0] },
                "BoardWidth", new TextBox { Text = a[2] }, "BoardHeigh", new TextBox { Text = a[3] })), name, type.ToString(), width.ToString(), height.ToString());
            // The lookup goes by name, so board names must not repeat across tests.
            return int.Parse(_site.Scalar("select [BoardID] from [renveNia_AdvBoard] where [BoardName]='" + name + "'"));
        }

        // AdvertAdd?BoardID=..: its Button1_Click, no picture uploaded.
        private int AddAdvert(int board, string name, string url)
        {
            // An empty FileUpload has no file, so the advert is stored with an empty picture path.
            _site.Host.Call("/admin/Advert/AdvertAdd.aspx", "BoardID=" + board, "", Site.Admin, a => Pages.Click(Pages.Open<admin_Advert_AdvertAdd>(
                "AdvertName", new TextBox { Text = a[0] }, "NavigateUrl", new TextBox { Text = a[1] }, "FileUpload1", new FileUpload())), name, url);
            // The lookup goes by name, so advert names must not repeat across tests.
            return int.Parse(_site.Scalar("select [AdvertID] from [renveNia_Advert] where [AdvertName]='" + name + "'"));
        }

        // AdvertShow?BoardID=..&..: what its Page_Load does after the check; returns the list it shows, or what it wrote before it ended.
        private Reply Show(string query)
        {
            // The list is built before any action runs, so it shows the state before the change.
            // Each action then rebuilds the board's script.
            return _site.Host.Call("/admin/Advert/AdvertShow.aspx", query, null, Site.Admin, a =>
            {
                var q = HttpContext.Current.Request;
                int board = renveNia_Function.RequestIsNumber("BoardID");
                string list = renveNia_Advert.AdvertList(board);
                if (q["IsLocked"] != null)
                {
                    // Convert.ToInt32 on AdvertID makes the in (...) hold exactly one number.
                    renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "update [renveNia_Advert] set [IsLocked]=" + Convert.ToInt32(q["IsLocked"]) + " where [AdvertID] in (" + Convert.ToInt32(q["AdvertID"]) + ")", null);
                    renveNia_Advert.renvenia_Adv(board);
                }
                if (q["delID"] != null)
                {
                    renveNia_Advert.AdvertDel(Convert.ToInt32(q["delID"]));
                    renveNia_Advert.renvenia_Adv(board);
                }
                if (q["SortStatus"] != null)
                {
                    renveNia_Advert.AdvertSort(Convert.ToInt32(q["AdvertID"]), Convert.ToInt32(q["SortStatus"]));
                    renveNia_Advert.renvenia_Adv(board);
                }
                return list;
            });
        }

        /// <summary>
        /// Boards' scripts live under their show type, then their BoardID.
        /// </summary>
        private string Script(int type, int board) { return _site.Read("/renvenia_adv/" + type + "/" + board + ".js"); }

        [Fact]
        public void Boards_AddListModifyDelete()
        {
            int b = AddBoard("Top banner", 1, 468, 60);
            // A board with no adverts gets an empty script.
            Assert.Equal("document.write('')", Script(1, b));
            string list = _site.Host.Call("/admin/Advert/BoardShow.aspx", "", null, Site.Admin, a => renveNia_Advert.BoardList(1)).Body;
            Assert.Contains("Top banner", list);
            // The list points at the script through a relative src, so the path must match
            // Script's layout.
            Assert.Contains("src=\"renvenia_adv/1/" + b + ".js\"", list);
            Assert.Contains("468&nbsp;×&nbsp;60", list);
            Assert.Contains("AdvertShow.aspx?BoardID=" + b, list);

            // Gives the board an advert, so that the resize at 893 has a script that shows the
            // size.
            AddAdvert(b, "Banner ad", "http://banner.example/");
            Reply r = _site.Host.Call("/admin/Advert/BoardModify.aspx", "BoardID=" + b, "", Site.Admin, a => Pages.Click(Pages.Open<admin_Advert_BoardModify>(
                "ShowType", new DropDownList { Items = { "1" } }, "BoardName", new TextBox { Text = "Wide banner" },
                "BoardWidth", new TextBox { Text = "728" }, "BoardHeigh", new TextBox { Text = "90" })));
            Assert.Contains("修改广告位成功", r.Body);
            Assert.Equal("Wide banner", _site.Scalar("select [BoardName] from [renveNia_AdvBoard] where [BoardID]=" + b));
            // Modify rebuilds the script with the new 728 by 90 size.
            Assert.Contains("width=\"728\" height=\"90\"", Script(1, b));

            // BoardShow?delID=..: the board, its adverts and its script go
            _site.Host.Call("/admin/Advert/BoardShow.aspx", "delID=" + b, null, Site.Admin, a => { renveNia_Advert.BoardDel(HttpContext.Current.Request["delID"]); return ""; });
            // Deleting a board also removes its adverts and its script file.
            Assert.Equal("0", _site.Scalar("select count(*) from [renveNia_AdvBoard] where [BoardID]=" + b));
            Assert.Equal("0", _site.Scalar("select count(*) from [renveNia_Advert] where [BoardID]=" + b));
            Assert.False(_site.Exists("/renvenia_adv/1/" + b + ".js"));
        }

        [Fact]
        public void Adverts_AddListModifyLockDelete()
        {
            int b = AddBoard("Side box", 2);
            int ad = AddAdvert(b, "Shoes", "http://shoes.example/");
            // No picture was uploaded, so the img src is empty and the name serves as alt.
            Assert.Contains("<a href=\"http://shoes.example/\" target=\"_blank\"><img src=\"\" alt=\"Shoes\"", Script(2, b));
            string list = Show("BoardID=" + b).Body;
            Assert.Contains("Shoes", list);
            Assert.Contains("AdvertModify.aspx?AdvertID=" + ad, list);
            Assert.Contains("name=\"AdvertID\" type=\"checkbox\" id=\"AdvertID\" value=\"" + ad + "\"", list);

            Reply r = _site.Host.Call("/admin/Advert/AdvertModify.aspx", "AdvertID=" + ad, "", Site.Admin, a => Pages.Click(Pages.Open<admin_Advert_AdvertModify>(
                "AdvertName", new TextBox { Text = "Boots" }, "NavigateUrl", new TextBox { Text = "http://boots.example/" },
                "OldAdvertPic", new Label(), "FileUpload1", new FileUpload())));
            Assert.Contains("AdvertShow.aspx?BoardID=" + b, r.Body);
            Assert.Contains("http://boots.example/", Script(2, b));
            // Checks that the old lowercase URL is gone from the script after the modify.
            Assert.DoesNotContain("shoes", Script(2, b));

            Show("BoardID=" + b + "&AdvertID=" + ad + "&IsLocked=1");
            Assert.Equal("1", _site.Scalar("select [IsLocked] from [renveNia_Advert] where [AdvertID]=" + ad));
            // The locked row's list link offers the reverse action.
            Assert.Contains("&IsLocked=0", Show("BoardID=" + b).Body);
            // A locked advert is left out of the script.
            Assert.DoesNotContain("boots", Script(2, b));

            Show("BoardID=" + b + "&AdvertID=" + ad + "&IsLocked=0");
            Assert.Contains("boots", Script(2, b));
            Show("BoardID=" + b + "&delID=" + ad);
            Assert.Equal("0", _site.Scalar("select count(*) from [renveNia_Advert] where [AdvertID]=" + ad));
            // The count drops to 0 once the only advert is deleted.
            Assert.Contains("renveniaAdv_Num = 0;", Script(2, b));
        }

        [Fact]
        public void AdvertScript_EachShowTypeWritesItsOwnForm_LeavingOutLockedAdverts()
        {
            // Index 0 is left unused, so boards[t] belongs to show type t.
            var boards = new int[4];
            for (int t = 1; t <= 3; t++)
            {
                boards[t] = AddBoard("Kind " + t, t);
                int held = AddAdvert(boards[t], "Held " + t, "http://held.example/" + t);
                AddAdvert(boards[t], "Live " + t, "http://live.example/" + t);
                // Locks the first advert of each board, leaving only the Live one in its script.
                Show("BoardID=" + boards[t] + "&AdvertID=" + held + "&IsLocked=1");
            }
            string one = Script(1, boards[1]), two = Script(2, boards[2]), three = Script(3, boards[3]);
            // Type 1 writes one document.write of the unlocked advert at the default 120 by 90
            // size.
            Assert.Equal("document.write('<a href=\"http://live.example/1\" target=\"_blank\"><img src=\"\" alt=\"Live 1\" width=\"120\" height=\"90\"  border=\"0\" /></a>')", one);
            // Type 2 fills an array from index 1, and with one live advert there is no Item[2].
            Assert.StartsWith("renveniaAdv_Item = new Array();\nrenveniaAdv_Item[1] = '<a href=\"http://live.example/2\"", two);
            Assert.Contains("renveniaAdv_Num = 1;", two);
            Assert.DoesNotContain("renveniaAdv_Item[2]", two);
            // Type 3 declares the size and the count before its items.
            Assert.StartsWith("var ihuzuadv_width=120;\nvar ihuzuadv_height=90;\nvar ihuzuadv_counts=1;\n", three);
            Assert.Contains("ihuzuadv_url1.src='http://live.example/3';", three);
            Assert.DoesNotContain("ihuzuadv_img2", three);
            // No locked advert's URL appears in any of the three forms.
            foreach (string js in new[] { one, two, three }) Assert.DoesNotContain("held", js);
        }

        [Fact]
        public void AdvertMove_SwapsWithNeighbour_AndRefusesPastEitherEnd()
        {
            int b = AddBoard("Rotation", 2);
            int first = AddAdvert(b, "Ad A", "http://a.example/");
            AddAdvert(b, "Ad B", "http://b.example/");
            int last = AddAdvert(b, "Ad C", "http://c.example/");
            // Reads the order from the script by sorting a, b and c on where each URL first
            // appears. "acb" means C now sits before B.
            Func<string> order = () => { string js = Script(2, b); return string.Join("", new[] { "a", "b", "c" }.OrderBy(x => js.IndexOf("http://" + x + ".example/"))); };

            // SortStatus 1 moves an advert up and 2 moves it down. abc with C up gives acb, and
            // then A down gives cab.
            Show("BoardID=" + b + "&AdvertID=" + last + "&SortStatus=1");
            Assert.Equal("acb", order());
            Show("BoardID=" + b + "&AdvertID=" + first + "&SortStatus=2");
            Assert.Equal("cab", order());

            int top = int.Parse(_site.Scalar("select top 1 [AdvertID] from [renveNia_Advert] where [BoardID]=" + b + " order by [OrderID]"));
            int bottom = int.Parse(_site.Scalar("select top 1 [AdvertID] from [renveNia_Advert] where [BoardID]=" + b + " order by [OrderID] DESC"));
            // Moving the top advert up or the bottom one down is refused with a message and leaves
            // the order as it was.
            Assert.Contains("此广告已在最前面，无法移动", Show("BoardID=" + b + "&AdvertID=" + top + "&SortStatus=1").Body);
            Assert.Contains("此广告已在最后面，无法移动", Show("BoardID=" + b + "&AdvertID=" + bottom + "&SortStatus=2").Body);
            Assert.Equal("cab", order());
            // Swaps keep three distinct OrderIDs, so no two adverts share a place.
            Assert.Equal("3", _site.Scalar("select count(distinct [OrderID]) from [renveNia_Advert] where [BoardID]=" + b));
        }

        [Fact]
        public void AdvertPicture_OfAnotherType_IsRefusedBeforeAnyChange()
        {
            int b = AddBoard("Pictures only", 1);
            int ad = AddAdvert(b, "Plain ad", "http://plain.example/");
            // The file carries an .aspx name, which is not among the picture types.
            string shell = Site.Upload("", "FileUpload1", "shell.aspx", "content");
            Reply r = _site.Host.Call("/admin/Advert/AdvertAdd.aspx", "BoardID=" + b, shell, Site.Admin, a => Pages.Click(Pages.Open<admin_Advert_AdvertAdd>(
                "AdvertName", new TextBox { Text = "Shell ad" }, "NavigateUrl", new TextBox(), "FileUpload1", new FileUpload())));
            Assert.DoesNotContain("广告添加成功", r.Body);
            r = _site.Host.Call("/admin/Advert/AdvertModify.aspx", "AdvertID=" + ad, shell, Site.Admin, a => Pages.Click(Pages.Open<admin_Advert_AdvertModify>(
                "AdvertName", new TextBox { Text = "Shell ad" }, "NavigateUrl", new TextBox(), "OldAdvertPic", new Label(), "FileUpload1", new FileUpload())));
            Assert.DoesNotContain("广告修改成功", r.Body);
            Assert.Equal("0", _site.Scalar("select count(*) from [renveNia_Advert] where [AdvertName]='Shell ad'"));
            // No .aspx file is left in the advert upload folder either.
            Assert.Empty(System.IO.Directory.GetFiles(System.IO.Path.Combine(_site.Root, "UploadFile", "AdvFile"), "*.aspx"));
        }

        [Fact]
        public void BoardDelete_OfSeveralCheckedBoards_RemovesEachScript()
        {
            int one = AddBoard("Checked one", 1), three = AddBoard("Checked three", 3);
            AddAdvert(one, "Ad one", "http://one.example/");
            AddAdvert(three, "Ad three", "http://three.example/");
            // Both ids are posted under the same BoardID name, the way ticked checkboxes arrive.
            Reply r = _site.Host.Call("/admin/Advert/BoardShow.aspx", "", "BoardID=" + one + "&BoardID=" + three, Site.Admin, a => Pages.Click(Pages.Open<admin_Advert_BoardShow>()));
            // Success answers with a redirect to the list.
            Assert.Contains("BoardShow.aspx", r.Location);
            Assert.Equal("0", _site.Scalar("select count(*) from [renveNia_AdvBoard] where [BoardID] in (" + one + "," + three + ")"));
            Assert.Equal("0", _site.Scalar("select count(*) from [renveNia_Advert] where [BoardID] in (" + one + "," + three + ")"));
            Assert.False(_site.Exists("/renvenia_adv/1/" + one + ".js"));
            Assert.False(_site.Exists("/renvenia_adv/3/" + three + ".js"));
        }
    }
}
