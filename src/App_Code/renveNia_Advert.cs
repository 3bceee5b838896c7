/*
 * Builds the admin HTML for advert boards and their adverts, deletes and reorders them, and writes
 * the per-board JavaScript files that pages include to show adverts. Most methods query the board
 * table [renveNia_AdvBoard] and the advert table [renveNia_Advert] through renveNia_SQLHelper,
 * using SQL text built by concatenation. When they catch an exception, they write a short code
 * such as Adv_A02 with the message and end the response. renvenia_Adv reads a board's ShowType and
 * picks one of three script builders, and JsCreate saves the result to
 * /renvenia_adv/{ShowType}/{BoardID}.js, the same path BoardList shows as embed code and BoardDel
 * deletes. Because each script is a snapshot of the tables at generation time, order or lock
 * changes reach the public output only when renvenia_Adv runs again for that board.
 */
using System;
using System.Data;
using System.Web;
using System.Data.SqlClient;

namespace renveNia.CMS
{
    /// <summary>
    /// All members are static and no fields are kept, so nothing carries over between calls; each
    /// call reads what it needs from the two tables.
    /// </summary>
    public class renveNia_Advert
    {
        #region 返回广告类型
        /// <summary>
        /// Maps a 1-based ShowType to its label in the pipe-separated list, so 1 gives the first
        /// entry and 9 the ninth. A value of 0, a negative value or one above 9 indexes outside the
        /// split array, which throws and ends the response with Adv_A01 instead of returning.
        /// </summary>
        public static string ShowTypeName(int mShowType)
        {
            string strShowType = "固定图片|层叠显示|交替更新|unknown|unknown|unknown|unknown|unknown|自定义广告";
            string strShowTypeName = "";
            try
            {
                // Shifts to a 0-based index; for example, ShowType 3 becomes index 2, the third
                // label.
                mShowType = mShowType - 1;
                strShowTypeName = strShowType.Split('|')[mShowType].ToString();
            }
            catch (Exception err)
            {
                HttpContext.Current.Response.Write("Adv_A01" + "<br/>" + err.Message);
                HttpContext.Current.Response.End();
            }
            return strShowTypeName;
        }
        #endregion

