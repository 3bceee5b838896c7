/*
 * Renders the CMS back-office screens as HTML strings built from SQL Server rows and template
 * files, and keeps the column tree's order and child lists in step when columns are added, moved
 * or deleted. Most methods run their own queries through renveNia_SQLHelper with
 * DbConnectionString, and their catch blocks write an error code plus the message to the current
 * response and end it. The column methods treat OrderID as one sequence in which a column is
 * followed directly by its whole subtree. GetOrderID_Rec finds where a subtree ends, and
 * insertion, moving, block lookup and sizing build on it. Paged lists show 15 rows using TOP and
 * NOT IN.
 */
using System;
using System.IO;
using System.Text;
using System.Web;
using System.Data;
using System.Data.SqlClient;

namespace renveNia.CMS
{
    //★CMS一般处理函数
    public class renveNia_Info
    {
        /// <summary>
        /// ★信息管理主页显示
        /// </summary>
        public static string InfoIndex()
        {
            // Builds the info-management tree with one table row per column in OrderID order. Each
            // row shows indentation images, a type icon and the name. Content-bearing types also
            // show a live count of undeleted info rows and links to manage them. The string grows
            // by concatenation and is returned whole; on an error the catch ends the response
            // instead.
            string returnStr = "";
            try
            {
                returnStr += "<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\" id=\"GridView1\" style=\"width:100%;\">";
                returnStr += "<tr onmouseover=\"bgColor='#e8eaeb';\" onmouseout=\"bgColor='#FFFFFF';\" >";
                returnStr += "<td class=\"t_title\" >名称</td>";
                returnStr += "<td class=\"t_title\" >操作</td>";
                returnStr += "</tr>";

                // Ordering by OrderID and then ColumnID lists the columns in tree order, so each
                // parent row appears directly above its subtree and the Depth-based images below
                // line up as a tree.
                SqlDataReader columnTable = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "SELECT  * FROM [renveNia_Column] ORDER BY  [OrderID],[ColumnID]");

                while (columnTable.Read())
                {
                    returnStr += "<tr onmouseover=\"bgColor='#fbf9d0';\" onmouseout=\"bgColor='#FFFFFF';\"  style=\"cursor:pointer;\">\n";
                    string tempStr = "";
                    // Depth 0 gets no connector images. For Depth d above 0 the loop adds d-1 line
                    // images and then one end image, so Depth 1 gives only the end image and Depth
                    // 3 gives two line images followed by the end image.
                    if (Convert.ToInt32(columnTable["Depth"].ToString()) > 0)
                    {
                        for (int k = 1; k < Convert.ToInt32(columnTable["Depth"].ToString()); k++)
                        {
                            tempStr += "<img src=\"../skin/tree/line.gif\"  border=\"0\" align=\"absmiddle\" />";
                        }
                        tempStr += "<img src=\"../skin/tree/end.gif\"  border=\"0\" align=\"absmiddle\" />";
                    }

                    // A second count query runs for every row to learn whether any column names
                    // this one as its ParentID. A count above zero picks the folder-style icon and
                    // zero picks the page icon. The int cast matches the type SQL Server returns
                    // for count(*).
                    int isChild = (int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select count(*) From [renveNia_Column] where [ParentID]=" + Convert.ToInt32(columnTable["ColumnID"].ToString()));
                    if (isChild > 0)
                    {
                        tempStr += "<img src=\"../skin/tree/more.gif\"  border=\"0\" />";
                    }
                    else
                    {
                        tempStr += "<img src=\"../skin/tree/page.gif\"  border=\"0\"  />";
                    }
                    // ColumnType picks both the icon file and the row layout. Type 1 shows the
                    // plain name with no actions, and 4 links the name to ExtLink. Type 3 links to
                    // VisitURL with an update action, and every other value links to VisitURL with
                    // manage and add actions. Type 3 and the fallback both append the info count
                    // in parentheses.
                    if (Convert.ToInt32(columnTable["ColumnType"].ToString()) == 1)//单篇文章
                    {
                        // The icon file name is "ColumnType" followed by the numeric type, so type
                        // 1 loads ColumnType1.gif. The connector images from tempStr follow the
                        // icon, and the name goes through OutputText.
                        returnStr += "<td class=\"t_row\" ><img src=\"../skin/tree/ColumnType" + columnTable["ColumnType"].ToString() + ".gif\"  border=\"0\" align=\"absmiddle\" />" + tempStr + renveNia_Function.OutputText(columnTable["ColumnName"].ToString()) + "</td>\n";
                        returnStr += "<td class=\"t_row\" >&nbsp;</td>\n";
                    }
                    else if (Convert.ToInt32(columnTable["ColumnType"].ToString()) == 4)//外部连接
                    {
                        // ExtLink goes into href as stored and opens in a new window; only the
                        // column name passes through OutputText.
                        returnStr += "<td class=\"t_row\" ><img src=\"../skin/tree/ColumnType" + columnTable["ColumnType"].ToString() + ".gif\"  border=\"0\" align=\"absmiddle\" />" + tempStr + "<a href=\"" + columnTable["ExtLink"] + "\" target=\"_blank\">" + renveNia_Function.OutputText(columnTable["ColumnName"].ToString()) + "</a></td>\n";
                        returnStr += "<td class=\"t_row\" >&nbsp;</td>\n";
                    }
                    else if (Convert.ToInt32(columnTable["ColumnType"].ToString()) == 3)//单篇更新
                    {
                        // Counts only rows with Deleted=0 for this column, so rows flagged as
                        // deleted are left out of the number shown beside the name.
                        int infoCount = (int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select count(*) from [renveNia_Info] where [Deleted]=0 and  [ColumnID]=" + Convert.ToInt32(columnTable["ColumnID"].ToString()));
                        returnStr += "<td class=\"t_row\" ><img src=\"../skin/tree/ColumnType" + columnTable["ColumnType"].ToString() + ".gif\"  border=\"0\" align=\"absmiddle\" />" + tempStr + "<a href=\"" + columnTable["VisitURL"] + "\" target=\"_blank\">" + renveNia_Function.OutputText(columnTable["ColumnName"].ToString()) + "</a>&nbsp;(" + infoCount + ")</td>\n";
                        // The single action for type 3 sends the ColumnID to InfoPage.aspx through
                        // the page script tRedirect, rather than to the list and add pages used
                        // for the other types.
                        returnStr += "<td class=\"t_row\" >[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('InfoPage.aspx?ColumnID=" + columnTable["ColumnID"].ToString() + "');return false;\" >更新</a>]</td>\n";
                    }
                    else
                    {
                        int infoCount = (int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select count(*) from [renveNia_Info] where  [Deleted]=0 and  [ColumnID]=" + Convert.ToInt32(columnTable["ColumnID"].ToString()));
                        returnStr += "<td class=\"t_row\" ><img src=\"../skin/tree/ColumnType" + columnTable["ColumnType"].ToString() + ".gif\"  border=\"0\" align=\"absmiddle\" />" + tempStr + "<a href=\"" + columnTable["VisitURL"] + "\" target=\"_blank\">" + renveNia_Function.OutputText(columnTable["ColumnName"].ToString()) + "</a>&nbsp;(" + infoCount + ")</td>\n";
                        // Every other type gets two actions carrying the same ColumnID:
                        // InfoShow.aspx to manage existing rows and InfoAdd.aspx to add a new one.
                        returnStr += "<td class=\"t_row\" >[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('InfoShow.aspx?ColumnID=" + columnTable["ColumnID"].ToString() + "');return false;\" >管理</a>]&nbsp;&nbsp;&nbsp;&nbsp;[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('InfoAdd.aspx?ColumnID=" + columnTable["ColumnID"].ToString() + "');return false;\" >添加</a>]</td>\n";
                    }
                    returnStr += "</tr>\n";
                }
                // The reader is closed only after the loop finishes normally; the per-row scalar
                // queries above run while it is still open.
                columnTable.Close();
                columnTable.Dispose();
                returnStr += "</table>\n";
                
            }
            catch (Exception ex)
            {
                // On any exception the code Inf_A01 and the message are written, and Response.End
                // stops further processing of the request, so the partly built table is not used
                // on this path.
                HttpContext.Current.Response.Write("Inf_A01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }

        /// <summary>
        /// ★读取模板
        /// </summary>
        /// <param name="TemplatePath">模板路径</param>
        public static string TemplateRead(string TemplatePath)
        {
            // Returns the full text of the template at the given virtual path. The path is mapped
            // to a physical file with Server.MapPath and decoded as UTF-8. A missing or unreadable
            // file sends the Inf_B01 message and ends the response instead of returning text.
            string returnStr = "";
            try
            {
                StreamReader sr = null;
                sr = new StreamReader(HttpContext.Current.Server.MapPath(TemplatePath), Encoding.GetEncoding("utf-8"));
                returnStr = sr.ReadToEnd();
                // The reader is closed here only when reading succeeds; on an exception control
                // goes straight to the catch.
                sr.Close();
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Inf_B01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }

        /// <summary>
        /// ★保存模板
        /// </summary>
        /// <param name="mTemplateDir">模板所在目录</param>
        /// <param name="mTemplateName">模板名称</param>
        /// <param name="mTemplateContent">模板内容</param>
        public static void TemplateAdd(string mTemplateDir, string mTemplateName, string mTemplateContent)
        {
            // The target directory is created first when absent. This happens outside the try
            // block, so a failure in MapPath or CreateDirectory is not reported through the
            // Inf_B02 message.
            if (!Directory.Exists(HttpContext.Current.Server.MapPath(mTemplateDir)))
            {
                Directory.CreateDirectory(HttpContext.Current.Server.MapPath(mTemplateDir));
            }
            try
            {
                StreamWriter sw = null;
                // The file name is appended directly to the mapped directory and no separator is
                // inserted, so the directory argument must map to a path that ends in one. Passing
                // false overwrites any existing file of that name instead of appending, and the
                // content is written as UTF-8.
                sw = new StreamWriter(HttpContext.Current.Server.MapPath(mTemplateDir) + mTemplateName, false, Encoding.GetEncoding("utf-8"));
                sw.Write(mTemplateContent);
                sw.Flush();
                sw.Close();
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Inf_B02<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
        }

        /// <summary>
        /// ★模板管理
        /// </summary>
        public static string TemplateList()
        {
            // Lists the template files found directly in /Template/, without subfolders, showing
            // size, last-write time and delete, copy and modify actions. Files that are not HTML
            // are skipped, and the table still closes normally when none match.
            string returnStr = "";
            try
            {
                // The same virtual folder is prefixed to each file link, so the browser can open a
                // listed template directly in a new window.
                string templateDir = "/Template/";
                DirectoryInfo TDir = new DirectoryInfo(HttpContext.Current.Server.MapPath(templateDir));
                FileInfo[] TFile = TDir.GetFiles();

                returnStr += "<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\" id=\"GridView1\" style=\"width:100%;\">";
                returnStr += "<tr onmouseover=\"bgColor='#e8eaeb';\" onmouseout=\"bgColor='#FFFFFF';\" >";
                returnStr += "<td class=\"t_title\" width=\"205\">文件名称</td>";
                returnStr += "<td class=\"t_title\" width=\"100\">文件大小</td>";
                returnStr += "<td class=\"t_title\" width=\"155\" >修改时间</td>";
                returnStr += "<td class=\"t_title\" >操作</td>";
                returnStr += "</tr>";

                foreach (FileInfo file in TFile)
                {
                    // The extension is everything after the last dot: "index.html" gives "html"
                    // and "a.b.htm" gives "htm". A name with no dot has LastIndexOf -1, so the
                    // whole name becomes the extension and the file is dropped unless the name
                    // itself is html, htm or shtml.
                    string extension = file.Name.Substring(file.Name.LastIndexOf('.') + 1, file.Name.Length - file.Name.LastIndexOf('.') - 1);
                    // string.Compare here is case-sensitive, so "INDEX.HTML" is not listed. The
                    // single | evaluates all three comparisons, which gives the same result as ||
                    // for these calls.
                    if (string.Compare(extension, "html") == 0 | string.Compare(extension, "htm") == 0 | string.Compare(extension, "shtml") == 0)//只显示html格式的文件
                    {
                        returnStr += "<tr onmouseover=\"bgColor='#fbf9d0';\" onmouseout=\"bgColor='#FFFFFF';\"  style=\"cursor:pointer;\">\n";
                        returnStr += "<td class=\"t_row\"><a href=\"" + templateDir + file.Name.ToString() + "\" target=\"_blank\">" + file.Name.ToString() + "</a></td>\n";
                        // The file length in bytes is passed as a double to
                        // renveNia_Function.FileSizeFormat, which produces the text for the size
                        // cell.
                        returnStr += "<td class=\"t_row\">" + renveNia_Function.FileSizeFormat(Convert.ToDouble(file.Length.ToString())) + "</td>\n";
                        // LastWriteTime is formatted with the server's current culture, so the
                        // date text depends on the server's regional settings.
                        returnStr += "<td class=\"t_row\">" + file.LastWriteTime.ToString() + "</td>\n";
                        returnStr += "<td class=\"t_row\" >";
                        // The delete and copy work is not done here. These links only reload the
                        // current page with delFile or CopyFile set to the bare file name, and the
                        // modify link opens TemplateModify.aspx with TemplateFile.
                        returnStr += "[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('?delFile=" + file.Name.ToString() + "');return false;\" >删除</a>]&nbsp;&nbsp;&nbsp;&nbsp;";
                        returnStr += "[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('?CopyFile=" + file.Name.ToString() + "');return false;\" >复制</a>]&nbsp;&nbsp;&nbsp;&nbsp;";
                        returnStr += "[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('TemplateModify.aspx?TemplateFile=" + file.Name.ToString() + "');return false;\" >修改</a>]";
                        returnStr += "</td>\n";
                        returnStr += "</tr>\n";
                    }
                }

                returnStr += "</table>\n";
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Inf_B03<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }

        /// <summary>
        /// /★生成模板绑定下拉菜单
        /// </summary>
        /// <param name="selectName">下拉菜单名称</param>
        /// <param name="currentTemplate">当前模板</param>
        public static string TemplateDrop(string selectName, string currentTemplate)
        {
            // Builds a select element of the same HTML templates that TemplateList shows. A
            // placeholder option with an empty value comes first, and whichever entry equals
            // currentTemplate is marked as selected.
            string returnStr = "";
            try
            {
                returnStr += "<select name=\"" + selectName + "\" id=\"" + selectName + "\">";
                // An empty currentTemplate selects the placeholder. Any other value leaves the
                // placeholder unselected and depends on a file option matching below.
                if (string.Compare(currentTemplate, "") == 0)
                {
                    returnStr += "<option value=\"\" selected=\"selected\">请选择模板文件</option>";
                }
                else
                {
                    returnStr += "<option value=\"\">请选择模板文件</option>";
                }
                string templateDir = "/Template/";
                DirectoryInfo TDir = new DirectoryInfo(HttpContext.Current.Server.MapPath(templateDir));
                FileInfo[] TFile = TDir.GetFiles();

                foreach (FileInfo file in TFile)
                {
                    // Uses the same extension rule as TemplateList: the text after the last dot,
                    // compared case-sensitively with html, htm and shtml.
                    string extension = file.Name.Substring(file.Name.LastIndexOf('.') + 1, file.Name.Length - file.Name.LastIndexOf('.') - 1);
                    if (string.Compare(extension, "html") == 0 | string.Compare(extension, "htm") == 0 | string.Compare(extension, "shtml") == 0)//只显示html格式的文件
                    {
                        // Option values carry the full virtual path, such as
                        // "/Template/index.html", and that whole string must equal
                        // currentTemplate. A bare file name like "index.html" selects nothing.
                        if (string.Compare(templateDir + file.Name.ToString(), currentTemplate) == 0)
                        {
                            returnStr += "<option value=\"" + templateDir + file.Name.ToString() + "\" selected=\"selected\">" + file.Name.ToString() + "</option>";
                        }
                        else
                        {
                            returnStr += "<option value=\"" + templateDir + file.Name.ToString() + "\">" + file.Name.ToString() + "</option>";
                        }
                    }
                }
                returnStr += "</select>";
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Inf_B04<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }

        /// <summary>
        /// ★标签管理
        /// </summary>
        /// <param name="currentPage">当前页数</param>
        public static string LabelList(int currentPage)
        {
            // Renders one page of labels, 15 per page in ascending LabelID order. Rows have
            // checkboxes for bulk selection and delete and modify links. A footer holds the
            // selection shortcuts and the page links.
            string returnStr = "";
            int pagesize = 15;
            try
            {
                // totalrec is the number of pages, not rows, because the row count is rounded up
                // to whole pages. For example, 31 labels give (31 + 14) / 15 = 3 pages, and an
                // empty table gives 0.
                int totalrec = ((int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "SELECT count(*) FROM [renveNia_Label]") + pagesize - 1) / pagesize;
                // Paging skips the first pagesize*(currentPage-1) LabelIDs in the same ascending
                // order and takes the next 15. Page 1 produces TOP 0 in the subquery, which
                // excludes nothing, and page 3 skips 30 IDs. A currentPage below 1 makes the TOP
                // value negative, which SQL Server rejects, so the catch runs.
                String tableStr = "SELECT TOP " + pagesize + " * FROM [renveNia_Label] WHERE [LabelID] NOT IN (SELECT TOP " + pagesize * (currentPage - 1) + " [LabelID] FROM [renveNia_Label] ORDER BY [LabelID]) ORDER BY  [LabelID]";
                returnStr += "<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\" id=\"GridView1\" style=\"width:100%;\">";
                returnStr += "<tr onmouseover=\"bgColor='#e8eaeb';\" onmouseout=\"bgColor='#FFFFFF';\" >";
                returnStr += "<td class=\"t_title\" width=\"30\"><input  type=\"checkbox\" onClick=\"javascript:selectAll(this);\" title=\"选择/不选&nbsp;&nbsp;本页所有内容\"></td>";
                returnStr += "<td class=\"t_title\" width=\"55\">编号</td>";
                returnStr += "<td class=\"t_title\" width=\"315\" >标签调用</td>";
                returnStr += "<td class=\"t_title\" >操作</td>";
                returnStr += "</tr>";

                SqlDataReader Table = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, tableStr);

                while (Table.Read())
                {
                    returnStr += "<tr onmouseover=\"bgColor='#fbf9d0';\" onmouseout=\"bgColor='#FFFFFF';\"  style=\"cursor:pointer;\">\n";
                    // Every row checkbox shares the name LabelID and carries its ID as the value,
                    // so the checked boxes form the bulk selection for the page.
                    returnStr += "<td class=\"t_row\"><input name=\"LabelID\" type=\"checkbox\" id=\"LabelID\" value=\"" + Table["LabelID"].ToString() + "\" onClick=\"javascript:chkRow(this);\" title=\"选择/不选\"></td>\n";
                    returnStr += "<td class=\"t_row\">NO." + Table["LabelID"].ToString() + "</td>\n";
                    // Each label is shown as the tag text {custom:Name}, with the name passed
                    // through OutputText.
                    returnStr += "<td class=\"t_row\">{custom:" + renveNia_Function.OutputText(Table["LabelName"].ToString()) + "}</td>\n";
                    returnStr += "<td class=\"t_row\" >";
                    // The delete link keeps the current Page in the query string beside delID.
                    returnStr += "[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('?Page=" + currentPage + "&delID=" + Table["LabelID"].ToString() + "');return false;\" >删除</a>]&nbsp;&nbsp;&nbsp;&nbsp;";
                    returnStr += "[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('LabelModify.aspx?LabelID=" + Table["LabelID"].ToString() + "');return false;\" >修改</a>]";
                    returnStr += "</td>\n";
                    returnStr += "</tr>\n";
                }
                Table.Close();
                Table.Dispose();
                returnStr += "<tr>\n";
                returnStr += "<td colspan=\"4\" class=\"t_choose\" >\n";
                returnStr += "<table width=\"100%\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\">\n";
                returnStr += "<tr>\n";
                returnStr += "<td>&nbsp;&nbsp;&nbsp;选择：&nbsp;<a href=\"javascript:selectAll1()\" >全选</a>&nbsp;&nbsp;<a href=\"javascript:selectAll2()\" >无</a>&nbsp;&nbsp;<a href=\"javascript:selectAll3()\" >反选</a></td>\n";
                // PageShow receives "?" as the base URL, the page count and the current page. The
                // nested footer table spans all four columns of the list.
                returnStr += "<td  align=\"right\">" + renveNia_Function.PageShow("?", totalrec, currentPage) + "&nbsp;&nbsp;&nbsp;&nbsp;</td>\n";
                returnStr += "</tr>\n";
                returnStr += "</table>\n";
                returnStr += "</td>\n";
                returnStr += "</tr>\n";
                returnStr += "</table>\n";
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Inf_C01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }

        /// <summary>
        /// ★专题列表
        /// </summary>
        /// <param name="currentPage">当前页数</param> 
        public static string SpecialList(int currentPage)
        {
            // Pages the same way as LabelList, but ordered by SpecialID descending, so page 1
            // shows the 15 newest specials. Each row shows the name, directory and creation time,
            // plus delete, modify and end or enable actions.
            string returnStr = "";
            int pagesize = 15;
            try
            {
                int totalrec = ((int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "SELECT count(*) FROM [renveNia_Special]") + pagesize - 1) / pagesize;
                // The inner skip list and the outer query both use SpecialID DESC. The two orders
                // have to agree, or NOT IN would skip rows different from those shown on earlier
                // pages.
                String tableStr = "SELECT TOP " + pagesize + " * FROM [renveNia_Special] WHERE [SpecialID] NOT IN (SELECT TOP " + pagesize * (currentPage - 1) + " [SpecialID] FROM [renveNia_Special] ORDER BY [SpecialID] DESC) ORDER BY  [SpecialID] DESC";
                returnStr += "<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\" id=\"GridView1\" style=\"width:100%;\">";
                returnStr += "<tr onmouseover=\"bgColor='#e8eaeb';\" onmouseout=\"bgColor='#FFFFFF';\" >";
                returnStr += "<td class=\"t_title\" width=\"30\"><input  type=\"checkbox\" onClick=\"javascript:selectAll(this);\" title=\"选择/不选&nbsp;&nbsp;本页所有内容\"></td>";	
                returnStr += "<td class=\"t_title\" width=\"175\">名称</td>";
                returnStr += "<td class=\"t_title\" width=\"175\" >目录</td>";
                returnStr += "<td class=\"t_title\" width=\"175\" >创建时间</td>";
                returnStr += "<td class=\"t_title\" >操作</td>";
                returnStr += "</tr>";

                SqlDataReader Table = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, tableStr);

                while (Table.Read())
                {
                    returnStr += "<tr onmouseover=\"bgColor='#fbf9d0';\" onmouseout=\"bgColor='#FFFFFF';\"  style=\"cursor:pointer;\">\n";
                    returnStr += "<td class=\"t_row\"><input name=\"SpecialID\" type=\"checkbox\" id=\"SpecialID\" value=\"" + Table["SpecialID"].ToString() + "\" onClick=\"javascript:chkRow(this);\" title=\"选择/不选\"></td>\n";
                    string tempStr = "";
                    // IsLocked 0 prefixes the name with a red "ended" tag. A value of 1 means
                    // active and adds no tag.
                    if (Convert.ToInt32(Table["IsLocked"].ToString()) == 0)
                    {
                        tempStr += "<font color=\"#ff0000\">结束</font>&nbsp;";
                    }
                    // The name passes through OutputText and then HtmlEncode before it goes inside
                    // the link, while VisitURL goes into href unchanged.
                    returnStr += "<td class=\"t_row\"><a href=\"" + Table["VisitURL"].ToString() + "\" target=\"_blank\">" + tempStr + HttpUtility.HtmlEncode(renveNia_Function.OutputText(Table["SpecialName"].ToString())) + "</a></td>\n";
                    returnStr += "<td class=\"t_row\">" + renveNia_Function.OutputText(Table["SpecialDir"].ToString()) + "</td>\n";
                    // AddTime is rendered with the fixed yyyy-MM-dd HH:mm:ss pattern on a 24-hour
                    // clock.
                    returnStr += "<td class=\"t_row\">" + Convert.ToDateTime(Table["AddTime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss") + "</td>\n";
                    returnStr += "<td class=\"t_row\" >";
                    returnStr += "[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('?Page=" + currentPage + "&delID=" + Table["SpecialID"].ToString() + "');return false;\" >删除</a>]&nbsp;&nbsp;&nbsp;&nbsp;";
                    // The modify link passes Page along with SpecialID to SpecialModify.aspx.
                    returnStr += "[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('SpecialModify.aspx?Page=" + currentPage + "&SpecialID=" + Table["SpecialID"].ToString() + "');return false;\" >修改</a>]&nbsp;&nbsp;&nbsp;&nbsp;";
                    // The toggle link asks for the opposite state. An active special (1) offers
                    // "end" with IsLocked=0, and an ended one offers "enable" with IsLocked=1.
                    if (Convert.ToInt32(Table["IsLocked"].ToString()) == 1)
                    {
                        returnStr += "[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('?Page=" + currentPage + "&SpecialID=" + Table["SpecialID"].ToString() + "&IsLocked=0');return false;\" >结束</a>]";
                    }
                    else
                    {
                        returnStr += "[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('?Page=" + currentPage + "&SpecialID=" + Table["SpecialID"].ToString() + "&IsLocked=1');return false;\" >启用</a>]";
                    }
                    returnStr += "</td>\n";
                    returnStr += "</tr>\n";
                }
                Table.Close();
                Table.Dispose();
                returnStr += "<tr>\n";
                returnStr += "<td colspan=\"5\" class=\"t_choose\" >\n";
                returnStr += "<table width=\"100%\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\">\n";
                returnStr += "<tr>\n";
                returnStr += "<td>&nbsp;&nbsp;&nbsp;选择：&nbsp;<a href=\"javascript:selectAll1()\" >全选</a>&nbsp;&nbsp;<a href=\"javascript:selectAll2()\" >无</a>&nbsp;&nbsp;<a href=\"javascript:selectAll3()\" >反选</a></td>\n";
                returnStr += "<td  align=\"right\">" + renveNia_Function.PageShow("?", totalrec, currentPage) + "&nbsp;&nbsp;&nbsp;&nbsp;</td>\n";
                returnStr += "</tr>\n";
                returnStr += "</table>\n";
                returnStr += "</td>\n";
                returnStr += "</tr>\n";
                returnStr += "</table>\n";
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Inf_D01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }

        /// <summary>
        /// ★生成专题删除(同目录一起删除）
        /// </summary>
        /// <param name="mASpecialID">删除的ID串</param>
        public static string SpecialDel(string mASpecialID)
        {
            // Deletes the given specials together with their generated folders, and returns an
            // empty string when it completes.
            string returnStr = "";
            try
            {
                // The ID list is first reduced to integers, so "3, x,5" becomes "3,5". If nothing
                // numeric remains, the IN clause is empty, SQL Server raises a syntax error, and
                // the catch reports Inf_D02 without deleting anything.
                mASpecialID = SafeIDList(mASpecialID);
                // Folders are removed while the rows still exist, because SpecialDir is read from
                // them. Each folder path is /special/ followed by the stored directory name and a
                // slash.
                SqlDataReader dr=renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select * from [renveNia_Special] where [SpecialID] in (" + mASpecialID + ")");
                while (dr.Read()) {
                    //删除文件夹
                    renveNia_Function.FolderDelete("/special/" + dr["SpecialDir"].ToString() + "/");
                }
                // The reader is closed before the delete statement runs, so the rows are removed
                // only after every folder delete call has run.
                dr.Close(); dr.Dispose();
                renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "delete from [renveNia_Special] where [SpecialID] in (" + mASpecialID + ")");
            }
            catch (Exception ex) {
                HttpContext.Current.Response.Write("Inf_D02<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }

        /// <summary>
        /// ★专题选择框
        /// </summary>
        /// <param name="currentASpecialID">当前专题ID(",1,2,3,")</param>
        public static string SpecialBox(string currentASpecialID)
        {
            // Renders one checkbox per active special (IsLocked=1), ordered by OrderID and then by
            // newest SpecialID. A box is checked when its token appears in currentASpecialID.
            string returnStr = "";
            try
            {
                // The input is split on commas, and each piece is compared whole against "H" +
                // SpecialID + "Z". For ",H2Z,H5Z," the pieces are "", "H2Z", "H5Z" and "", so
                // specials 2 and 5 are checked. Plain numbers such as ",2,5," match nothing.
                string[] arrSpecialID=currentASpecialID.Split(',');
                SqlDataReader Table = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select * from [renveNia_Special] where [IsLocked]=1 order by [OrderID],[SpecialID] DESC");

                while (Table.Read())
                {
                    // The checkbox value uses the same H...Z form, so values posted from these
                    // boxes, once joined with commas, can be matched again here.
                    if(Array.IndexOf(arrSpecialID, "H" + Table["SpecialID"].ToString() + "Z")>-1){
                        returnStr += "<input name=\"ASpecialID\" type=\"checkbox\" id=\"ASpecialID" + Table["SpecialID"].ToString() + "\" value=\"H" + Table["SpecialID"].ToString() + "Z\" checked=\"checked\" />" + HttpUtility.HtmlEncode(renveNia_Function.OutputText(Table["SpecialName"].ToString())) + "&nbsp;&nbsp;";
                    }
                    else{
                        returnStr += "<input name=\"ASpecialID\" type=\"checkbox\" id=\"ASpecialID" + Table["SpecialID"].ToString() + "\" value=\"H" + Table["SpecialID"].ToString() + "Z\" />" + HttpUtility.HtmlEncode(renveNia_Function.OutputText(Table["SpecialName"].ToString())) + "&nbsp;&nbsp;";
                    }
                }
                Table.Close();
                Table.Dispose();
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Inf_D03<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }
        /// <summary>
        /// ★生成栏目下拉菜单
        /// </summary>
        /// <param name="currentID">当前栏目ID</param>
        public static string ColumnDrop(int currentID)
        {
            // Builds the ParentID select for choosing a column's parent. It starts with a "none,
            // top level" option whose value is 0, then lists every column in tree order, indented
            // by Depth.
            string returnStr = "";
            try
            {
                returnStr += "<select name=\"ParentID\" id=\"ParentID\">";
                // A currentID of 0 selects the top-level option. Any other value is matched
                // against ColumnID in the loop below.
                if (currentID == 0)
                {
                    returnStr += "<option value=\"0\" selected=\"selected\">无（做为一级栏目）</option>";
                }
                else
                {
                    returnStr += "<option value=\"0\">无（做为一级栏目）</option>";
                }
                SqlDataReader columnTable = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select * from [renveNia_Column] order by [OrderID],[ColumnID]");

                while (columnTable.Read())
                {
                    string tempStr = "";
                    if (Convert.ToInt32(columnTable["Depth"].ToString()) > 0)
                    {
                        // For Depth d the loop writes d copies of two spaces and a bar, then the
                        // final bar is cut off and a branch mark is added. Depth 1 gives two
                        // spaces and then the branch. Depth 2 gives two spaces, a bar, two spaces
                        // and then the branch.
                        for (int k = 0; k < Convert.ToInt32(columnTable["Depth"].ToString()); k++)
                        {
                            tempStr += "&nbsp;&nbsp;│";
                        }
                        tempStr = tempStr.Substring(0, tempStr.Length - 1);
                        tempStr += "├&nbsp;";
                    }
                    // Every option also starts with four spaces, so even top-level columns sit to
                    // the right of the "none" option.
                    if (Convert.ToInt32(columnTable["ColumnID"].ToString()) == currentID)
                    {
                        returnStr += "<option value=\"" + columnTable["ColumnID"].ToString() + "\" selected=\"selected\">&nbsp;&nbsp;&nbsp;&nbsp;" + tempStr + renveNia_Function.OutputText(columnTable["ColumnName"].ToString()) + "</option>";
                    }
                    else
                    {
                        returnStr += "<option value=\"" + columnTable["ColumnID"].ToString() + "\" >&nbsp;&nbsp;&nbsp;&nbsp;" + tempStr + renveNia_Function.OutputText(columnTable["ColumnName"].ToString()) + "</option>";
                    }
                }
                columnTable.Close();
                columnTable.Dispose();
                returnStr += "</select>";
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Inf_E01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }

        /// <summary>
        /// ★是否可写入栏目：专题|审核|标题颜色|副标题|图片|导读|内容|附件|作者|来源|置顶|推荐|是否允许评论|发布时间|SEO优化|外部连接
        /// </summary>
        public static string AColumnItem(string currentStr)
        {
            // Turns a comma list of 1-based item numbers into 16 checkboxes named ColumnItem, one
            // per field a column may allow, and checks the listed ones. "1,7" checks the first and
            // seventh items, and numbers outside 1 to 16 are ignored.
            string returnStr = "";
            try
            {
                string[] arrStr = currentStr.Split(',');
                // Each item's position in this list is its number. The 11th entry is pinning and
                // the 12th is recommending, which is why InfoList looks for "11" and "12" in a
                // column's ColumnItem.
                string itemStr = "专题|审核|标题颜色|副标题|图片|导读|内容|附件|作者|来源|置顶|推荐|是否允许评论|发布时间|SEO优化|外部连接";
                string[] arrItem = itemStr.Split('|');
                for (int i = 0; i < arrItem.Length; i++)
                {
                    // Matching is on whole tokens, so "11" does not also check item 1. A token
                    // with spaces around the number does not match.
                    if (Array.IndexOf(arrStr, Convert.ToString(i + 1)) > -1)
                    {
                        returnStr += "<input name=\"ColumnItem\" type=\"checkbox\" id=\"ColumnItem" + (i + 1) + "\"  value=\"" + (i + 1) + "\" checked=\"checked\" />" + arrItem[i].ToString() + "&nbsp;";
                    }
                    else
                    {
                        returnStr += "<input name=\"ColumnItem\" type=\"checkbox\" id=\"ColumnItem" + (i + 1) + "\"  value=\"" + (i + 1) + "\" />" + arrItem[i].ToString() + "&nbsp;";
                    }
                    // A line break follows the ninth checkbox, since i is zero-based, which splits
                    // the 16 items into rows of 9 and 7.
                    if (i == 8)
                    {
                        returnStr += "<br/>";
                    }
                }
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Inf_E02<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }

        /// <summary>
        /// ★获取下一条栏目序号（增加入栏目时使用）
        /// </summary>
        /// <param name="mParentID">父栏目ID</param>
        public static int GetOrderID(int mParentID)
        {
            // Returns the OrderID for a new column under mParentID and opens a gap for it. It
            // takes r, the last OrderID in the parent's subtree (or the largest OrderID overall
            // when mParentID is 0), moves every later row down one slot, and returns r + 1.
            // Example: a parent at 4 whose subtree ends at 6, with other rows at 7 to 9, turns
            // those rows into 8 to 10, and the new column gets 7. An empty table gives r = 0 and a
            // result of 1.
            int returnID = 0;
            try
            {
                returnID = GetOrderID_Rec(mParentID);
                // Shifting first frees slot r + 1. Without it, the new column would share an
                // OrderID with the row that followed the subtree.
                renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "update [renveNia_Column] set [OrderID]=[OrderID]+1 where [OrderID]>" + returnID + "");
                returnID = returnID + 1;
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Inf_C02<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnID;
        }

        /// <summary>
        /// ★获取下一条栏目序号（修改栏目时使用）
        /// </summary>
        public static int GetOrderID(int mColumnID, int mParentID)
        {
            // Used when a column's parent may change. It works out the column's new OrderID and
            // shifts the rows in between by one slot, but it does not write the column's own
            // OrderID, which is returned to the caller instead.
            int returnID = 0;
            try
            {
                // newID is the end of the target parent's subtree, and currentID is the column's
                // present slot. If the parent is unchanged, or the two slots already match, the
                // current slot is kept and nothing moves.
                int newID = GetOrderID_Rec(mParentID);
                int currentID = (int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select [OrderID] from [renveNia_Column] where [ColumnID]=" + mColumnID + "");
                int currentParentID = (int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select [ParentID] from [renveNia_Column] where [ColumnID]=" + mColumnID + "");

                // Each branch below shifts rows by exactly one slot, matching the single row this
                // method returns a slot for. Rows of the column's descendants are not moved here.
                if (currentParentID == mParentID | currentID == newID)
                {
                    returnID = currentID;
                }
                else if (currentID < newID)
                {
                    // When the column moves later, the rows after currentID up to newID shift back
                    // one and the column takes newID. Example: currentID 3 and newID 8 turn rows 4
                    // to 8 into 3 to 7, and the column takes 8.
                    returnID = newID;
                    renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "update [renveNia_Column] set [OrderID]=[OrderID]-1 where [OrderID]>" + currentID + " and [OrderID]<" + (newID + 1) + "");
                }
                else if (currentID > newID)
                {
                    // When the column moves earlier, the rows after newID and before currentID
                    // shift forward one and the column takes newID + 1. Example: currentID 9 and
                    // newID 4 turn rows 5 to 8 into 6 to 9, and the column takes 5.
                    returnID = newID + 1;
                    renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "update [renveNia_Column] set [OrderID]=[OrderID]+1 where [OrderID]>" + newID + " and [OrderID]<" + currentID + "");
                }
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Inf_E03<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnID;
        }

        /// <summary>
        /// ★获取下一条栏目序号（递归）
        /// </summary>
        /// <param name="mParentID">父栏目ID</param>
        private static int GetOrderID_Rec(int mParentID)
        {
            // Returns the OrderID of the last row in the subtree rooted at mParentID. It keeps
            // stepping into the child with the highest OrderID until it reaches a column with no
            // children. Example: column 2 has children at OrderIDs 3 and 5, and the child at 5 has
            // one child at 6, so the result is 6. A column with no children returns its own
            // OrderID.
            int returnID = 0;
            try
            {
                if (mParentID == 0)
                {
                    try
                    {
                        // With mParentID 0 the whole table counts as one subtree, so the largest
                        // OrderID is returned. If this query yields nothing castable to int, as
                        // with an empty table, the empty catch leaves the result at 0.
                        returnID = (int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select top 1 [OrderID] from [renveNia_Column]  order by [OrderID] DESC");
                    }
                    catch { }
                }
                else
                {
                    // A child count above zero means the subtree continues below this column, so
                    // the walk goes on. Zero means this column is the subtree's last row.
                    int isChild = (int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select count(*) from [renveNia_Column] where [ParentID]=" + mParentID + "");
                    if (isChild > 0)
                    {
                        // Only the child with the highest OrderID is followed, because under the
                        // contiguous ordering its subtree holds the last rows of the parent's
                        // subtree.
                        returnID = GetOrderID_Rec((int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select top 1 [ColumnID] from [renveNia_Column] where [ParentID]=" + mParentID + " order by [OrderID] DESC"));
                    }
                    else
                    {
                        returnID = (int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select [OrderID] from [renveNia_Column] where [ColumnID]=" + mParentID + "");
                    }
                }
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Inf_E03<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnID;
        }

        /// <summary>
        /// ★栏目管理
        /// </summary>
        public static string ColumnList()
        {
            // Renders the column-management table. Every column appears in tree order with the
            // same indentation and icons as InfoIndex, plus its ID and its full directory path.
            // Each row has move-up, move-down, delete and modify actions.
            string returnStr = "";
            try
            {
                returnStr += "<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\" id=\"GridView1\" style=\"width:100%;\">";
                returnStr += "<tr onmouseover=\"bgColor='#e8eaeb';\" onmouseout=\"bgColor='#FFFFFF';\" >";
                returnStr += "<td class=\"t_title\" width=\"30\"><input  type=\"checkbox\" onClick=\"javascript:selectAll(this);\" title=\"选择/不选&nbsp;&nbsp;本页所有内容\"></td>";
                returnStr += "<td class=\"t_title\" >名称</td>";
                returnStr += "<td class=\"t_title\" >目录</td>";
                returnStr += "<td class=\"t_title\" >操作</td>";
                returnStr += "</tr>";

                SqlDataReader columnTable = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "SELECT  * FROM [renveNia_Column]  ORDER BY  [OrderID],[ColumnID]");

                while (columnTable.Read())
                {
                    returnStr += "<tr onmouseover=\"bgColor='#fbf9d0';\" onmouseout=\"bgColor='#FFFFFF';\"  style=\"cursor:pointer;\">\n";
                    returnStr += "<td class=\"t_row\"><input name=\"ColumnID\" type=\"checkbox\" id=\"ColumnID\" value=\"" + columnTable["ColumnID"].ToString() + "\" onClick=\"javascript:chkRow(this);\" title=\"选择/不选\"></td>\n";
                    string tempStr = "";
                    if (Convert.ToInt32(columnTable["Depth"].ToString()) > 0)
                    {
                        // Uses the same connector rule as InfoIndex: Depth d above 0 gives d-1
                        // line images and then an end image.
                        for (int k = 1; k < Convert.ToInt32(columnTable["Depth"].ToString()); k++)
                        {
                            tempStr += "<img src=\"../Skin/tree/line.gif\"  border=\"0\" align=\"absmiddle\" />";
                        }
                        tempStr += "<img src=\"../Skin/tree/end.gif\"  border=\"0\" align=\"absmiddle\" />";
                    }

                    // The per-row child count picks the folder or page icon, as in InfoIndex.
                    int isChild = (int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select count(*) From [renveNia_Column] where [ParentID]=" + Convert.ToInt32(columnTable["ColumnID"].ToString()));
                    if (isChild > 0)
                    {
                        tempStr += "<img src=\"../Skin/tree/more.gif\"  border=\"0\" />";
                    }
                    else
                    {
                        tempStr += "<img src=\"../Skin/tree/page.gif\"  border=\"0\"  />";
                    }

                    returnStr += "<td class=\"t_row\" ><img src=\"../Skin/tree/ColumnType" + columnTable["ColumnType"].ToString() + ".gif\"  border=\"0\" align=\"absmiddle\" />" + tempStr + renveNia_Function.OutputText(columnTable["ColumnName"].ToString()) + "&nbsp;(" + columnTable["ColumnID"].ToString() + ")</td>\n";
                    // GetDir walks up through the parents with one query per level. It returns the
                    // path with this column's own directory shown in red.
                    returnStr += "<td class=\"t_row\" >" + GetDir(Convert.ToInt32(columnTable["ColumnID"].ToString())) + "</td>\n";
                    returnStr += "<td class=\"t_row\" >";
                    // These SortStatus values match the branches of ColumnSort: 1 moves the column
                    // up, and any other value moves it down.
                    returnStr += "[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('?ColumnID=" + columnTable["ColumnID"].ToString() + "&SortStatus=1');return false;\" >上移</a>]&nbsp;&nbsp;&nbsp;&nbsp;";
                    returnStr += "[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('?ColumnID=" + columnTable["ColumnID"].ToString() + "&SortStatus=2');return false;\" >下移</a>]&nbsp;&nbsp;&nbsp;&nbsp;";
                    returnStr += "[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('?delID=" + columnTable["ColumnID"].ToString() + "');return false;\" >删除</a>]&nbsp;&nbsp;&nbsp;&nbsp;";
                    returnStr += "[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('ColumnModify.aspx?ColumnID=" + columnTable["ColumnID"].ToString() + "');return false;\" >修改</a>]";
                    returnStr += "</td>\n";
                    returnStr += "</tr>\n";
                }
                columnTable.Close();
                columnTable.Dispose();
                returnStr += "</table>\n";
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Inf_E04<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }

        /// <summary>
        /// ★栏目排序
        /// </summary> 
        public static void ColumnSort(int mColumnID, int mSortStatus)
        {
            // Swaps a column with its neighbouring sibling, moving each whole subtree as one block
            // so the OrderID sequence stays contiguous. An mSortStatus of 1 means up, and any
            // other value means down.
            try
            {
                // Both values are read before any update. They locate the column and limit the
                // neighbour search to siblings under the same ParentID.
                int currentID = (int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select [OrderID] from [renveNia_Column] where [ColumnID]=" + mColumnID + "");
                int currentParentID = (int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select [ParentID] from [renveNia_Column] where [ColumnID]=" + mColumnID + "");
                if (mSortStatus == 1)
                {
                    int before = 0;
                    try
                    {
                        // The previous sibling is the one under the same parent with the highest
                        // OrderID below the current one. When none exists, before stays 0 (the
                        // empty catch absorbs a failed cast), and the "already first" branch runs.
                        before = (int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select top 1 [ColumnID] from [renveNia_Column] where [ParentID]=" + currentParentID + " and  [OrderID]<" + currentID + " order by [OrderID] DESC");
                    }
                    catch { }
                    if (before != 0)
                    {
                        // Block sizes and ID lists are all taken before either update, because
                        // GetNum and AGetColumnID read the current OrderIDs and would give wrong
                        // ranges once one block had moved. Example: a previous sibling at 3 with 2
                        // rows (3, 4) and a current column at 5 with 3 rows (5 to 7). The current
                        // rows move to 3 to 5, and the previous rows move to 6 and 7.
                        int currentNum = GetNum(mColumnID);
                        int beforeNum = GetNum(before);
                        string currentIDList = AGetColumnID(mColumnID);
                        string beforeIDList = AGetColumnID(before);
                        // The column's block moves back by the previous block's size, and the
                        // previous block moves forward by the column's size. The two blocks trade
                        // places without touching rows outside them.
                        renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "update [renveNia_Column] set [OrderID]=[OrderID]-" + beforeNum + " where [ColumnID] in (" + currentIDList + ")");
                        renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "update [renveNia_Column] set [OrderID]=[OrderID]+" + currentNum + " where [ColumnID] in (" + beforeIDList + ")");
                    }
                    else
                    {
                        // At the top of its sibling group the page receives an alert script that
                        // returns to ColumnShow.aspx, and the response ends.
                        HttpContext.Current.Response.Write("<script type=\"text/javascript\">alert(\"此栏目已在最前面，无法移动\");window.location.href=\"ColumnShow.aspx\";</script>");
                        HttpContext.Current.Response.End();
                    }
                }
                else
                {
                    int after = 0;
                    try
                    {
                        // The next sibling is the one under the same parent with the lowest
                        // OrderID above the current one. When none exists, after stays 0, and the
                        // "already last" branch runs.
                        after = (int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select top 1 [ColumnID] from [renveNia_Column] where [ParentID]=" + currentParentID + " and  [OrderID]>" + currentID + " order by [OrderID]");
                    }
                    catch { }
                    if (after != 0)
                    {
                        // This mirrors the move-up case: sizes and ID lists are captured first.
                        // Then the column's block moves forward by the next block's size, and the
                        // next block moves back by the column's size. Example: a column at 3 with
                        // 2 rows and a next sibling at 5 with 1 row. The column's rows become 4
                        // and 5, and the next row becomes 3.
                        int currentNum = GetNum(mColumnID);
                        int afterNum = GetNum(after);
                        string currentIDList = AGetColumnID(mColumnID);
                        string afterIDList = AGetColumnID(after);

                        renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "update [renveNia_Column] set [OrderID]=[OrderID]+" + afterNum + " where [ColumnID] in (" + currentIDList + ")");
                        renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "update [renveNia_Column] set [OrderID]=[OrderID]-" + currentNum + " where [ColumnID] in (" + afterIDList + ")");
                    }
                    else
                    {
                        HttpContext.Current.Response.Write("<script type=\"text/javascript\">alert(\"此栏目已在最后面，无法移动\");window.location.href=\"ColumnShow.aspx\";</script>");
                        HttpContext.Current.Response.End();
                    }
                }
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Inf_C05<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
        }
        private static string AGetColumnID(int mColumnID)
        {
            // Returns a comma list of the ColumnIDs whose OrderID lies between the column's own
            // and the end of its subtree, inclusive. Under the contiguous ordering, that is the
            // column plus all its descendants. Example: a column at 5 whose subtree ends at 7
            // gives the IDs of the rows at 5, 6 and 7.
            string returnStr = "";
            try
            {
                int a = (int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select [OrderID] from [renveNia_Column] where [ColumnID]=" + mColumnID);
                int b = GetOrderID_Rec(mColumnID);
                SqlDataReader dr = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select [ColumnID]  from [renveNia_Column] where [OrderID] between " + a + " and " + b);
                while (dr.Read())
                {
                    returnStr += dr["ColumnID"].ToString() + ",";
                }
                dr.Close(); dr.Dispose();
                // Drops the trailing comma. When the column exists its own row is inside the
                // range, so the list is not empty.
                returnStr = returnStr.Substring(0, returnStr.Length - 1);
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Inf_E05<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }
        private static int GetNum(int mColumnID)
        {
            // Counts the rows in the column's subtree, the column included, as 1 + (last OrderID −
            // own OrderID). A column at 5 whose subtree ends at 7 gives 3, and a column with no
            // children gives 1.
            int returnNum = 1;
            try
            {
                int a = (int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select [OrderID] from [renveNia_Column] where [ColumnID]=" + mColumnID);
                int b = GetOrderID_Rec(mColumnID);
                returnNum += b - a;
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Inf_E05<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnNum;
        }

        /// <summary>
        /// ★栏目删除
        /// </summary>
        /// <param name="mColumnID">栏目ID</param>
        public static void ColumnDel(int mColumnID)
        {
            // Removes one column: its row, its slot in the OrderID sequence, and its info rows
            // with their files. It then rebuilds every column's arrChildID. Child columns are not
            // deleted by this method.
            try
            {
                // The OrderID is read before the delete, because the row is gone afterwards and
                // the value is needed to close the gap.
                int currentID = (int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select [OrderID] from [renveNia_Column] where [ColumnID]=" + mColumnID + "");
                renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "delete from [renveNia_Column] where [ColumnID]=" + mColumnID + "");
                // Every row after the deleted slot moves back one, so deleting the column at 4
                // turns 5, 6 and 7 into 4, 5 and 6.
                renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "update [renveNia_Column] set [OrderID]=[OrderID]-1 where [OrderID] > " + currentID + "");
                //删除文件图片和附件
                SqlDataReader dr = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select [InfoPic],[AnnexPath],[VisitURL] from [renveNia_Info] where [ColumnID]=" + mColumnID);
                while (dr.Read())
                {
                    renveNia_Function.FileDelete(dr["InfoPic"].ToString());
                    renveNia_Function.FileDelete(dr["AnnexPath"].ToString());
                    renveNia_Function.FileDelete(dr["VisitURL"].ToString());
                }
                dr.Close();
                dr.Dispose();
                renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "delete from [renveNia_Info] where [ColumnID]=" + mColumnID + "");
                // arrChildID is rebuilt for every column, not only the former parent, because the
                // removed ID may appear in any ancestor's list.
                AarrChildID();
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Inf_E06<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
        }

        /// <summary>
        /// ★更新栏目下级栏目子栏目集合arrChildID
        /// </summary>
        public static void AarrChildID() {
            // Recomputes arrChildID for every column in tree order and writes each value back with
            // its own update, while the reader over all columns stays open.
            try
            {
                SqlDataReader dr = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select * from [renveNia_Column] order by [OrderID],[ColumnID]");
                while (dr.Read()) {
                    // The stored value is the column's own ID followed by all its descendant IDs,
                    // such as "1,2,4,3". Built from integer IDs, it holds only digits and commas.
                    renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "update [renveNia_Column] set [arrChildID]='" + AarrChildID_Get(Convert.ToInt32(dr["ColumnID"].ToString())) + "' where [ColumnID]=" + Convert.ToInt32(dr["ColumnID"].ToString()) + "");
                }
                dr.Close(); dr.Dispose();
            }
            catch (Exception ex) {
                HttpContext.Current.Response.Write("Inf_E07<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
        }
        private static string AarrChildID_Get(int indexID)
        {
            // Strips the trailing comma left by the recursive builder. A column with no children
            // yields only its own ID, such as "7".
            string returnStr = "";
            try
            {
                returnStr = AarrChildID_Get_Rec("", indexID);
                returnStr = returnStr.Substring(0, returnStr.Length - 1);
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Inf_E07<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }
        private static string AarrChildID_Get_Rec(string returnStr,int indexID) {
            // Each call first appends its own ID. The shown calls always pass an empty string and
            // append the returned text, so every ID appears once in the combined result.
            returnStr += indexID+",";
            try
            {
                // Children are read without ORDER BY, so sibling IDs come out in whatever order
                // SQL Server returns. Example: column 1 with children 2 (which has child 4) and 3
                // gives "1,2,4,3," when 2 comes back first.
                SqlDataReader dr = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select * From [renveNia_Column] where [ParentID]=" + indexID);
                while (dr.Read())
                {
                    // A child with children of its own is handled by recursion, which adds the
                    // child's ID first. A leaf child is appended directly, so each descendant is
                    // added exactly once.
                    int isChild = (int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select count(*) From [renveNia_Column] where [ParentID]=" + Convert.ToInt32(dr["ColumnID"].ToString()) + "");
                                        
                    if (isChild > 0)
                    {
                        returnStr += AarrChildID_Get_Rec("", Convert.ToInt32(dr["ColumnID"].ToString()));
                    }
                    else
                    {
                        returnStr += dr["ColumnID"].ToString() + ",";
                    }
                }
                dr.Close(); dr.Dispose();
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Inf_E07<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }
        /// <summary>
        /// ★信息列表
        /// </summary>
        public static string InfoList(int mColumnID,int currentPage)
        {
            // Renders one page of a column's info rows, 15 per page, newest PubTime first, and
            // only rows with Deleted=0. The pin and recommend toggles appear only when the
            // column's ColumnItem enables them.
            string returnStr = "";
            int pagesize = 15;
            try
            {
                // ColumnItem is read as a comma list of item numbers in AColumnItem's numbering. A
                // column with no row gives nothing to split, so the Inf_F01 catch runs.
                string ColumnItem=(string)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select [ColumnItem] from [renveNia_Column] where [ColumnID]=" + mColumnID + "");
                string[] arrStr = ColumnItem.Split(',');
                // The page count works as in LabelList but counts only this column's rows with
                // Deleted=0.
                int totalrec = ((int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "SELECT count(*) FROM [renveNia_Info] where [Deleted]=0 and [ColumnID]=" + mColumnID) + pagesize - 1) / pagesize;
                // The skip subquery repeats the outer query's column filter, Deleted filter and
                // PubTime DESC, InfoID DESC order. InfoID fixes the order among equal publish
                // times, so rows do not shift between pages.
                String tableStr = "SELECT TOP " + pagesize + " * FROM [renveNia_Info] WHERE [Deleted]=0 and [ColumnID]=" + mColumnID + " and ([InfoID] NOT IN (SELECT TOP " + pagesize * (currentPage - 1) + " [InfoID] FROM [renveNia_Info] where [Deleted]=0 and [ColumnID]=" + mColumnID + " ORDER BY [PubTime] DESC,[InfoID] DESC)) ORDER BY  [PubTime] DESC,[InfoID] DESC";
                returnStr += "<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\" id=\"GridView1\" style=\"width:100%;\">";
                returnStr += "<tr onmouseover=\"bgColor='#e8eaeb';\" onmouseout=\"bgColor='#FFFFFF';\" >";
                returnStr += "<td class=\"t_title\" width=\"30\"><input  type=\"checkbox\" onClick=\"javascript:selectAll(this);\" title=\"选择/不选&nbsp;&nbsp;本页所有内容\"></td>";		
                returnStr += "<td class=\"t_title\" >标题</td>";
                returnStr += "<td class=\"t_title\" >发布时间</td>";
                returnStr += "<td class=\"t_title\" >操作</td>";
                returnStr += "</tr>";

                SqlDataReader Table = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, tableStr);

                while (Table.Read())
                {
                    returnStr += "<tr onmouseover=\"bgColor='#fbf9d0';\" onmouseout=\"bgColor='#FFFFFF';\"  style=\"cursor:pointer;\">\n";
                    returnStr += "<td class=\"t_row\"><input name=\"InfoID\" type=\"checkbox\" id=\"InfoID\" value=\"" + Table["InfoID"].ToString() + "\" onClick=\"javascript:chkRow(this);\" title=\"选择/不选\"></td>\n";
                    string tempStr = "";
                    // Pinned rows get an orange tag and recommended rows a red tag, and a row can
                    // carry both.
                    if(Convert.ToInt32(Table["IsTop"].ToString())==1){
                        tempStr += "<font color=\"#FF6600\">顶</font>&nbsp;";
                    }
                    if (Convert.ToInt32(Table["IsElite"].ToString()) == 1)
                    {
                        tempStr += "<font color=\"#ff0000\">荐</font>&nbsp;";
                    }
                    returnStr += "<td class=\"t_row\" ><a href=\"" + Table["VisitURL"] + "\"  target=\"_blank\">" + tempStr + renveNia_Function.OutputText(Table["Title"].ToString()) + "</a>&nbsp;<span style=\"color: #999999;\">(点击：" + Table["ViewCount"].ToString() + "次)</span></td>\n";
                    // {0:G} prints the publish time as a general date with long time in the
                    // server's current culture.
                    returnStr += "<td class=\"t_row\" >" + String.Format("{0:G}", Convert.ToDateTime(Table["PubTime"].ToString())) + "</td>\n";
                    returnStr += "<td class=\"t_row\" >";
                    returnStr += "[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('?ColumnID=" + mColumnID + "&Page=" + currentPage + "&delID=" + Table["InfoID"].ToString() + "');return false;\" >删除</a>]&nbsp;&nbsp;&nbsp;&nbsp;";
                    // "11" is the pin item in AColumnItem's numbering. The link offers the
                    // opposite of the row's current IsTop value and keeps ColumnID and Page in the
                    // query string.
                    if (Array.IndexOf(arrStr, "11") > -1)
                    {//可置顶	
                        if (Convert.ToInt32(Table["IsTop"].ToString()) == 1)
                        {
                            returnStr += "[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('?ColumnID=" + mColumnID + "&Page=" + currentPage + "&InfoID=" + Table["InfoID"].ToString() + "&IsTop=0');return false;\" >消顶</a>]&nbsp;&nbsp;&nbsp;&nbsp;";
                        }
                        else
                        {
                            returnStr += "[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('?ColumnID=" + mColumnID + "&Page=" + currentPage + "&InfoID=" + Table["InfoID"].ToString() + "&IsTop=1');return false;\" >置顶</a>]&nbsp;&nbsp;&nbsp;&nbsp;";
                        }
                    }
                    // "12" is the recommend item, and it uses the same toggle pattern on IsElite.
                    if (Array.IndexOf(arrStr, "12") > -1)
                    {//可推荐
                        if (Convert.ToInt32(Table["IsElite"].ToString()) == 1)
                        {
                            returnStr += "[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('?ColumnID=" + mColumnID + "&Page=" + currentPage + "&InfoID=" + Table["InfoID"].ToString() + "&IsElite=0');return false;\" >消荐</a>]&nbsp;&nbsp;&nbsp;&nbsp;";
                        }
                        else
                        {
                            returnStr += "[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('?ColumnID=" + mColumnID + "&Page=" + currentPage + "&InfoID=" + Table["InfoID"].ToString() + "&IsElite=1');return false;\" >推荐</a>]&nbsp;&nbsp;&nbsp;&nbsp;";
                        }
                    }
                    returnStr += "[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('InfoModify.aspx?InfoID=" + Table["InfoID"].ToString() + "');return false;\" >修改</a>]";
                    returnStr += "</td>\n";
                    returnStr += "</tr>\n";
                }
                Table.Close();
                Table.Dispose();
                returnStr += "<tr>\n";
                returnStr += "<td colspan=\"4\" class=\"t_choose\" >\n";
                returnStr += "<table width=\"100%\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\">\n";
                returnStr += "<tr>\n";
                returnStr += "<td>&nbsp;&nbsp;&nbsp;选择：&nbsp;<a href=\"javascript:selectAll1()\" >全选</a>&nbsp;&nbsp;<a href=\"javascript:selectAll2()\" >无</a>&nbsp;&nbsp;<a href=\"javascript:selectAll3()\" >反选</a></td>\n";
                // The base URL already holds ColumnID and ends in &, so a page parameter added
                // after it keeps the column.
                returnStr += "<td  align=\"right\">" + renveNia_Function.PageShow("?ColumnID=" + mColumnID + "&", totalrec, currentPage) + "&nbsp;&nbsp;&nbsp;&nbsp;</td>\n";
                returnStr += "</tr>\n";
                returnStr += "</table>\n";
                returnStr += "</td>\n";
                returnStr += "</tr>\n";
                returnStr += "</table>\n";
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Inf_F01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }

        /// <summary>
        /// 评论列表
        /// </summary>
        /// <param name="currentPage">当前页数</param>
        public static string CommentList(int currentPage)
        {
            // Renders one page of comments, newest CommentID first. Each comment is joined to its
            // info row for the title and link, pending comments are tagged, and each row has a
            // delete link.
            string returnStr = "";
            int pagesize = 15;
            try
            {
                // The page count and the skip subquery both cover every comment, but the displayed
                // rows come from the join with renveNia_Info. A comment whose InfoID has no info
                // row is therefore counted but never shown.
                int totalrec = ((int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "SELECT count(*) FROM [renveNia_Comment]") + pagesize - 1) / pagesize;
                String tableStr = "SELECT TOP " + pagesize + " [renveNia_Comment].*,[renveNia_Info].[Title],[renveNia_Info].[VisitURL] FROM [renveNia_Comment],[renveNia_Info] WHERE [renveNia_Comment].[InfoID]=[renveNia_Info].[InfoID]  and [CommentID] NOT IN (SELECT TOP " + pagesize * (currentPage - 1) + " [CommentID] FROM [renveNia_Comment]  ORDER BY [CommentID] DESC) ORDER BY  [CommentID] DESC";
                returnStr += "<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\" id=\"GridView1\" style=\"width:100%;\">";
                returnStr += "<tr onmouseover=\"bgColor='#e8eaeb';\" onmouseout=\"bgColor='#FFFFFF';\" >";
                returnStr += "<td class=\"t_title\" width=\"30\"><input  type=\"checkbox\" onClick=\"javascript:selectAll(this);\" title=\"选择/不选&nbsp;&nbsp;本页所有内容\"></td>";
                returnStr += "<td class=\"t_title\" >文章</td>";
                returnStr += "<td class=\"t_title\" >昵称</td>";
                returnStr += "<td class=\"t_title\" >邮箱</td>";
                returnStr += "<td class=\"t_title\" >发布时间</td>";
                returnStr += "<td class=\"t_title\" >操作</td>";
                returnStr += "</tr>";

                SqlDataReader Table = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, tableStr);

                while (Table.Read())
                {
                    returnStr += "<tr onmouseover=\"bgColor='#fbf9d0';\" onmouseout=\"bgColor='#FFFFFF';\"  style=\"cursor:pointer;\">\n";
                    returnStr += "<td class=\"t_row\"><input name=\"CommentID\" type=\"checkbox\" id=\"CommentID\" value=\"" + Table["CommentID"].ToString() + "\" onClick=\"javascript:chkRow(this);\" title=\"选择/不选\"></td>\n";
                    string tempStr = "";
                    // An IsAudit of 0 tags the comment in red as awaiting review.
                    if (Convert.ToInt32(Table["IsAudit"].ToString()) == 0)
                    {
                        tempStr += "<font color=\"#ff0000\">待审</font>&nbsp;";
                    }                    
                    returnStr += "<td class=\"t_row\" ><a href=\"" + Table["VisitURL"].ToString() + "\" target=\"_blank\">" + tempStr + renveNia_Function.OutputText(Table["Title"].ToString()) + "</a></td>\n";
                    // The full comment text becomes the nickname cell's tooltip, HTML-encoded so
                    // that its quotes stay inside the title attribute.
                    returnStr += "<td class=\"t_row\" title=\"说：" + HttpUtility.HtmlEncode(Table["Content"].ToString()) + "\">" + renveNia_Function.OutputText(Table["Nickname"].ToString()) + "</td>\n";
                    returnStr += "<td class=\"t_row\" >" + renveNia_Function.OutputText(Table["Email"].ToString()) + "</td>\n";
                    returnStr += "<td class=\"t_row\" >" + String.Format("{0:G}", Convert.ToDateTime(Table["AddTime"].ToString())) + "</td>\n";
                    returnStr += "<td class=\"t_row\" >";
                    returnStr += "[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('?Page=" + currentPage + "&delID=" + Table["CommentID"].ToString() + "');return false;\" >删除</a>]";
                    returnStr += "</td>\n";
                    returnStr += "</tr>\n";
                }
                Table.Close();
                Table.Dispose();
                returnStr += "<tr>\n";
                returnStr += "<td colspan=\"6\" class=\"t_choose\" >\n";
                returnStr += "<table width=\"100%\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\">\n";
                returnStr += "<tr>\n";
                returnStr += "<td>&nbsp;&nbsp;&nbsp;选择：&nbsp;<a href=\"javascript:selectAll1()\" >全选</a>&nbsp;&nbsp;<a href=\"javascript:selectAll2()\" >无</a>&nbsp;&nbsp;<a href=\"javascript:selectAll3()\" >反选</a></td>\n";
                returnStr += "<td  align=\"right\">" + renveNia_Function.PageShow("?", totalrec, currentPage) + "&nbsp;&nbsp;&nbsp;&nbsp;</td>\n";
                returnStr += "</tr>\n";
                returnStr += "</table>\n";
                returnStr += "</td>\n";
                returnStr += "</tr>\n";
                returnStr += "</table>\n";
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Inf_E01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }

        /// <summary>
        /// 评论删除
        /// </summary>
        public static void CommentDel(string ACommentID)
        {
            // Deletes the given comments one at a time. For each one, it regenerates the static
            // page of the info it belonged to and lowers that info's CommentCount by one.
            try
            {
                // Uses the same numeric filtering as SpecialDel. An empty result leaves the IN
                // list empty, and the catch reports Dia_F02.
                ACommentID = SafeIDList(ACommentID);
                // Reading the comments first supplies each one's InfoID, which is gone once the
                // row is deleted. Duplicate IDs in the list match a single row, so each comment
                // lowers the count only once.
                SqlDataReader dr = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select * from [renveNia_Comment] where [CommentID] in (" + ACommentID + ")");
                while (dr.Read())
                {
                    renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "delete from  [renveNia_Comment] where [CommentID]=" + Convert.ToInt32(dr["CommentID"].ToString()) + "");
                    // HtmlInfo runs after this comment's row is deleted and before its info's
                    // CommentCount is lowered.
                    renveNia_Html.HtmlInfo(Convert.ToInt32(dr["InfoID"].ToString()));
                    renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "update [renveNia_Info] set [CommentCount]=[CommentCount]-1 where [InfoID]=" + Convert.ToInt32(dr["InfoID"].ToString()) + "");
                }
                dr.Close();
                dr.Dispose();
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Dia_F02<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
        }

        /// <summary>
        /// ★留言列表
        /// </summary>
        /// <param name="currentPage">当前页数</param>
        public static string MsgList(int currentPage)
        {
            // Renders one page of messages, newest AddTime first with MsgID breaking ties, and
            // gives each row a delete link and an audit toggle.
            string returnStr = "";
            int pagesize = 15;
            try
            {
                int totalrec = ((int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "SELECT count(*) FROM [renveNia_Msg]") + pagesize - 1) / pagesize;
                String tableStr = "SELECT TOP " + pagesize + " * FROM [renveNia_Msg] WHERE  ([MsgID] NOT IN (SELECT TOP " + pagesize * (currentPage - 1) + " [MsgID] FROM [renveNia_Msg]  ORDER BY [AddTime] DESC,[MsgID] DESC)) ORDER BY  [AddTime] DESC,[MsgID] DESC";
                returnStr += "<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\" id=\"GridView1\" style=\"width:100%;\">";
                returnStr += "<tr onmouseover=\"bgColor='#e8eaeb';\" onmouseout=\"bgColor='#FFFFFF';\" >";
                returnStr += "<td class=\"t_title\" width=\"30\"><input  type=\"checkbox\" onClick=\"javascript:selectAll(this);\" title=\"选择/不选&nbsp;&nbsp;本页所有内容\"></td>";
                returnStr += "<td class=\"t_title\" >昵称</td>";
                returnStr += "<td class=\"t_title\" >邮箱</td>";
                returnStr += "<td class=\"t_title\" >内容</td>";
                returnStr += "<td class=\"t_title\" >提交时间</td>";
                returnStr += "<td class=\"t_title\" >操作</td>";
                returnStr += "</tr>";

                SqlDataReader Table = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, tableStr);

                while (Table.Read())
                {
                    returnStr += "<tr onmouseover=\"bgColor='#fbf9d0';\" onmouseout=\"bgColor='#FFFFFF';\"  style=\"cursor:pointer;\">\n";
                    returnStr += "<td class=\"t_row\"><input name=\"MsgID\" type=\"checkbox\" id=\"MsgID\" value=\"" + Table["MsgID"].ToString() + "\" onClick=\"javascript:chkRow(this);\" title=\"选择/不选\"></td>\n";
                    string tempStr = "";
                    // An IsAudit of 0 adds a red review tag. The toggle below offers to show a
                    // message (IsAudit=1) or to cancel one that is shown (IsAudit=0).
                    if (Convert.ToInt32(Table["IsAudit"].ToString()) == 0)
                    {
                        tempStr += "<font color=\"#ff0000\">审</font>&nbsp;";
                    }
                    returnStr += "<td class=\"t_row\" >" + tempStr + renveNia_Function.OutputText(Table["Nickname"].ToString()) + "</td>\n";
                    returnStr += "<td class=\"t_row\" >" + renveNia_Function.OutputText(Table["Email"].ToString()) + "</td>\n";
                    returnStr += "<td class=\"t_row\" >" + renveNia_Function.OutputText(Table["Content"].ToString()) + "</td>\n";
                    // AddTime uses the same fixed yyyy-MM-dd HH:mm:ss pattern as SpecialList.
                    returnStr += "<td class=\"t_row\" >" + Convert.ToDateTime(Table["AddTime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss") + "</td>\n";
                    returnStr += "<td class=\"t_row\" >";
                    returnStr += "[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('?Page=" + currentPage + "&delID=" + Table["MsgID"].ToString() + "');return false;\" >删除</a>]&nbsp;&nbsp;&nbsp;&nbsp;";

                    if (Convert.ToInt32(Table["IsAudit"].ToString()) == 1)
                    {
                        returnStr += "[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('?Page=" + currentPage + "&MsgID=" + Table["MsgID"].ToString() + "&IsAudit=0');return false;\" >取消</a>]";
                    }
                    else
                    {
                        returnStr += "[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('?Page=" + currentPage + "&MsgID=" + Table["MsgID"].ToString() + "&IsAudit=1');return false;\" >显示</a>]";
                    }
                    returnStr += "</td>\n";
                    returnStr += "</tr>\n";
                }
                Table.Close();
                Table.Dispose();
                returnStr += "<tr>\n";
                returnStr += "<td colspan=\"6\" class=\"t_choose\" >\n";
                returnStr += "<table width=\"100%\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\">\n";
                returnStr += "<tr>\n";
                returnStr += "<td>&nbsp;&nbsp;&nbsp;选择：&nbsp;<a href=\"javascript:selectAll1()\" >全选</a>&nbsp;&nbsp;<a href=\"javascript:selectAll2()\" >无</a>&nbsp;&nbsp;<a href=\"javascript:selectAll3()\" >反选</a></td>\n";
                returnStr += "<td  align=\"right\">" + renveNia_Function.PageShow("?", totalrec, currentPage) + "&nbsp;&nbsp;&nbsp;&nbsp;</td>\n";
                returnStr += "</tr>\n";
                returnStr += "</table>\n";
                returnStr += "</td>\n";
                returnStr += "</tr>\n";
                returnStr += "</table>\n";
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Inf_E03<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }

        /// <summary>
        /// ★获取栏目绝对目录
        /// </summary>
        private static string GetDir(int mColumnID)
        {
            // Builds a column's directory path from the root down, with the column's own directory
            // wrapped in red font markup. For a column "local" under root "news" the result is
            // "/news/", then "local" in red markup, then a closing "/".
            string returnStr = "";
            try
            {
                // GetDir_Rec returns the directories from the column upward, each followed by "|".
                // Removing the last bar, splitting and reversing puts the root first. A column
                // with no row gives an empty string, and Substring(0, -1) then throws into the
                // catch.
                string returnStr2 = GetDir_Rec("", mColumnID, mColumnID);
                returnStr2 = returnStr2.Substring(0, returnStr2.Length - 1);
                string[] arrStr = returnStr2.Split('|');
                Array.Reverse(arrStr);
                for (int i = 0; i < arrStr.Length; i++)
                {
                    returnStr += "/" + arrStr[i].ToString();
                }
                returnStr += "/";
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Inf_F01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }
        private static string GetDir_Rec(string returnStr, int mColumnID, int tColumnID)
        {
            // Reads one column's ParentID and ColumnDir, appends the directory and a bar, and
            // recurses into the parent until ParentID is 0. mColumnID is the column being read at
            // this step, while tColumnID stays the starting column, so only that column's
            // directory is coloured.
            try
            {
                SqlDataReader columnTable = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select [ParentID],[ColumnDir] from [renveNia_Column] where [ColumnID]=" + mColumnID);
                if (columnTable.Read())
                {
                    if (mColumnID == tColumnID)
                    {
                        returnStr += "<font color=\"#ff0000\">" + renveNia_Function.OutputText(columnTable["ColumnDir"].ToString()) + "</font>|";
                    }
                    else
                    {
                        returnStr += renveNia_Function.OutputText(columnTable["ColumnDir"].ToString()) + "|";
                    }
                    if (Convert.ToInt32(columnTable["ParentID"].ToString()) != 0)
                    {
                        returnStr += GetDir_Rec("", Convert.ToInt32(columnTable["ParentID"].ToString()), tColumnID);
                    }
                }
                // The reader is closed only after the recursive call returns, so one reader stays
                // open for each level of depth.
                columnTable.Close();
                columnTable.Dispose();
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Inf_F01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }

        /// <summary>
        /// ★过滤ID串，只保留数字ID
        /// </summary>
        /// <param name="mIDList">ID串(1,2,3)</param>
        private static string SafeIDList(string mIDList)
        {
            // Keeps the comma-separated pieces that parse as int and joins them again, so " 4,
            // a,-2" gives "4,-2". Null, or text with no numeric piece, returns an empty string,
            // which callers place directly inside IN ( ).
            string returnStr = "";
            if (mIDList == null)
            {
                return returnStr;
            }
            string[] arrStr = mIDList.Split(',');
            for (int i = 0; i < arrStr.Length; i++)
            {
                int id;
                // Trim removes surrounding spaces before parsing. TryParse also accepts a leading
                // sign, so negative IDs are kept, and values beyond the int range are dropped.
                if (int.TryParse(arrStr[i].Trim(), out id))
                {
                    returnStr += id + ",";
                }
            }
            if (returnStr.Length > 0)
            {
                // Removes the comma after the last kept ID; this step is skipped when nothing was
                // kept.
                returnStr = returnStr.Substring(0, returnStr.Length - 1);
            }
            return returnStr;
        }
    }
}