        #region 收到广告列表
        /// <summary>
        /// Renders one page of boards, 15 per page, as an HTML table with a checkbox, name, embed
        /// code, size, type label and action links, followed by a selection bar and the pager.
        /// currentPage is 1-based and goes into both the SQL and the delete link as given.
        /// </summary>
        public static string BoardList(int currentPage)
        {
            string strAdvertList = "";
            int Page_size = 15;
            // PageCount rounds the row count up: 31 boards give (31 + 14) / 15 = 3 pages, 30 give
            // 44 / 15 = 2, and 0 give 0. The page query takes 15 rows after skipping the lowest 15
            // × (currentPage − 1) BoardIDs, so page 1 skips none through TOP 0 and page 3 starts
            // after the 30th BoardID.
            try
            {
                //取出总行数
                int PageCount = ((int)(renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString,
                    CommandType.Text, "SELECT count(*) FROM [renveNia_AdvBoard]")) +
                    Page_size - 1) / Page_size;
                //这句就解决了记录集的分页问题，当然还可以加入排序字段
                string sql = "SELECT TOP " + Page_size +
                    " * FROM [renveNia_AdvBoard] WHERE [BoardID] " +
                    "NOT IN (SELECT TOP " + Page_size * (currentPage - 1) + " [BoardID] " +
                    "FROM [renveNia_AdvBoard] ORDER BY [BoardID]) " +
                    "ORDER BY  [BoardID]";
                //执行读出记录函数
                strAdvertList = strAdvertList + "<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\" id=\"GridView1\" style=\"width:100%;\">";
                strAdvertList = strAdvertList + "<tr onmouseover=\"bgColor='#e8eaeb';\" onmouseout=\"bgColor='#FFFFFF';\" >";
                // The header checkbox calls selectAll. Each row checkbox is named BoardID, so
                // ticked values post as one comma-joined form value, the shape SafeIdList parses
                // for BoardDel.
                strAdvertList = strAdvertList + "<td class=\"t_title\" width=\"30\"><input  type=\"checkbox\" onClick=\"javascript:selectAll(this);\" title=\"选择/不选&nbsp;&nbsp;本页所有广告位\"></td>";
                strAdvertList = strAdvertList + "<td class=\"t_title\" >名称</td>";
                strAdvertList = strAdvertList + "<td class=\"t_title\" >调用代码</td>";
                strAdvertList = strAdvertList + "<td class=\"t_title\" >尺寸</td>";
                strAdvertList = strAdvertList + "<td class=\"t_title\" >类型</td>";
                strAdvertList = strAdvertList + "<td class=\"t_title\" >操作</td>";
                strAdvertList = strAdvertList + "</tr>";
                // Rows come back in BoardID order, the same order the NOT IN subquery uses to skip
                // earlier pages; the two must sort alike or pages would overlap.
                SqlDataReader RcdSet =
                    renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString,
                    CommandType.Text, sql);
                while (RcdSet.Read())
                {
                    strAdvertList = strAdvertList + "<tr onmouseover=\"bgColor='#fbf9d0';\" onmouseout=\"bgColor='#FFFFFF';\"  style=\"cursor:pointer;\">\n";
                    strAdvertList = strAdvertList + "<td class=\"t_row\"><input name=\"BoardID\" type=\"checkbox\" id=\"BoardID\" value=\"" + RcdSet["BoardID"].ToString() + "\" onClick=\"javascript:chkRow(this);\" title=\"选择/不选\"></td>\n";
                    strAdvertList = strAdvertList + "<td class=\"t_row\">" + renveNia_Function.OutputText(RcdSet["BoardName"].ToString()) + "</td>\n";
                    // The embed code is escaped with &lt; and &gt; so the browser shows the script
                    // tag as text instead of running it. Its path is the one renvenia_Adv writes
                    // for this board.
                    strAdvertList = strAdvertList + "<td class=\"t_row\">&lt;script type=\"text/javascript\" src=\"renvenia_adv/" + RcdSet["ShowType"].ToString() + "/" + RcdSet["BoardID"].ToString() + ".js\"&gt;&lt;/script&gt;</td>\n";
                    strAdvertList = strAdvertList + "<td class=\"t_row\">" + RcdSet["BoardWidth"].ToString() + "&nbsp;×&nbsp;" + RcdSet["BoardHeigh"].ToString() + "</td>\n";
                    // ShowType is passed through ShowTypeName, so a stored value outside 1–9 ends
                    // the response at this row.
                    strAdvertList = strAdvertList + "<td class=\"t_row\">" + ShowTypeName(Convert.ToInt32(RcdSet["ShowType"].ToString())) + "</td>\n";
                    strAdvertList = strAdvertList + "<td class=\"t_row\" >";
                    // Delete re-posts the page form with the current page and this board's ID in
                    // the query string, so the list comes back on the same page.
                    strAdvertList = strAdvertList + "[<a href=\"javascript:tGoto();\" onClick=\"javascript:document.forms[0].action='?Page=" + currentPage + "&delID=" + RcdSet["BoardID"].ToString() + "';document.forms[0].submit();return false;\" >删除</a>]&nbsp;&nbsp;&nbsp;&nbsp;";
                    strAdvertList = strAdvertList + "[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('BoardModify.aspx?BoardID=" + RcdSet["BoardID"].ToString() + "');return false;\" >修改</a>]&nbsp;&nbsp;&nbsp;&nbsp;";
                    // ShowType 9 boards get no advert-list link; the other types lead to
                    // AdvertShow.aspx, the page AdvertSort also redirects back to.
                    if (Convert.ToInt32(RcdSet["ShowType"].ToString()) != 9)
                    {
                        strAdvertList = strAdvertList + "[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('AdvertShow.aspx?BoardID=" + RcdSet["BoardID"].ToString() + "');return false;\" >广告</a>]";
                    }
                    strAdvertList = strAdvertList + "</td>\n";
                    strAdvertList = strAdvertList + "</tr>\n";
                }
                //关闭对象释放资源
                RcdSet.Close();
                // The reader is finished with before the pager is built, and the pager needs only
                // PageCount and currentPage.
                RcdSet.Dispose();
                //分页代码 
                strAdvertList += "<tr>\n";
                strAdvertList = strAdvertList + "<td colspan=\"5\" class=\"t_choose\" >\n";
                strAdvertList = strAdvertList + "<table width=\"100%\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\">\n";
                strAdvertList = strAdvertList + "<tr>\n";
                strAdvertList = strAdvertList + "<td>&nbsp;&nbsp;&nbsp;选择：&nbsp;<a href=\"javascript:selectAll1()\" >全选</a>&nbsp;&nbsp;<a href=\"javascript:selectAll2()\" >无</a>&nbsp;&nbsp;<a href=\"javascript:selectAll3()\" >反选</a></td>\n";
                // PageShow receives the base URL "?", the page total and the current page.
                strAdvertList = strAdvertList + "<td  align=\"right\">" + renveNia_Function.PageShow("?", PageCount, currentPage) + "&nbsp;&nbsp;&nbsp;&nbsp;</td>\n";
                strAdvertList = strAdvertList + "</tr>\n";
                strAdvertList = strAdvertList + "</table>\n";
                strAdvertList = strAdvertList + "</td>\n";
                strAdvertList = strAdvertList + "</tr>\n";
                strAdvertList = strAdvertList + "</table>\n";
            }
            catch (Exception err)
            {
                HttpContext.Current.Response.Write("Adv_A02" + "<br/>" + err.Message);
                HttpContext.Current.Response.End();
            }
            return strAdvertList;
        }
        #endregion

        #region 广告位删除
        /// <summary>
        /// Deletes one or more boards and everything under them, given a comma-separated ID list.
        /// The order matters: advert picture files go while their rows still hold the paths, then
        /// the adverts, then each board's script file while the board row still gives its ShowType
        /// folder, and the boards last.
        /// </summary>
        public static void BoardDel(string AmBoardID)
        {
            try
            {
                // The list is reduced to plain integers before it is placed inside the IN clauses;
                // for example, "3, x,5" becomes "3,5".
                AmBoardID = SafeIdList(AmBoardID);
                string strSql = "select * from [renveNia_Advert] where [BoardID]  in (" + AmBoardID + ")";
                SqlDataReader RcdSet =
                    renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString,
                    CommandType.Text, strSql);
                //查找这广告位下的所有广告到这广告位下点击广告，检查所有广告文件
                while (RcdSet.Read())
                {
                    // FileDelete receives the stored AdvertPic value as-is.
                    renveNia_Function.FileDelete(RcdSet["AdvertPic"].ToString());
                }
                //关闭对象释放资源
                RcdSet.Close();
                RcdSet.Dispose();
                //删除广告
                strSql = "delete from [renveNia_Advert] where [BoardID] in (" + AmBoardID + ")";
                // This runs only after the reader above is closed, so advert rows disappear only
                // once their files have been handled.
                renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString,
                    CommandType.Text, strSql);
                //删除文件刷新JS文件
                strSql = "select * from [renveNia_AdvBoard] where [BoardID] in (" + AmBoardID + ")";
                RcdSet =
                    renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString,
                    CommandType.Text, strSql);
                while (RcdSet.Read())
                {
                    // Builds the same path as JsCreate's dirHtml plus fileHtml for this board, so
                    // the generated script is removed along with the board.
                    renveNia_Function.FileDelete("/renvenia_adv/" + RcdSet["ShowType"].ToString() + "/" + RcdSet["BoardID"].ToString() + ".js");
                }
                //关闭对象释放资源
                RcdSet.Close();
                RcdSet.Dispose();
                //删除广告位
                strSql = "delete from [renveNia_AdvBoard] where [BoardID] in (" + AmBoardID + ")";
                // Boards are deleted last because the step above needed their ShowType to find the
                // script files.
                renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString,
                    CommandType.Text, strSql);
            }
            catch (Exception err)
            {
                HttpContext.Current.Response.Write("Adv_A03" + "<br/>" + err.Message);
                HttpContext.Current.Response.End();
            }
        }

        /// <summary>
        /// Keeps only the parts that parse as Int32 after trimming and rejoins them with commas and
        /// no spaces, so " 3, x ,05,7" gives "3,5,7" and out-of-range numbers are dropped. Null, or
        /// a list with no valid numbers, returns an empty string, which leaves BoardDel's IN ()
        /// clauses empty and sends it to its catch.
        /// </summary>
        private static string SafeIdList(string idList)
        {
            string result = "";
            if (idList == null)
            {
                return result;
            }
            foreach (string part in idList.Split(','))
            {
                int id;
                if (int.TryParse(part.Trim(), out id))
                {
                    // A separator is added only before the second and later IDs, so no leading
                    // comma appears.
                    result = result + (result.Length > 0 ? "," : "") + id;
                }
            }
            return result;
        }
        #endregion

        #region 收到广告列表
        /// <summary>
        /// Renders every advert of one board, with no paging, in the order the public scripts use
        /// (OrderID, then AdvertID). Each row gets links to move up, move down, delete, edit and
        /// toggle the lock.
        /// </summary>
        public static string AdvertList(int mBoardID)
        {
            string strAdvertList = "";
            try
            {
                string sql = "select * from [renveNia_Advert] where [BoardID]=" + mBoardID +
                    "  order by  [OrderID],[AdvertID]";
                strAdvertList = strAdvertList + "<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\" id=\"GridView1\" style=\"width:100%;\">";
                strAdvertList = strAdvertList + "<tr onmouseover=\"bgColor='#e8eaeb';\" onmouseout=\"bgColor='#FFFFFF';\" >";
                strAdvertList = strAdvertList + "<td class=\"t_title\" width=\"30\"><input  type=\"checkbox\" onClick=\"javascript:selectAll(this);\" title=\"选择/不选&nbsp;&nbsp;本页所有广告位\"></td>";
                strAdvertList = strAdvertList + "<td class=\"t_title\" >状态</td>";
                strAdvertList = strAdvertList + "<td class=\"t_title\" >名称</td>";
                strAdvertList = strAdvertList + "<td class=\"t_title\" >网址</td>";
                strAdvertList = strAdvertList + "<td class=\"t_title\" >操作</td>";
                strAdvertList = strAdvertList + "</tr>";
                SqlDataReader RcdSet =
                    renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString,
                    CommandType.Text, sql);
                while (RcdSet.Read())
                {
                    strAdvertList = strAdvertList + "<tr onmouseover=\"bgColor='#fbf9d0';\" onmouseout=\"bgColor='#FFFFFF';\"  style=\"cursor:pointer;\">\n";
                    strAdvertList = strAdvertList + "<td class=\"t_row\"><input name=\"AdvertID\" type=\"checkbox\" id=\"AdvertID\" value=\"" + RcdSet["AdvertID"].ToString() + "\" onClick=\"javascript:chkRow(this);\" title=\"选择/不选\"></td>\n";
                    // Only IsLocked = 1 shows as stopped here; the script builders include only
                    // rows with IsLocked = 0.
                    if (Convert.ToInt32(RcdSet["IsLocked"].ToString()) == 1)
                    {
                        strAdvertList = strAdvertList + "<td class=\"t_row\"><font color=\"#BB5604\">停止</font></td>\n";
                    }
                    else
                    {
                        strAdvertList = strAdvertList + "<td class=\"t_row\"><font color=\"#006600\">启用</font></td>\n";
                    }
                    strAdvertList = strAdvertList + "<td class=\"t_row\">" + renveNia_Function.OutputText(RcdSet["AdvertName"].ToString()) + "</td>\n";
                    strAdvertList = strAdvertList + "<td class=\"t_row\">" + renveNia_Function.OutputText(RcdSet["NavigateUrl"].ToString()) + "</td>\n";
                    // The move links pass SortStatus 1 for up and 2 for down, and AdvertSort
                    // treats 1 as up and any other value as down.
                    strAdvertList = strAdvertList + "<td class=\"t_row\" >";
                    //<< 这个是必须的，要不然点击事件无法执行
                    //>> 这个是必须的，要不然只能跳转下拉菜单生成的链接，无法自定义跳转链接

                    strAdvertList = strAdvertList + "[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('?BoardID=" + mBoardID + "&AdvertID=" + RcdSet["AdvertID"].ToString() + "&SortStatus=1');return false;\" >上移</a>]&nbsp;&nbsp;&nbsp;&nbsp;";
                    strAdvertList = strAdvertList + "[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('?BoardID=" + mBoardID + "&AdvertID=" + RcdSet["AdvertID"].ToString() + "&SortStatus=2');return false;\" >下移</a>]&nbsp;&nbsp;&nbsp;&nbsp;";
                    // Delete re-posts the page form with this board's ID, so the page returns to
                    // the same board's list.
                    strAdvertList = strAdvertList + "[<a href=\"javascript:tGoto();\" onClick=\"javascript:document.forms[0].action='?BoardID=" + mBoardID + "&delID=" + RcdSet["AdvertID"].ToString() + "';document.forms[0].submit();return false;\" >删除</a>]&nbsp;&nbsp;&nbsp;&nbsp;";
                    strAdvertList = strAdvertList + "[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('AdvertModify.aspx?AdvertID=" + RcdSet["AdvertID"].ToString() + "');return false;\" >修改</a>]&nbsp;&nbsp;&nbsp;&nbsp;";
                    // The toggle link asks for the opposite state: a stopped advert offers
                    // IsLocked=0 and an enabled one offers IsLocked=1.
                    if (Convert.ToInt32(RcdSet["IsLocked"].ToString()) == 1)
                    {
                        strAdvertList = strAdvertList + "[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('?BoardID=" + mBoardID + "&AdvertID=" + RcdSet["AdvertID"].ToString() + "&IsLocked=0');return false;\" >启用</a>]";
                    }
                    else
                    {
                        strAdvertList = strAdvertList + "[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('?BoardID=" + mBoardID + "&AdvertID=" + RcdSet["AdvertID"].ToString() + "&IsLocked=1');return false;\" >停止</a>]";
                    }
                    strAdvertList = strAdvertList + "</td>\n";
                    strAdvertList = strAdvertList + "</tr>\n";
                }
                //关闭对象释放资源
                RcdSet.Close();
                RcdSet.Dispose();
                strAdvertList = strAdvertList + "</table>\n";
            }
            catch (Exception err)
            {
                HttpContext.Current.Response.Write("Adv_A04" + "<br/>" + err.Message);
                HttpContext.Current.Response.End();
            }
            return strAdvertList;
        }
        #endregion

        #region 广告删除
        /// <summary>
        /// Deletes one advert. It removes the picture file, closes the gap in its board's order by
        /// moving every later advert up by one, then deletes the row. For example, removing OrderID
        /// 2 from a board holding 1, 2, 3, 4 leaves 1, 2, 3. An ID with no row reads nothing, and
        /// the final delete affects no rows.
        /// </summary>
        public static void AdvertDel(int mAdvertID)
        {
            try
            {
                //查找广告
                string strSql = "select * from [renveNia_Advert] where  [AdvertID]=" + mAdvertID;
                SqlDataReader RcdSet =
                    renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString,
                    CommandType.Text, strSql);
                while (RcdSet.Read())
                {
                    renveNia_Function.FileDelete(RcdSet["AdvertPic"].ToString());

                    // The shift is limited to the same BoardID, so other boards' orders are
                    // untouched. Both numbers are converted to int before being placed in the SQL.
                    strSql = "update [renveNia_Advert] set [OrderID]=[OrderID]-1 where [OrderID]>" +
                        Convert.ToInt32(RcdSet["OrderID"].ToString()) +
                        " and [BoardID]=" + Convert.ToInt32(RcdSet["BoardID"].ToString());
                    renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString,
                        CommandType.Text, strSql);
                }
                //关闭对象释放资源
                RcdSet.Close();
                RcdSet.Dispose();
                //删除广告
                strSql = "delete from [renveNia_Advert] where  [AdvertID]=" + mAdvertID;
                // The row is deleted only after its OrderID was used for the shift above.
                renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString,
                    CommandType.Text, strSql);
            }
            catch (Exception err)
            {
                HttpContext.Current.Response.Write("Adv_A05" + "<br/>" + err.Message);
                HttpContext.Current.Response.End();
            }
        }
        #endregion

        #region 广告排序
        /// <summary>
        /// Swaps an advert's OrderID with its nearest neighbour in the same board: mSortStatus 1
        /// moves it toward a lower OrderID (earlier) and any other value toward a higher one. When
        /// there is no neighbour, it writes a script alert, redirects to AdvertShow.aspx for the
        /// board and ends the response.
        /// </summary>
        public static void AdvertSort(int mAdvertID, int mSortStatus)
        {
            try
            {
                // Both lookups must return a value because the casts to int have no fallback; a
                // failure here goes to the outer catch as Adv_A06.
                int intOrderID = (int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString,
                    CommandType.Text, "select [OrderID] from [renveNia_Advert] where [AdvertID]=" + mAdvertID);
                int intBoardID = (int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString,
                    CommandType.Text, "select [BoardID] from [renveNia_Advert] where [AdvertID]=" + mAdvertID);

                if (mSortStatus == 1)
                {
                    //移动
                    int UpAdvertID = 0;
                    // 0 stands for no earlier neighbour: if the lookup or the cast fails, the
                    // empty catch swallows it and the value stays 0.
                    try
                    {
                        // The nearest earlier advert has the highest OrderID below the current
                        // one, hence the DESC sort with TOP 1.
                        UpAdvertID = (int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString,
                           CommandType.Text, "select top 1 [AdvertID] from [renveNia_Advert] where " +
                           "[BoardID]=" + intBoardID + " and  [OrderID]<" + intOrderID + " order by [OrderID] DESC");
                    }
                    catch
                    {
                    }

                    if (UpAdvertID != 0)
                    {
                        //更新数值
                        int UpOrderID = 0;
                        try
                        {
                            UpOrderID = (int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString,
                            CommandType.Text, "select [OrderID] from [renveNia_Advert] where [AdvertID]=" + UpAdvertID);
                        }
                        catch
                        {
                        }

                        // Two updates make the swap, using intOrderID read before either update.
                        // With the advert at OrderID 5 and its earlier neighbour at 3, the advert
                        // gets 3 and the neighbour gets 5, which also steps over any gap in the
                        // numbering.
                        renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString,
                            CommandType.Text, "update [renveNia_Advert] set [OrderID]=" +
                            UpOrderID + " where [AdvertID]=" + mAdvertID);

                        renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString,
                            CommandType.Text, "update [renveNia_Advert] set [OrderID]=" +
                            intOrderID + " where [AdvertID]=" + UpAdvertID);
                    }
                    else
                    {
                        // Reached when the advert is already first in its board. The alert is
                        // followed by a redirect back to that board's advert list.
                        HttpContext.Current.Response.Write("<script type=\"text/javascript\">alert(\"此广告已在最前面，无法移动\");window.location.href=\"AdvertShow.aspx?BoardID=" + intBoardID + "\";</script>");
                        HttpContext.Current.Response.End();
                    }
                }
                else
                {
                    //移动
                    int DownAdvertID = 0;
                    try
                    {
                        // The nearest later advert has the lowest OrderID above the current one,
                        // hence the ascending sort with TOP 1.
                        DownAdvertID = (int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString,
                           CommandType.Text, "select top 1 [AdvertID] from [renveNia_Advert] where " +
                           "[BoardID]=" + intBoardID + " and  [OrderID]>" + intOrderID + " order by [OrderID]");
                    }
                    catch
                    {
                    }

                    if (DownAdvertID != 0)
                    {
                        //更新数值
                        int DownOrderID = 0;
                        try
                        {
                            DownOrderID = (int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString,
                            CommandType.Text, "select [OrderID] from [renveNia_Advert] where [AdvertID]=" + DownAdvertID);
                        }
                        catch
                        {
                        }

                        // This mirrors the move up: with the advert at 3 and the next one at 4,
                        // the advert gets 4 and the neighbour gets 3.
                        renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString,
                            CommandType.Text, "update [renveNia_Advert] set [OrderID]=" +
                            DownOrderID + " where [AdvertID]=" + mAdvertID);

                        renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString,
                            CommandType.Text, "update [renveNia_Advert] set [OrderID]=" +
                            intOrderID + " where [AdvertID]=" + DownAdvertID);
                    }
                    else
                    {
                        // Reached when the advert is already last in its board.
                        HttpContext.Current.Response.Write("<script type=\"text/javascript\">alert(\"此广告已在最后面，无法移动\");window.location.href=\"AdvertShow.aspx?BoardID=" + intBoardID + "\";</script>");
                        HttpContext.Current.Response.End();
                    }
                }
            }
            catch (Exception err)
            {
                HttpContext.Current.Response.Write("Adv_A06" + "<br/>" + err.Message);
                HttpContext.Current.Response.End();
            }
        }
        #endregion

        #region  产生代码主体
        /// <summary>
        /// Regenerates one board's public script file, and board ID 0 picks the board with the
        /// highest BoardID. Only ShowType 1, 2 and 3 have builders; any other type leaves strHtml
        /// empty, and an empty file is still written under that type's folder.
        /// </summary>
        public static void renvenia_Adv(int mBoardID)
        {
            try
            {
                if (mBoardID == 0)
                {
                    mBoardID = (int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString,
                        CommandType.Text, "select top 1 [BoardID] from [renveNia_AdvBoard]  order by  [BoardID] DESC");
                }
                string strHtml = "";
                int intShowType = (int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString,
                        CommandType.Text, "select [ShowType] from [renveNia_AdvBoard] where [BoardID]=" + mBoardID);
                // The type decides both the builder and the folder name, so a board whose type
                // changes gets a file in the new folder.
                switch (intShowType)
                {
                    case 1:
                        strHtml = strHtmlJs1(mBoardID);
                        break;
                    case 2:
                        strHtml = strHtmlJs2(mBoardID);
                        break;
                    case 3:
                        strHtml = strHtmlJs3(mBoardID);
                        break;
                }
                // For example, board 12 with ShowType 2 is written to /renvenia_adv/2/12.js, the
                // path BoardList shows and BoardDel removes.
                JsCreate(strHtml, "/renvenia_adv/" + intShowType + "/", mBoardID + ".js");

            }
            catch (Exception err)
            {
                HttpContext.Current.Response.Write("Adv_B01" + "<br/>" + err.Message);
                HttpContext.Current.Response.End();
            }
        }
        #endregion

        #region 生成JS文件
        /// <summary>
        /// Writes strHtml to the file and creates the virtual folder first when it is missing.
        /// dirHtml must end with a slash because fileHtml is appended directly. The writer is
        /// opened with append set to false, so an existing file for the board is replaced whole,
        /// encoded as UTF-8.
        /// </summary>
        private static void JsCreate(string strHtml, string dirHtml, string fileHtml)
        {
             // The folder check sits outside this method's try, so a failure there reaches the
             // caller's catch as Adv_B01 instead of Adv_B02.
             if (!System.IO.Directory.Exists(HttpContext.Current.Server.MapPath(dirHtml)))
             {
                 System.IO.Directory.CreateDirectory(HttpContext.Current.Server.MapPath(dirHtml));
             }
             try
             {
                 System.IO.StreamWriter myFile = null;
                //创建文件，存到HTML文件夹里
                 myFile = new System.IO.StreamWriter(HttpContext.Current.Server.MapPath(dirHtml) + fileHtml, false, System.Text.Encoding.GetEncoding("utf-8"));
                 myFile.Write(strHtml);
                 myFile.Flush();
                 // Flush and Close complete the file before the request continues.
                 myFile.Close();				

             }
             catch (Exception err)
             {
                 HttpContext.Current.Response.Write("Adv_B02" + "<br/>" + err.Message);
                 HttpContext.Current.Response.End();
             }
        }
        #endregion

        #region 获取广告位or广告Script代码  ShowType=1 固定图片显示
        /// <summary>
        /// Builds a script that writes a single linked image: the first unlocked advert by OrderID,
        /// then AdvertID, sized to the board. If the board or an unlocked advert is missing, the
        /// output is document.write('') and shows nothing.
        /// </summary>
        private static string strHtmlJs1(int mBoardID)
        {
            String strhtml = "";
            try
            {
                // The whole HTML sits inside one single-quoted JavaScript string, which is why
                // every value taken from the row is encoded with JsHtmlAttr before it goes in.
                strhtml += "document.write('";
                SqlDataReader RcdSet =
                    renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString,
                    CommandType.Text, "select * from [renveNia_AdvBoard] where[BoardID]=" + mBoardID);
                if (RcdSet.Read())
                {
                    // The board reader stays open while the advert query runs because the board's
                    // width and height are read inside the loop body.
                    SqlDataReader Rs_D =
                        renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString,
                        CommandType.Text, "select * from [renveNia_Advert] where  [IsLocked]=0 and  [BoardID]=" +
                        mBoardID +
                        " order by [OrderID],[AdvertID]");
                    if (Rs_D.Read())
                    {
                        strhtml = strhtml + "<a href=\"" + JsHtmlAttr(Rs_D["NavigateUrl"].ToString()) + "\" target=\"_blank\"><img src=\"" + JsHtmlAttr(Rs_D["AdvertPic"].ToString()) + "\" alt=\"" + JsHtmlAttr(Rs_D["AdvertName"].ToString()) + "\" width=\"" + RcdSet["BoardWidth"].ToString() + "\" height=\"" + RcdSet["BoardHeigh"].ToString() + "\"  border=\"0\" /></a>";
                    }
                    Rs_D.Close();
                    Rs_D.Dispose();
                }
                RcdSet.Close();
                RcdSet.Dispose();
                // Closes the document.write call opened at the start, whether or not any image was
                // added.
                strhtml += "')";
            }
            catch (Exception err)
            {
                HttpContext.Current.Response.Write("Adv_C01" + "<br/>" + err.Message);
                HttpContext.Current.Response.End();
            }

            return strhtml;
        }
        #endregion

        #region 获取广告位or广告Script代码  ShowType=2 每次随机选显一条
        /// <summary>
        /// Builds a script that fills a 1-based array with one linked image per unlocked advert and
        /// writes one chosen at random on each page load.
        /// </summary>
        private static string strHtmlJs2(int mBoardID)
        {
            String strhtml = "";
            try
            {
                strhtml += "renveniaAdv_Item = new Array();\n";
                SqlDataReader RcdSet =
                    renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString,
                    CommandType.Text, "select * from [renveNia_AdvBoard] where[BoardID]=" + mBoardID);
                if (RcdSet.Read())
                {
                    //取得广告内容
                    int Rs_D_i = 0;
                    SqlDataReader Rs_D =
                        renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString,
                        CommandType.Text, "select * from [renveNia_Advert] where  [IsLocked]=0 and  [BoardID]=" +
                        mBoardID +
                        " order by [OrderID],[AdvertID]");
                    while (Rs_D.Read())
                    {
                        // The index is incremented before use, so the entries start at 1 to match
                        // the random range computed below.
                        Rs_D_i = Rs_D_i + 1;
                        strhtml = strhtml + "renveniaAdv_Item[" + Rs_D_i + "] = '<a href=\"" + JsHtmlAttr(Rs_D["NavigateUrl"].ToString()) + "\" target=\"_blank\"><img src=\"" + JsHtmlAttr(Rs_D["AdvertPic"].ToString()) + "\" alt=\"" + JsHtmlAttr(Rs_D["AdvertName"].ToString()) + "\" width=\"" + RcdSet["BoardWidth"].ToString() + "\" height=\"" + RcdSet["BoardHeigh"].ToString() + "\"  border=\"0\" /></a>';\n";
                    }
                    Rs_D.Close();
                    Rs_D.Dispose();
                    //定义广告个数
                    int AdvCounts = (int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString,
                        CommandType.Text, "select count(*) from [renveNia_Advert] where  [IsLocked]=0 and  [BoardID]=" + mBoardID);
                    // The count comes from a separate query with the same filter, so it matches
                    // the number of array entries written above.
                    strhtml = strhtml + "renveniaAdv_Num = " + AdvCounts + ";";
                    // Math.random() lies in [0, 1), so the index falls in 1..Num. For example,
                    // with Num = 3 and a random value of 0.7, 0.7 × 3 + 1 = 3.1, which parses to
                    // 3.
                    strhtml = strhtml + "renveniaAdv_Sx = parseInt(Math.random() * renveniaAdv_Num + 1);";
                }
                RcdSet.Close();
                RcdSet.Dispose();
                // The write line is added outside the board check, so it is always the last
                // statement of the script.
                strhtml = strhtml + "document.write(renveniaAdv_Item[renveniaAdv_Sx]);";
            }
            catch (Exception err)
            {
                HttpContext.Current.Response.Write("Adv_C02" + "<br/>" + err.Message);
                HttpContext.Current.Response.End();
            }

            return strhtml;
        }
        #endregion

        #region 获取广告位or广告Script代码  ShowType=3 叠加轮流显示
        /// <summary>
        /// Builds a slideshow script that preloads each unlocked advert's picture and link into
        /// numbered globals, writes a fixed-size box with an image and a row of numbered links, and
        /// cycles through the adverts every 4000 ms. Clicking a number jumps to that advert.
        /// </summary>
        private static string strHtmlJs3(int mBoardID)
        {
            string strhtml = "";
            try
            {
                SqlDataReader RcdSet =
                    renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString,
                    CommandType.Text, "select * from [renveNia_AdvBoard] where[BoardID]=" + mBoardID);
                if (RcdSet.Read())
                {
                    //定义广告个数
                    int AdvCounts = (int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString,
                        CommandType.Text, "select count(*) from [renveNia_Advert] where  [IsLocked]=0 and  [BoardID]=" + mBoardID);
                    // The size and count become JavaScript globals. The count must equal the
                    // number of img/url pairs written below, because the client loops from 1 to
                    // that count.
                    strhtml = strhtml + "var ihuzuadv_width=" + RcdSet["BoardWidth"].ToString() + ";\n";
                    strhtml = strhtml + "var ihuzuadv_height=" + RcdSet["BoardHeigh"].ToString() + ";\n";
                    strhtml = strhtml + "var ihuzuadv_counts=" + AdvCounts + ";\n";
                    //取得广告内容
                    int Rs_D_i = 0;
                    SqlDataReader Rs_D =
                        renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString,
                        CommandType.Text, "select * from [renveNia_Advert] where  [IsLocked]=0 and  [BoardID]=" +
                        mBoardID +
                        " order by [OrderID],[AdvertID]");
                    while (Rs_D.Read())
                    {
                        Rs_D_i = Rs_D_i + 1;
                        // Each advert N gets ihuzuadv_imgN and ihuzuadv_urlN. Both are Image
                        // objects; the url one only stores the link target in its src, which is
                        // read back later by number through eval.
                        strhtml = strhtml + "ihuzuadv_img" + Rs_D_i + "=new Image ();ihuzuadv_img" + Rs_D_i + ".src='" + HttpUtility.JavaScriptStringEncode(Rs_D["AdvertPic"].ToString()) + "';\n";
                        strhtml = strhtml + "ihuzuadv_url" + Rs_D_i + "=new Image ();ihuzuadv_url" + Rs_D_i + ".src='" + HttpUtility.JavaScriptStringEncode(Rs_D["NavigateUrl"].ToString()) + "';\n";
                    }
                    Rs_D.Close();
                    Rs_D.Dispose();
                    //定义统一代码
                    strhtml = strhtml + "var ihuzuadv_nn=1;\n";
                    strhtml = strhtml + "var ihuzuadv_key=0;\n";
                    strhtml = strhtml + "function ihuzuadv_changepic()\n";
                    // The first call only sets key; later calls apply the image's filter
                    // transition when document.all exists.
                    strhtml = strhtml + "{if(ihuzuadv_key==0){ihuzuadv_key=1;}\n";
                    strhtml = strhtml + "else if(document.all)\n";
                    strhtml = strhtml + "{document.getElementById(\"ihuzuadv_pic\").filters[0].Apply();document.getElementById(\"ihuzuadv_pic\").filters[0].Play(duration=2);}\n";
                    // eval assembles the global name from nn; for example, with nn = 2 it reads
                    // ihuzuadv_img2.src into the image.
                    strhtml = strhtml + "eval('document.getElementById(\"ihuzuadv_pic\").src=ihuzuadv_img'+ihuzuadv_nn+'.src');\n";
                    strhtml = strhtml + "eval('document.getElementById(\"ihuzuadv_url\").href=ihuzuadv_url'+ihuzuadv_nn+'.src');\n";
                    // Every number link is reset to the plain class before the current one is
                    // given the highlight class.
                    strhtml = strhtml + "for (var i=1;i <=ihuzuadv_counts;i++){document.getElementById(\"ihuzuadv_sadv3_id\"+i).className='ihuzuadv_axx';}\n";
                    strhtml = strhtml + "document.getElementById(\"ihuzuadv_sadv3_id\"+ihuzuadv_nn).className='ihuzuadv_bxx'; \n";
                    // The counter wraps, so with a count of 3 the advert after 3 is 1.
                    strhtml = strhtml + "ihuzuadv_nn++;if(ihuzuadv_nn>ihuzuadv_counts){ihuzuadv_nn=1;}\n";
                    // Each call schedules the next one after 4000 ms and keeps the timer id in tt.
                    strhtml = strhtml + "tt=setTimeout('ihuzuadv_changepic()',4000);}\n";
                    // A number click sets nn, cancels the pending timer through tt and shows that
                    // advert at once, which restarts the cycle from there.
                    strhtml = strhtml + "function ihuzuadv_changest(n){ihuzuadv_nn=n;window.clearInterval(tt);ihuzuadv_changepic();}\n";

                    //写入广告层
                    strhtml = strhtml + "document.write('<style>');\n";
                    strhtml = strhtml + "document.write('.ihuzuadv_axx{padding:2px 7px;border-left:#cccccc 1px solid;}');\n";
                    strhtml = strhtml + "document.write('a.ihuzuadv_axx:link,a.ihuzuadv_axx:visited{text-decoration:none;color:#fff;line-height:12px;font:9px sans-serif;background-color:#666;}');\n";
                    strhtml = strhtml + "document.write('a.ihuzuadv_axx:active,a.ihuzuadv_axx:hover{text-decoration:none;color:#fff;line-height:12px;font:9px sans-serif;background-color:#999;}');\n";
                    strhtml = strhtml + "document.write('.ihuzuadv_bxx{padding:2px 7px;border-left:#cccccc 1px solid;}');\n";
                    strhtml = strhtml + "document.write('a.ihuzuadv_bxx:link,a.ihuzuadv_bxx:visited{text-decoration:none;color:#fff;line-height:12px;font:9px sans-serif;background-color:#D34600;}');\n";
                    strhtml = strhtml + "document.write('a.ihuzuadv_bxx:active,a.ihuzuadv_bxx:hover{text-decoration:none;color:#fff;line-height:12px;font:9px sans-serif;background-color:#D34600;}');\n";
                    strhtml = strhtml + "document.write('</style>');\n";
                    strhtml = strhtml + "document.write('<div style=\"width:'+ihuzuadv_width+'px;height:'+ihuzuadv_height+'px;overflow:hidden;text-overflow:clip;\">');\n";
                    strhtml = strhtml + "document.write('<div> <a id=\"ihuzuadv_url\"  target=\"_blank\"> <img id=\"ihuzuadv_pic\" style=\"border:0px;filter:progid:dximagetransform.microsoft.wipe(gradientsize=1.0,wipestyle=4, motion=forward)\" width='+ihuzuadv_width+' height='+ihuzuadv_height+' /> </a> </div>');\n";
                    // The number bar is 10px narrower than the box and is pulled up 20px with
                    // relative positioning, so it sits over the bottom of the image.
                    strhtml = strhtml + "document.write('<div style=\"width:'+(ihuzuadv_width-10)+'px;text-align:right;top:-20px;position:relative;margin:1px;height:12px;padding:0px;margin:0px;border:0px;\">');\n";
                    // The ids ihuzuadv_sadv3_id1 through the count are the ones ihuzuadv_changepic
                    // looks up.
                    strhtml = strhtml + "for(var i=1;i <ihuzuadv_counts+1;i++){document.write(' <a href=\"javascript:ihuzuadv_changest('+i+');\" id=\"ihuzuadv_sadv3_id'+i+'\" class=\"ihuzuadv_axx\" target=\"_self\">'+i+' </a>');}\n";
                    strhtml = strhtml + "document.write('</div> </div>');\n";
                    // This is called only after the writes above, because ihuzuadv_changepic looks
                    // up ihuzuadv_pic, ihuzuadv_url and the number links by id, and they must
                    // already exist.
                    strhtml = strhtml + "ihuzuadv_changepic();\n";

                }
                RcdSet.Close();
                RcdSet.Dispose();
            }
            catch (Exception err)
            {
                HttpContext.Current.Response.Write("Adv_C03" + "<br/>" + err.Message);
                HttpContext.Current.Response.End();
            }
            return strhtml;
        }

        /// <summary>
        /// Encodes for an HTML attribute first and then for a JavaScript string, because the value
        /// lands in a double-quoted attribute inside a single-quoted script literal. The script
        /// parser removes the JavaScript escaping and leaves the attribute-encoded text for the
        /// HTML parser.
        /// </summary>
        private static string JsHtmlAttr(string value)
        {
            return HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlAttributeEncode(value));
        }
        #endregion
    }
}
