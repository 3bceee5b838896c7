/*
 * Builds static HTML pages for a content site: it reads template files, expands placeholder tags
 * such as {site:...}, {custom:...}, {column:...} and {info:...} and block tags such as
 * {renvenia:loop(...)}...{/renvenia:loop} from database rows, and writes the result under the web
 * root. Public entry points (HtmlInfo, HtmlColumn, HtmlSpecial, HtmlIndex, HtmlAll,
 * renvenia_search) each pass one template string through a fixed chain of replace steps. Block
 * tags are expanded before the page-level Replace calls, so each listed row gets its own values.
 * Each step takes a string and returns a new one. Most steps report failure by writing a short
 * code plus the exception message to the current response and ending it. HttpContext.Current must
 * be present, because paths are mapped and errors are written through it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.IO;
using System.Text.RegularExpressions;

namespace renveNia.CMS
{
    /// <summary>
    /// renveNia_Html 的摘要说明
    /// </summary>
    public class renveNia_Html
    {
        /// <summary>
        /// The constructor does nothing; every member is static, so callers use the class without
        /// creating an instance.
        /// </summary>
        public renveNia_Html()
        {
        }

        #region 生成html
        /// <summary>
        /// 读取html
        /// </summary>
        /// <param name="HtmlPath"></param>
        /// <returns></returns>
        private static string HtmlRead(string HtmlPath)
        {
            // This message is returned unchanged when the path is empty or reading fails. A
            // missing template therefore produces a page whose body is this text, not an
            // exception.
            string strHtml = "模板不存在!";
            try
            {
                // Only an exactly empty path skips the read. A null path compares as unequal to
                // the empty string, so the read is attempted and any exception is swallowed by the
                // empty catch below.
                if (String.Compare(HtmlPath, "") != 0)
                {
                    System.IO.StreamReader objReader = null;
                    // The template path is a virtual path mapped against the site root, and the
                    // file is decoded as UTF-8.
                    objReader = new System.IO.StreamReader(HttpContext.Current.Server.MapPath(HtmlPath), System.Text.Encoding.GetEncoding("utf-8"));
                    strHtml = objReader.ReadToEnd();
                    objReader.Close();
                    // Removing every line feed puts the whole template on one line. The later
                    // Regex.Matches calls depend on this, because their '.' does not match '\n'; a
                    // block tag written over several lines would otherwise never be found.
                    // Carriage returns are left in the text.
                    strHtml = strHtml.Replace("\n", "");
                }
            }
            catch (Exception)
            {
            }
            return strHtml;
        }
        /// <summary>
        /// 生成html
        /// </summary>
        /// <param name="strHtml"></param>
        /// <param name="dirHtml">形如：/aabb/ccdd/</param>
        /// <param name="fileHtml">形如：aa.html</param>
        private static void HtmlCreate(string strHtml, string dirHtml, string fileHtml)
        {
            // dirHtml is a virtual folder such as /news/. A missing folder is created before
            // writing, and Directory.CreateDirectory also creates any missing parent folders.
            if (!System.IO.Directory.Exists(HttpContext.Current.Server.MapPath(dirHtml)))
            {
                System.IO.Directory.CreateDirectory(HttpContext.Current.Server.MapPath(dirHtml));
            }
            try
            {
                System.IO.StreamWriter objWriter = null;
                // The file name is appended directly to the mapped folder. The false argument
                // opens the file for overwrite rather than append, so a rebuilt page fully
                // replaces the old content.
                objWriter = new System.IO.StreamWriter(HttpContext.Current.Server.MapPath(dirHtml) + fileHtml, false, System.Text.Encoding.GetEncoding("utf-8"));
                objWriter.Write(strHtml);
                objWriter.Flush();
                objWriter.Close();
            }
            catch (Exception err)
            {
                // A write failure stops the request with code Htm_A02 instead of returning.
                // Callers never see a failure through a return value.
                HttpContext.Current.Response.Write("Htm_A02<br/>" + err.Message);
                HttpContext.Current.Response.End();
            }
        }
        #endregion

        #region  搜索标签
        /// <summary>
        /// 搜索标签
        /// </summary>
        /// <param name="strHtml"></param>
        /// <returns></returns>
        public static string renvenia_search(string strHtml)
        {
            // Expands a template outside any article, column or special context. Custom labels go
            // first, so stored label content also passes through the later steps. Then come loop
            // blocks, site fields, top-level column lists (parent 0, nothing marked current) and
            // finally export conditions, which then compare already substituted values.
            // Single-value {column:...} or {info:...} tags outside blocks are left as written.
            try
            {
                strHtml = LabelReplace(strHtml);
                strHtml = renvenia_loop(strHtml);
                strHtml = SiteReplace(strHtml);
                strHtml = renvenia_column(strHtml, 0);
                strHtml = renvenia_export(strHtml);
            }
            catch (Exception ex)
            {
                // Only exceptions that a step does not handle itself reach this handler; it ends
                // the response with Other_A01.
                HttpContext.Current.Response.Write("Other_A01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return strHtml;
        }
        #endregion

        #region 常用标签解析

        #region 站点信息解析
        /// <summary>
        /// 站点信息解析(i)
        /// </summary>
        /// <param name="strHtml"></param>
        /// <returns></returns>
        private static string SiteReplace(string strHtml)
        {
            string returnStr = "";
            try
            {
                // XMLRead on /xml/Config.xml is called once per tag each time this method runs.
                // Every occurrence of each of the three site tags is replaced.
                strHtml = strHtml.Replace("{site:name}", renveNia_Function.XMLRead("/xml/Config.xml", "configuration.SiteName"));
                strHtml = strHtml.Replace("{site:keywords}", renveNia_Function.XMLRead("/xml/Config.xml", "configuration.SiteKey"));
                strHtml = strHtml.Replace("{site:description}", renveNia_Function.XMLRead("/xml/Config.xml", "configuration.SiteDes"));
            }
            catch (Exception error)
            {
                HttpContext.Current.Response.Write("Htm_B01<br/>" + error.Message);
                HttpContext.Current.Response.End();
            }
            returnStr = strHtml;
            return returnStr;
        }
        #endregion

        #region 自定义标签解析
        /// <summary>
        /// 自定义标签解析(i)
        /// </summary>
        /// <param name="strHtml"></param>
        /// <returns></returns>
        private static string LabelReplace(string strHtml)
        {
            string returnStr = "";
            try
            {
                // Every row of renveNia_Label is applied in turn, replacing {custom:LabelName}
                // with the label content passed through OutputText. The replacements run in reader
                // order, so a label whose content contains another {custom:...} tag is expanded
                // only if that other label's row comes later. Loop, column and export tags inside
                // label content are expanded by the steps every caller runs afterwards.
                SqlDataReader customReader = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select * from [renveNia_Label]");
                while (customReader.Read())
                {
                    strHtml = strHtml.Replace("{custom:" + customReader["LabelName"].ToString() + "}", renveNia_Function.OutputText(customReader["LabelContent"].ToString()));
                }
                customReader.Close();
                customReader.Dispose();
            }
            catch (Exception error)
            {
                HttpContext.Current.Response.Write("Htm_B02<br/>" + error.Message);
                HttpContext.Current.Response.End();
            }
            returnStr = strHtml;
            return returnStr;
        }
        #endregion

        #region 栏目信息解析
        /// <summary>
        /// 栏目信息解析(i)
        /// </summary>
        /// <param name="strHtml"></param>
        /// <param name="mColumnID"></param>
        /// <returns></returns>
        private static string ColumnReplace(string strHtml, int mColumnID)
        {
            string returnStr = "";
            try
            {
                // Fills the single-value {column:...} tags for one column ID. An unknown ID leaves
                // every tag in place. {column:current} is not handled here, so it survives for
                // columnReplace to set.
                SqlDataReader ColumnReader = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select * from [renveNia_Column] where [ColumnID]=" + mColumnID);
                if (ColumnReader.Read())
                {
                    strHtml = strHtml.Replace("{column:id}", ColumnReader["ColumnID"].ToString());
                    strHtml = strHtml.Replace("{column:name}", renveNia_Function.OutputText(ColumnReader["ColumnName"].ToString()));
                    strHtml = strHtml.Replace("{column:pic}", renveNia_Function.OutputText(ColumnReader["ColumnPic"].ToString()));
                    strHtml = strHtml.Replace("{column:content}", renveNia_Function.OutputText(ColumnReader["Readme"].ToString()));
                    strHtml = strHtml.Replace("{column:keywords}", renveNia_Function.OutputText(ColumnReader["Keywords"].ToString()));
                    strHtml = strHtml.Replace("{column:description}", renveNia_Function.OutputText(ColumnReader["Description"].ToString()));
                    // Column type 4 links to its ExtLink value. Any other type links to the
                    // VisitURL that the page builders store in the column row.
                    if (Convert.ToInt32(ColumnReader["ColumnType"].ToString()) == 4)
                    {
                        strHtml = strHtml.Replace("{column:link}", ColumnReader["ExtLink"].ToString());
                    }
                    else
                    {
                        strHtml = strHtml.Replace("{column:link}", ColumnReader["VisitURL"].ToString());
                    }
                    //父类
                    SqlDataReader FColumnReader = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select * from [renveNia_Column] where [ColumnID]=" + Convert.ToInt32(ColumnReader["ParentID"].ToString()));
                    // Parent tags are filled only when the ParentID row exists. A top-level column
                    // has ParentID 0, so unless a column with ID 0 exists, {column:fid},
                    // {column:fname} and {column:flink} stay in the output as written.
                    if (FColumnReader.Read())
                    {
                        strHtml = strHtml.Replace("{column:fid}", FColumnReader["ColumnID"].ToString());
                        strHtml = strHtml.Replace("{column:fname}", renveNia_Function.OutputText(FColumnReader["ColumnName"].ToString()));
                        if (Convert.ToInt32(FColumnReader["ColumnType"].ToString()) == 4)
                        {
                            strHtml = strHtml.Replace("{column:flink}", FColumnReader["ExtLink"].ToString());
                        }
                        else
                        {
                            strHtml = strHtml.Replace("{column:flink}", FColumnReader["VisitURL"].ToString());
                        }
                    }
                    FColumnReader.Close();
                    FColumnReader.Dispose();
                }
                ColumnReader.Close();
                ColumnReader.Dispose();
            }
            catch (Exception error)
            {
                HttpContext.Current.Response.Write("Htm_B03<br/>" + error.Message);
                HttpContext.Current.Response.End();
            }
            returnStr = strHtml;
            return returnStr;
        }
        #endregion

        #region 信息信息解析
        /// <summary>
        /// 信息信息解析(i)
        /// </summary>
        /// <param name="strHtml"></param>
        /// <param name="mInfoID"></param>
        /// <param name="TitleLen"></param>
        /// <returns></returns>
        private static string InfoReplace(string strHtml, int mInfoID, int TitleLen)
        {
            string returnStr = "";
            try
            {
                // Fills the {info:...} tags for one article looked up by ID; an ID with no row
                // leaves every tag untouched. Block expanders call this once per row on a copy of
                // their inner template. HtmlInfo calls it once on the whole page after all blocks
                // are done.
                SqlDataReader InfoReader = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select * from [renveNia_Info] where [InfoID]=" + mInfoID);
                if (InfoReader.Read())
                {
                    strHtml = strHtml.Replace("{info:id}", InfoReader["InfoID"].ToString());
                    strHtml = strHtml.Replace("{info:color}", InfoReader["TitleColor"].ToString());
                    // A TitleLen of 0 keeps the full title. Any other value is passed to stringCut
                    // along with the OutputText result.
                    if (TitleLen == 0)
                    {
                        strHtml = strHtml.Replace("{info:title}", renveNia_Function.OutputText(InfoReader["Title"].ToString()));
                    }
                    else
                    {
                        strHtml = strHtml.Replace("{info:title}", renveNia_Function.stringCut(renveNia_Function.OutputText(InfoReader["Title"].ToString()), TitleLen));
                    }
                    strHtml = strHtml.Replace("{info:subtitle}", InfoReader["SubTitle"].ToString());
                    strHtml = strHtml.Replace("{info:pic}", InfoReader["InfoPic"].ToString());
                    // Plain {info:intro} is replaced before InfoIntroReplace runs. The two do not
                    // collide, because the length form {info:intro(n)} does not contain the text
                    // {info:intro}.
                    strHtml = strHtml.Replace("{info:intro}", renveNia_Function.OutputText(InfoReader["Intro"].ToString()));
                    strHtml = strHtml.Replace("{info:content}", renveNia_Function.OutputText(InfoReader["Content"].ToString()));
                    strHtml = strHtml.Replace("{info:annex}", renveNia_Function.OutputText(InfoReader["AnnexPath"].ToString()));
                    strHtml = strHtml.Replace("{info:author}", renveNia_Function.OutputText(InfoReader["Author"].ToString()));
                    strHtml = strHtml.Replace("{info:copyfrom}", renveNia_Function.OutputText(InfoReader["CopyFrom"].ToString()));
                    // PubTime is shown in two fixed formats, a full timestamp and a date only.
                    // Both go through Convert.ToDateTime on the field's string form, which parses
                    // using the current culture.
                    strHtml = strHtml.Replace("{info:time}", Convert.ToDateTime(InfoReader["PubTime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss"));
                    strHtml = strHtml.Replace("{info:date}", Convert.ToDateTime(InfoReader["PubTime"].ToString()).ToString("yyyy-MM-dd"));
                    strHtml = strHtml.Replace("{info:keywords}", renveNia_Function.OutputText(InfoReader["Keywords"].ToString()));
                    strHtml = strHtml.Replace("{info:description}", renveNia_Function.OutputText(InfoReader["Description"].ToString()));
                    strHtml = InfoIntroReplace(strHtml, renveNia_Function.OutputText(InfoReader["Intro"].ToString()));
                    // An empty ExtLink means the article uses its generated page, so VisitURL is
                    // used. Any non-empty ExtLink replaces it as the link.
                    if (String.Compare(InfoReader["ExtLink"].ToString(), "") == 0)
                    {
                        strHtml = strHtml.Replace("{info:link}", InfoReader["VisitURL"].ToString());
                    }
                    else
                    {
                        strHtml = strHtml.Replace("{info:link}", InfoReader["ExtLink"].ToString());
                    }
                    // View and comment counts are not written into the static page. Instead a
                    // script tag is emitted that fetches the count from the server each time the
                    // page is viewed. The plain views tag is replaced first. It does not match
                    // inside {info:views_tj}, because there the text continues with an underscore
                    // instead of a closing brace.
                    strHtml = strHtml.Replace("{info:views}", "<script type=\"text/javascript\" src=\"/common/ViewCount.aspx?ID=" + InfoReader["InfoID"].ToString() + "\"></script>");
                    strHtml = strHtml.Replace("{info:views_tj}", "<script type=\"text/javascript\" src=\"/common/ViewCount.aspx?ID=" + InfoReader["InfoID"].ToString() + "&tj=true\"></script>");
                    strHtml = strHtml.Replace("{info:comments}", "<script type=\"text/javascript\" src=\"/common/CommentCount.aspx?ID=" + InfoReader["InfoID"].ToString() + "\"></script>");
                }
                InfoReader.Close();
                InfoReader.Dispose();
            }
            catch (Exception error)
            {
                HttpContext.Current.Response.Write("Htm_B04<br/>" + error.Message);
                HttpContext.Current.Response.End();
            }
            returnStr = strHtml;
            return returnStr;
        }
        #endregion

        #region 简介截取解析
        /// <summary>
        /// 简介截取(i)
        /// </summary>
        /// <param name="returnStr"></param>
        /// <param name="mIntro"></param>
        /// <returns></returns>
        private static string InfoIntroReplace(string returnStr, string mIntro)
        {
            try
            {
                // Matches every {info:intro(n)} tag and replaces it with the intro cut by
                // stringCut using n. The number is found by fixed offsets: '(' is always at index
                // 11 of the match, so the substring starts at 12 and its length is the index of
                // ')' minus 12. For {info:intro(50)}, ')' is at 14, which gives length 2 and the
                // text 50.
                string preStr = "\\{info:intro\\(.*?\\)\\}";
                MatchCollection mc = Regex.Matches(returnStr, preStr);
                foreach (Match mnext in mc)
                {
                    // A non-numeric n makes Convert.ToInt32 throw, and the response ends with
                    // Htm_C05.
                    string IntroStr = renveNia_Function.stringCut(mIntro, Convert.ToInt32(mnext.ToString().Substring(mnext.ToString().IndexOf("(") + 1, mnext.ToString().IndexOf(")") - 12).Trim()));
                    // String.Replace swaps every identical copy of the tag at once. A repeated tag
                    // is handled by its first match, and later matches find nothing left to
                    // replace.
                    returnStr = returnStr.Replace(mnext.ToString(), IntroStr);
                }
            }
            catch (Exception error)
            {
                HttpContext.Current.Response.Write("Htm_C05<br/>" + error.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }
        #endregion

        #region 专题信息解析
        /// <summary>
        /// 专题信息解析（i）
        /// </summary>
        /// <param name="strHtml"></param>
        /// <param name="mSpecialID"></param>
        /// <returns></returns>
        private static string SpecialReplace(string strHtml, int mSpecialID)
        {
            string returnStr = "";
            try
            {
                // Fills the {special:...} tags for one special by ID; an unknown ID leaves the
                // tags unchanged. HtmlSpecial_Single calls this once for each page it writes.
                SqlDataReader SpecialReader = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select * from [renveNia_Special] where [SpecialID]=" + mSpecialID);
                if (SpecialReader.Read())
                {
                    strHtml = strHtml.Replace("{special:id}", SpecialReader["SpecialID"].ToString());
                    strHtml = strHtml.Replace("{special:link}", SpecialReader["VisitURL"].ToString());
                    strHtml = strHtml.Replace("{special:name}", renveNia_Function.OutputText(SpecialReader["SpecialName"].ToString()));
                    strHtml = strHtml.Replace("{special:pic}", renveNia_Function.OutputText(SpecialReader["SpecialPic"].ToString()));
                    strHtml = strHtml.Replace("{special:content}", renveNia_Function.OutputText(SpecialReader["Readme"].ToString()));
                    strHtml = strHtml.Replace("{special:keywords}", renveNia_Function.OutputText(SpecialReader["Keywords"].ToString()));
                    strHtml = strHtml.Replace("{special:description}", renveNia_Function.OutputText(SpecialReader["Description"].ToString()));
                }
                SpecialReader.Close();
                SpecialReader.Dispose();
            }
            catch (Exception error)
            {
                HttpContext.Current.Response.Write("Htm_B05<br/>" + error.Message);
                HttpContext.Current.Response.End();
            }
            returnStr = strHtml;
            return returnStr;
        }
        #endregion

        #region 评论内容解析
        /// <summary>
        /// 评论内容解析
        /// </summary>
        /// <param name="strHtml"></param>
        /// <param name="mCommentID"></param>
        /// <returns></returns>
        private static string CommentReplace(string strHtml, int mCommentID)
        {
            string returnStr = "";
            try
            {
                // Fills the {comment:...} tags from one comment row. FcommentReplace calls this
                // once per selected comment on a fresh copy of the block template and joins the
                // results.
                SqlDataReader CommentReader = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select * from [renveNia_Comment] where [CommentID]=" + mCommentID);
                if (CommentReader.Read())
                {
                    strHtml = strHtml.Replace("{comment:nickname}", renveNia_Function.OutputText(CommentReader["Nickname"].ToString()));
                    strHtml = strHtml.Replace("{comment:content}", renveNia_Function.OutputText(CommentReader["Content"].ToString()));
                    strHtml = strHtml.Replace("{comment:time}", Convert.ToDateTime(CommentReader["AddTime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss"));
                    strHtml = strHtml.Replace("{comment:date}", Convert.ToDateTime(CommentReader["AddTime"].ToString()).ToString("yyyy-MM-dd"));
                    strHtml = strHtml.Replace("{comment:ip}", renveNia_Function.OutputText(CommentReader["PubIP"].ToString()));
                }
                CommentReader.Close();
                CommentReader.Dispose();
            }
            catch (Exception error)
            {
                HttpContext.Current.Response.Write("Htm_B06<br/>" + error.Message);
                HttpContext.Current.Response.End();
            }
            returnStr = strHtml;
            return returnStr;
        }
        #region 评论为空
        /// <summary>
        /// This parameterless overload returns the fixed text that replaces the whole comment block
        /// when an article has no audited comments.
        /// </summary>
        private static string CommentReplace()
        {
            string returnStr = "";
            try
            {
                returnStr = "还没有人发表评论&nbsp;&nbsp;来坐个沙发吧";
            }
            catch (Exception error)
            {
                HttpContext.Current.Response.Write("Htm_B06<br/>" + error.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }
        #endregion
        #endregion

        #region 评论表单解析
        /// <summary>
        /// 评论表单解析
        /// </summary>
        /// <param name="strHtml"></param>
        /// <param name="mInfoID"></param>
        /// <param name="returnURL"></param>
        /// <param name="mIsComment"></param>
        /// <returns></returns>
        private static string CommentFormReplace(string strHtml, int mInfoID, string returnURL, int mIsComment)
        {
            string returnStr = "";
            try
            {
                string commentForm = "";
                // An IsComment value of 1 inserts the full comment form. Any other value inserts
                // the closed notice, so the tag never remains in the page.
                if (mIsComment == 1)
                {
                    commentForm += "<script type=\"text/javascript\" src=\"/common/comment.js\"></script>\n";
                    commentForm += "<table width=\"99%\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\" style=\"font-size:12px;\">\n";
                    // The form posts to CommentSave.aspx with the article ID in the query string.
                    // The hidden returnURL field, added below, carries the page path that HtmlInfo
                    // passes in.
                    commentForm += "<form id=\"comment_form\" name=\"comment_form\" method=\"post\" action=\"/common/CommentSave.aspx?id=" + mInfoID + "\">\n";
                    commentForm += "<tr>\n";
                    commentForm += "<td width=\"100\" height=\"28\" align=\"right\"><span style=\"color:#FF0000\">*</span>&nbsp;昵称：</td>\n";
                    commentForm += "<td><input name=\"comment_nickname\" type=\"text\" id=\"comment_nickname\" size=\"28\" /></td>\n";
                    commentForm += "</tr>\n";
                    commentForm += "<tr>\n";
                    commentForm += "<td width=\"100\" height=\"28\" align=\"right\"><span style=\"color:#FF0000\">*</span>&nbsp;邮箱：</td>\n";
                    commentForm += "<td><input name=\"comment_email\" type=\"text\" id=\"comment_email\" size=\"28\" maxlength=\"64\" /></td>\n";
                    commentForm += "</tr>\n";
                    commentForm += "<tr>\n";
                    commentForm += "<td width=\"100\" height=\"55\" align=\"right\"><span style=\"color:#FF0000\">*</span>&nbsp;评论：</td>\n";
                    commentForm += "<td><textarea name=\"comment_content\" id=\"comment_content\" cols=\"35\" rows=\"5\" title=\"200个字以内\"></textarea><input name=\"returnURL\" type=\"hidden\" id=\"returnURL\" value=\"" + returnURL + "\" /></td>\n";
                    commentForm += "</tr>\n";
                    commentForm += "<tr>\n";
                    commentForm += "<td width=\"100\" height=\"28\" align=\"right\"><span style=\"color:#FF0000\">*</span>&nbsp;验&nbsp;证&nbsp;码：</td>\n";
                    // The captcha image src ends in '?'. The onclick handler appends a random
                    // number to it, which forms a new query string and makes the browser load a
                    // fresh image.
                    commentForm += "<td><input name=\"comment_code\" type=\"text\" id=\"comment_code\" size=\"10\" />&nbsp;<img src=\"/common/SecurityCode.aspx?\"  Style=\"cursor : pointer;\" title=\"给我换一个\" onclick=\"this.src+=Math.random()\" align=\"absmiddle\" /></td>\n";
                    commentForm += "</tr>\n";
                    commentForm += "<tr>\n";
                    commentForm += "<td height=\"38\">&nbsp;</td>\n";
                    // The button's onclick returns the result of check_comment, so a false result
                    // cancels the submit.
                    commentForm += "<td><input type=\"submit\" name=\"button\" id=\"button\" value=\"提交评论\"  onclick=\"return check_comment();\"  /></td>\n";
                    commentForm += "</tr>\n";
                    commentForm += "</form>\n";
                    commentForm += "</table>\n";
                }
                else
                {
                    commentForm += "已经关闭评论\n";
                }
                // Every {renvenia:commentform} occurrence receives the same markup.
                strHtml = strHtml.Replace("{renvenia:commentform}", commentForm);
                returnStr = strHtml;
            }
            catch (Exception error)
            {
                HttpContext.Current.Response.Write("Htm_B07<br/>" + error.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }
        #endregion

        #region 留言表单解析
        /// <summary>
        /// 留言表单解析
        /// </summary>
        /// <param name="strHtml"></param>
        /// <param name="mInfoID"></param>
        /// <param name="returnURL"></param>
        /// <returns></returns>
        private static string MsgFormReplace(string strHtml, int mInfoID, string returnURL)
        {
            string returnStr = "";
            try
            {
                string msgForm = "";
                // Unlike the comment form, the message form is always inserted, with no on/off
                // flag. It posts to MsgSave.aspx with the article ID, includes msg.js, and submits
                // through check_msg in the same way.
                msgForm += "<script type=\"text/javascript\" src=\"/common/msg.js\"></script>\n";
                msgForm += "<table width=\"99%\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\" style=\"font-size:12px;\">\n";
                msgForm += "<form id=\"msg_form\" name=\"msg_form\" method=\"post\" action=\"/common/MsgSave.aspx?id=" + mInfoID + "\">\n";
                msgForm += "<tr>\n";
                msgForm += "<td width=\"100\" height=\"28\" align=\"right\"><span style=\"color:#FF0000\">*</span>&nbsp;昵称：</td>\n";
                msgForm += "<td><input name=\"msg_nickname\" type=\"text\" id=\"msg_nickname\" size=\"28\" /></td>\n";
                msgForm += "</tr>\n";
                msgForm += "<tr>\n";
                msgForm += "<td width=\"100\" height=\"28\" align=\"right\"><span style=\"color:#FF0000\">*</span>&nbsp;邮箱：</td>\n";
                msgForm += "<td><input name=\"msg_email\" type=\"text\" id=\"msg_email\" size=\"28\" maxlength=\"64\" /></td>\n";
                msgForm += "</tr>\n";
                msgForm += "<tr>\n";
                msgForm += "<td width=\"100\" height=\"55\" align=\"right\"><span style=\"color:#FF0000\">*</span>&nbsp;留言：</td>\n";
                msgForm += "<td><textarea name=\"msg_content\" id=\"msg_content\" cols=\"35\" rows=\"5\" title=\"200个字以内\"></textarea><input name=\"returnURL\" type=\"hidden\" id=\"returnURL\" value=\"" + returnURL + "\" /></td>\n";
                msgForm += "</tr>\n";
                msgForm += "<tr>\n";
                msgForm += "<td width=\"100\" height=\"28\" align=\"right\"><span style=\"color:#FF0000\">*</span>&nbsp;验证码：</td>\n";
                msgForm += "<td><input name=\"msg_code\" type=\"text\" id=\"msg_code\" size=\"10\" />&nbsp;<img src=\"/common/SecurityCode.aspx?\"  Style=\"cursor : pointer;\" title=\"给我换一个\" onclick=\"this.src+=Math.random()\" align=\"absmiddle\" /></td>\n";
                msgForm += "</tr>\n";
                msgForm += "<tr>\n";
                msgForm += "<td height=\"38\">&nbsp;</td>\n";
                msgForm += "<td><input type=\"submit\" name=\"button\" id=\"button\" value=\"提交留言\"  onclick=\"return check_msg();\"  /></td>\n";
                msgForm += "</tr>\n";
                msgForm += "</form>\n";
                msgForm += "</table>\n";

                // Every {renvenia:messageform} occurrence receives the same markup.
                strHtml = strHtml.Replace("{renvenia:messageform}", msgForm);
                returnStr = strHtml;
            }
            catch (Exception error)
            {
                HttpContext.Current.Response.Write("Htm_B08<br/>" + error.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }
        #endregion

        #region 留言内容解析
        /// <summary>
        /// 留言内容解析
        /// </summary>
        /// <param name="strHtml"></param>
        /// <param name="mMsgID"></param>
        /// <returns></returns>
        private static string MsgReplace(string strHtml, int mMsgID)
        {
            string returnStr = "";
            try
            {
                // Fills the {message:...} tags from one message row. FmessageReplace calls this
                // once per listed message. Errors are reported with the same Htm_B06 code as the
                // comment step.
                SqlDataReader MsgReader = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select * from [renveNia_Msg] where [MsgID]=" + mMsgID);
                if (MsgReader.Read())
                {
                    strHtml = strHtml.Replace("{message:nickname}", renveNia_Function.OutputText(MsgReader["Nickname"].ToString()));
                    strHtml = strHtml.Replace("{message:content}", renveNia_Function.OutputText(MsgReader["Content"].ToString()));
                    strHtml = strHtml.Replace("{message:time}", Convert.ToDateTime(MsgReader["AddTime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss"));
                    strHtml = strHtml.Replace("{message:date}", Convert.ToDateTime(MsgReader["AddTime"].ToString()).ToString("yyyy-MM-dd"));
                    strHtml = strHtml.Replace("{message:ip}", renveNia_Function.OutputText(MsgReader["PubIP"].ToString()));
                }
                MsgReader.Close();
                MsgReader.Dispose();
            }
            catch (Exception error)
            {
                HttpContext.Current.Response.Write("Htm_B06<br/>" + error.Message);
                HttpContext.Current.Response.End();
            }
            returnStr = strHtml;
            return returnStr;
        }
        #region 留言为空
        /// <summary>
        /// This parameterless overload returns the fixed text that replaces the whole message block
        /// when no audited message exists.
        /// </summary>
        private static string MsgReplace()
        {
            string returnStr = "";
            try
            {
                returnStr = "还没有人发表留言&nbsp;&nbsp;来留个言吧！";
            }
            catch (Exception error)
            {
                HttpContext.Current.Response.Write("Htm_B06<br/>" + error.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }
        #endregion
        #endregion
        #endregion

        #region 特殊标签解析

        #region LOOP标签解析
        /// <summary>
        /// loop 循环标签
        /// </summary>
        /// <param name="returnStr"></param>
        /// <returns></returns>
        private static string renvenia_loop(string returnStr)
        {
            try
            {
                // Finds each {renvenia:loop(...)}...{/renvenia:loop} block. The lazy .*? stops at
                // the first closing tag, so a loop nested inside another would end the outer block
                // early. Each block is swapped for loopReplace's output, and identical blocks are
                // all replaced on the first pass.
                string preStr = "\\{renvenia:loop\\(.*?\\{\\/renvenia:loop\\}";
                MatchCollection mc = Regex.Matches(returnStr, preStr);
                foreach (Match mnext in mc)
                {
                    returnStr = returnStr.Replace(mnext.ToString(), loopReplace(mnext.ToString()));
                }
            }
            catch (Exception error)
            {
                HttpContext.Current.Response.Write("Htm_C01<br/>" + error.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }
        #region 内容
        /// <summary>
        /// loop 内部标签内容
        /// </summary>
        /// <param name="TagStr"></param>
        /// <returns></returns>
        private static string loopReplace(string TagStr)
        {
            string returnStr = "";
            try
            {
                string TagStrIN = "";
                string infolooptemplate = "";
                // Reads the comma-separated arguments between the first '(' and the first ')':
                // count, title length, order type and column list. Example:
                // {renvenia:loop(8,20,1,3|5)}<li>{info:title}</li>{/renvenia:loop} lists 8
                // articles, most viewed first, from columns 3 and 5, with titles passed through
                // stringCut at 20. Because the first ')' ends the arguments, the arguments cannot
                // contain ')'.
                TagStrIN = TagStr.Substring(TagStr.IndexOf("(") + 1, TagStr.IndexOf(")") - TagStr.IndexOf("(") - 1).Trim();
                string[] TagStrPro = TagStrIN.Split(',');
                // ExportNumber receives 5 as its second argument for the count; the title length
                // and order type below receive 0.
                int loopnum = renveNia_Function.ExportNumber(TagStrPro[0].ToString(), 5);
                int loopTitleLen = 0;
                if (TagStrPro.Length > 1)
                {
                    loopTitleLen = renveNia_Function.ExportNumber(TagStrPro[1].ToString(), 0);
                }
                // The default order is newest PubTime first. Order types 1 to 4 switch to view
                // count, comment count, top flag or elite flag; any other type keeps the default.
                // Every ordering ends with InfoID DESC, so rows with equal keys always come out in
                // the same order.
                string loopOrderBy = "[PubTime] DESC,[InfoID] DESC";
                if (TagStrPro.Length > 2)
                {
                    int loopOrderType = renveNia_Function.ExportNumber(TagStrPro[2].ToString(), 0);
                    if (loopOrderType == 1)
                    {
                        loopOrderBy = "[ViewCount] DESC,[InfoID] DESC";
                    }
                    if (loopOrderType == 2)
                    {
                        loopOrderBy = "[CommentCount] DESC,[InfoID] DESC";
                    }
                    if (loopOrderType == 3)
                    {
                        loopOrderBy = "[IsTop] DESC,[PubTime] DESC,[InfoID] DESC";
                    }
                    if (loopOrderType == 4)
                    {
                        loopOrderBy = "[IsElite] DESC,[PubTime] DESC,[InfoID] DESC";
                    }
                }
                // With no column argument, an empty one or 0, articles come from every type-2
                // column listed by GetAColumnID. Otherwise the list is rebuilt through
                // ColumnIDList, with both '|' and '-' accepted as separators, so 3|5-9 becomes
                // 3,5,9.
                string loopColumnIDStr = " and [ColumnID] in (" + GetAColumnID() + ") ";
                if (TagStrPro.Length > 3)
                {
                    if (String.Compare("", TagStrPro[3].ToString()) != 0 && String.Compare("0", TagStrPro[3].ToString()) != 0)
                    {
                        loopColumnIDStr = " and [ColumnID] in (" + ColumnIDList(TagStrPro[3].ToString().Replace("|", ",").Replace("-", ",")) + ") ";
                    }
                }
                // The inner template starts two characters after ')', which skips the ')}' that
                // closes the opening tag. The closing tag is then stripped from the end.
                infolooptemplate = TagStr.Substring(TagStr.IndexOf(")") + 2).Replace("{/renvenia:loop}", "");
                // TOP limits the rows to the requested count. The '1=1' lets the column clause be
                // appended with a leading 'and'.
                SqlDataReader infoloopReader = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select top " + (loopnum) + " * from [renveNia_Info] where 1=1 " + loopColumnIDStr + " order by " + loopOrderBy);
                while (infoloopReader.Read())
                {
                    // Each row is rendered on a fresh copy of the template. InfoReplace re-reads
                    // the article by ID and fills its tags, then ColumnReplace fills that
                    // article's column tags, and the pieces are joined in query order.
                    string returnInfoStr = InfoReplace(infolooptemplate, Convert.ToInt32(infoloopReader["InfoID"].ToString()), loopTitleLen);
                    returnInfoStr = ColumnReplace(returnInfoStr, Convert.ToInt32(infoloopReader["ColumnID"].ToString()));
                    returnStr = returnStr + returnInfoStr;
                }
                infoloopReader.Close();
                infoloopReader.Dispose();
            }
            catch (Exception error)
            {
                HttpContext.Current.Response.Write("Htm_C01<br/>" + error.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }
        #endregion
        #endregion

        #region ABOUT标签解析
        /// <summary>
        /// about 相关文章标签
        /// </summary>
        /// <param name="returnStr"></param>
        /// <returns></returns>
        private static string renvenia_about(string returnStr, int mInfoID)
        {
            try
            {
                // Finds related-article blocks and replaces each with aboutReplace's output for
                // the given article. Only HtmlInfo calls this, because relatedness needs a current
                // article.
                string preStr = "\\{renvenia:about\\(.*?\\{\\/renvenia: about\\}";
                MatchCollection mc = Regex.Matches(returnStr, preStr);
                foreach (Match mnext in mc)
                {
                    returnStr = returnStr.Replace(mnext.ToString(), aboutReplace(mnext.ToString(), mInfoID));
                }
            }
            catch (Exception error)
            {
                HttpContext.Current.Response.Write("Htm_C02<br/>" + error.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }
        #region 内容
        /// <summary>
        /// about 内部标签内容
        /// </summary>
        /// <param name="TagStr"></param>
        /// <returns></returns>
        private static string aboutReplace(string TagStr, int mInfoID)
        {
            string returnStr = "";
            try
            {
                string sqlkeyword = "";
                List<SqlParameter> keywordParams = new List<SqlParameter>();
                // Relatedness is based on the current article's Keywords. Full-width commas are
                // turned into ASCII commas and the list is split. Each keyword becomes one LIKE
                // parameter wrapped in %, so it matches anywhere in another article's Title or
                // Keywords.
                string KeywordsString = (string)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select [Keywords] from [renveNia_Info] where [InfoID]=" + mInfoID);
                KeywordsString = KeywordsString.Trim().Replace("，", ",");
                if (String.Compare("", KeywordsString) != 0)
                {
                    string[] kArray = KeywordsString.Split(',');
                    for (int kl = 0; kl < kArray.Length; kl++)
                    {
                        string keywordParam = "@Keyword" + kl;
                        keywordParams.Add(new SqlParameter(keywordParam, "%" + kArray[kl].ToString() + "%"));
                        if (kl == 0)
                        {
                            // Keywords are joined with OR, and each is tested against both
                            // columns. For keywords a,b the clause becomes: and ( ([Title] like
                            // @Keyword0) or ([Keywords] like @Keyword0) or ([Title] like
                            // @Keyword1) or ([Keywords] like @Keyword1) ). With an empty Keywords
                            // value the clause stays empty, and any article in a type-2 column
                            // qualifies.
                            sqlkeyword = sqlkeyword + " ([Title] like " + keywordParam + ") or ([Keywords] like " + keywordParam + ") ";
                        }
                        else
                        {
                            sqlkeyword = sqlkeyword + " or ([Title] like " + keywordParam + ") or ([Keywords] like " + keywordParam + ") ";
                        }
                    }
                    sqlkeyword = " and ( " + sqlkeyword + " )";
                }

                // Candidates are limited to type-2 columns, the same set loop blocks use by
                // default.
                string aboutColumnIDStr = GetAColumnID();
                string loopInfoTagStr = "";
                string loopInfoTemplate = "";
                loopInfoTagStr = TagStr.Substring(TagStr.IndexOf("(") + 1, TagStr.IndexOf(")") - TagStr.IndexOf("(") - 1).Trim();
                string[] loopInfoTagStrPro = loopInfoTagStr.Split(',');
                // The arguments are count (ExportNumber receives 4 as its second argument), title
                // length and order type. Order type 1 sorts by top flag, then newest; 2 sorts by
                // TotalPoint; anything else sorts newest first.
                int loopInfoNum = renveNia_Function.ExportNumber(loopInfoTagStrPro[0].ToString(), 4);
                int loopInfoTitleLen = 0;
                if (loopInfoTagStrPro.Length > 1)
                {
                    loopInfoTitleLen = renveNia_Function.ExportNumber(loopInfoTagStrPro[1].ToString(), 0);
                }
                string loopInfoOrderBy = "[PubTime] DESC,[InfoID] DESC";
                if (loopInfoTagStrPro.Length > 2)
                {
                    int loopInfoOrderType = renveNia_Function.ExportNumber(loopInfoTagStrPro[2].ToString(), 0);
                    if (loopInfoOrderType == 1)
                    {
                        loopInfoOrderBy = "[IsTop] DESC,[PubTime] DESC,[InfoID] DESC";
                    }
                    if (loopInfoOrderType == 2)
                    {
                        loopInfoOrderBy = "[TotalPoint] DESC,[InfoID] DESC";
                    }
                }
                // The template starts after the ')}' of the opening tag, as in loopReplace.
                loopInfoTemplate = TagStr.Substring(TagStr.IndexOf(")") + 2).Replace("{/renvenia: about}", "");
                // The current article is excluded by its ID. The keyword parameters collected
                // above are sent with the query.
                SqlDataReader loopInfoReader = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select top " + (loopInfoNum) + " * from [renveNia_Info] where [InfoID]<>" + mInfoID + " and [ColumnID] in (" + aboutColumnIDStr + ") " + sqlkeyword + " order by " + loopInfoOrderBy, keywordParams.ToArray());
                while (loopInfoReader.Read())
                {
                    // Each related row is rendered the same way as a loop row: article tags first,
                    // then its column tags.
                    string returnInfoStr = InfoReplace(loopInfoTemplate, Convert.ToInt32(loopInfoReader["InfoID"].ToString()), loopInfoTitleLen);
                    returnInfoStr = ColumnReplace(returnInfoStr, Convert.ToInt32(loopInfoReader["ColumnID"].ToString()));
                    returnStr = returnStr + returnInfoStr;
                }
                loopInfoReader.Close();
                loopInfoReader.Dispose();
            }
            catch (Exception error)
            {
                HttpContext.Current.Response.Write("Htm_C02<br/>" + error.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }
        #endregion
        #endregion

        #region EXPORT标签解析
        /// <summary>
        /// export 判断标签
        /// </summary>
        /// <param name="returnStr"></param>
        /// <returns></returns>
        private static string renvenia_export(string returnStr)
        {
            try
            {
                // Matches {renvenia:export(...)} up to the first ')}' and replaces it with one of
                // two texts chosen by exportReplace. Every caller runs this step last, so tags
                // inside the arguments already hold real values.
                string preStr = "\\{renvenia:export\\(.*?\\)\\}";
                MatchCollection mc = Regex.Matches(returnStr, preStr);
                foreach (Match mnext in mc)
                {
                    returnStr = returnStr.Replace(mnext.ToString(), exportReplace(mnext.ToString()));
                }
            }
            catch (Exception error)
            {
                HttpContext.Current.Response.Write("Htm_C03<br/>" + error.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }
        #region 内容
        /// <summary>
        /// export 内部标签内容
        /// </summary>
        /// <param name="TagStr"></param>
        /// <returns></returns>
        private static string exportReplace(string TagStr)
        {
            string returnStr = "";
            try
            {
                string TagStr_IN = "";
                // Arguments split on commas: a '|'-separated list of accepted values, the value to
                // test, the text to use when the value is in the list, and an optional text
                // otherwise (empty when left out). export(3|5,5,<b>new</b>,plain) gives
                // <b>new</b>, while export(3|5,4,<b>new</b>) gives an empty string. A comma inside
                // a text splits it into another argument. Fewer than three arguments throws and
                // ends the response with Htm_C03.
                TagStr_IN = TagStr.Substring(TagStr.IndexOf("(") + 1, TagStr.IndexOf(")") - TagStr.IndexOf("(") - 1).Trim();
                string[] TagStr_INPro = TagStr_IN.Split(',');
                string[] export_NameSina = TagStr_INPro[0].ToString().Split('|');
                string export_Name = TagStr_INPro[1].ToString();
                string export_Contentstr1 = TagStr_INPro[2].ToString();
                string export_Contentstr2 = "";
                if (TagStr_INPro.Length > 3)
                {
                    export_Contentstr2 = TagStr_INPro[3].ToString();
                }
                // Array.IndexOf uses exact, case-sensitive string equality, so 5 and 05 do not
                // match.
                if (Array.IndexOf(export_NameSina, export_Name) > -1)
                {
                    returnStr = export_Contentstr1;
                }
                else
                {
                    returnStr = export_Contentstr2;
                }
            }
            catch (Exception error)
            {
                HttpContext.Current.Response.Write("Htm_C03<br/>" + error.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }
        #endregion
        #endregion

        #region COLUMN标签解析
        /// <summary>
        /// column 子栏目列表标签
        /// </summary>
        /// <param name="returnStr"></param>
        /// <param name="mColumnID"></param>
        /// <returns></returns>
        private static string renvenia_column(string returnStr, int mColumnID)
        {
            try
            {
                // Finds each column-list block and replaces it with columnReplace's output
                // relative to mColumnID, which is 0 when the page has no current column.
                string preStr = "\\{renvenia:column\\(.*?\\{\\/renvenia:column\\}";
                MatchCollection mc = Regex.Matches(returnStr, preStr);
                foreach (Match mnext in mc)
                {
                    returnStr = returnStr.Replace(mnext.ToString(), columnReplace(mnext.ToString(), mColumnID));
                }
            }
            catch (Exception error)
            {
                HttpContext.Current.Response.Write("Htm_C04<br/>" + error.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }
        #region 内容
        /// <summary>
        /// column 内部标签内容
        /// </summary>
        /// <param name="TagStr"></param>
        /// <returns></returns>
        private static string columnReplace(string TagStr, int mColumnID)
        {
            string returnStr = "";
            try
            {
                string currentmark = "";
                int mColumnParentID = 0;
                string ExceptColumnID_Str = "";
                string ExceptColumnID = "";
                // By default the list shows the siblings of the current column, found by looking
                // up its ParentID. When mColumnID is 0 the parent stays 0, which lists top-level
                // columns.
                if (mColumnID != 0)
                {
                    mColumnParentID = (int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select [ParentID] from [renveNia_Column] where [ColumnID]=" + mColumnID);
                }
                string column_TagStr = "";
                string column_templatestr = "";
                // Example: {renvenia:column(class="on",2,7|9)}<li
                // {column:current}>{column:name}</li>{/renvenia:column} lists the children of
                // column 2 except 7 and 9, and writes class="on" only into the current column's
                // item. Empty parentheses keep all the defaults.
                column_TagStr = TagStr.Substring(TagStr.IndexOf("(") + 1, TagStr.IndexOf(")") - TagStr.IndexOf("(") - 1).Trim();
                if (column_TagStr.Length > 0)
                {
                    string[] column_TagStrPro = column_TagStr.Split(',');
                    currentmark = column_TagStrPro[0].ToString();
                    if (column_TagStrPro.Length > 1)
                    {
                        // A second argument always replaces the looked-up parent, including when
                        // it is 0.
                        mColumnParentID = renveNia_Function.ExportNumber(column_TagStrPro[1].ToString(), 0);
                    }
                    if (column_TagStrPro.Length > 2)
                    {
                        ExceptColumnID_Str = column_TagStrPro[2].ToString();
                    }
                    // The excluded IDs are turned into a comma list and checked by ColumnIDList
                    // before being added as a NOT IN clause.
                    ExceptColumnID_Str = ExceptColumnID_Str.Replace("|", ",");
                    if (ExceptColumnID_Str.Length > 0)
                    {
                        ExceptColumnID = " and [ColumnID] not in (" + ColumnIDList(ExceptColumnID_Str) + ") ";
                    }
                }
                column_templatestr = TagStr.Substring(TagStr.IndexOf(")") + 2).Replace("{/renvenia:column}", "");
                // Rows come in OrderID, then ColumnID order. FVisitURL uses the same order to
                // choose a parent's first child.
                SqlDataReader columnReader = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select * from [renveNia_Column] where  [ParentID]=" + mColumnParentID + ExceptColumnID + " order by [OrderID],[ColumnID]");
                while (columnReader.Read())
                {
                    string returnColumnStr = ColumnReplace(column_templatestr, Convert.ToInt32(columnReader["ColumnID"].ToString()));
                    // Inside the block, {column:current} gets the mark only for the row whose ID
                    // equals mColumnID and is blanked for every other row. When mColumnID is 0, no
                    // row gets the mark.
                    if (Convert.ToInt32(columnReader["ColumnID"].ToString()) == mColumnID)
                    {
                        returnColumnStr = returnColumnStr.Replace("{column:current}", currentmark);
                    }
                    else
                    {
                        returnColumnStr = returnColumnStr.Replace("{column:current}", "");
                    }

                    returnStr = returnStr + returnColumnStr;
                }
                columnReader.Close();
                columnReader.Dispose();
            }
            catch (Exception error)
            {
                HttpContext.Current.Response.Write("Htm_C04<br/>" + error.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }
        #endregion
        #endregion

        #region COMMENT标签解析
        /// <summary>
        /// Expands {renvenia:comment(n)}...{/renvenia:comment} blocks into the audited comments of
        /// one article. Only HtmlInfo calls this.
        /// </summary>
        private static string renvenia_comment(string returnStr, int mInfoID)
        {
            try
            {
                string preStr = "\\{renvenia:comment\\(.*?\\{\\/renvenia:comment\\}";
                MatchCollection mc = Regex.Matches(returnStr, preStr);
                foreach (Match mnext in mc)
                {
                    returnStr = returnStr.Replace(mnext.ToString(), FcommentReplace(mnext.ToString(), mInfoID));
                }
            }
            catch (Exception error)
            {
                HttpContext.Current.Response.Write("Htm_C05<br/>" + error.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }
        #region 内容
        private static string FcommentReplace(string TagStr, int mInfoID)
        {
            string returnStr = "";
            try
            {
                string TagStrIN = "";
                string comtemplate = "";
                TagStrIN = TagStr.Substring(TagStr.IndexOf("(") + 1, TagStr.IndexOf(")") - TagStr.IndexOf("(") - 1).Trim();
                string[] TagStrPro = TagStrIN.Split(',');
                // The first argument is the number of comments, with 10 passed to ExportNumber as
                // its second argument.
                int comnum = renveNia_Function.ExportNumber(TagStrPro[0].ToString(), 10);

                comtemplate = TagStr.Substring(TagStr.IndexOf(")") + 2).Replace("{/renvenia:comment}", "");
                // The count query runs first to separate the empty case. With no audited comment,
                // the fixed empty-state text replaces the whole block and the template is not
                // used.
                if ((int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select count(*) from [renveNia_Comment] where [IsAudit]=1 and [InfoID]=" + mInfoID) < 1)
                {
                    returnStr = returnStr + CommentReplace();

                }
                else
                {
                    // Otherwise the newest audited comments of this article, with CommentID
                    // breaking ties, are each rendered on a copy of the template and joined.
                    SqlDataReader comReader = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select top " + (comnum) + " * from [renveNia_Comment] where [IsAudit]=1 and [InfoID]=" + mInfoID + " order by [AddTime] DESC,[CommentID] DESC");
                    while (comReader.Read())
                    {
                        string retcomStr = CommentReplace(comtemplate, Convert.ToInt32(comReader["CommentID"].ToString()));
                        returnStr = returnStr + retcomStr;
                    }
                    comReader.Close();
                    comReader.Dispose();
                }
            }
            catch (Exception error)
            {
                HttpContext.Current.Response.Write("Htm_C05<br/>" + error.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }
        #endregion
        #endregion

        #region MESSAGE标签解析
        /// <summary>
        /// Expands {renvenia:message(n)}...{/renvenia:message} blocks for an article page.
        /// </summary>
        private static string renvenia_message(string returnStr, int mInfoID)
        {
            try
            {
                string preStr = "\\{renvenia:message\\(.*?\\{\\/renvenia:message\\}";
                MatchCollection mc = Regex.Matches(returnStr, preStr);
                if (mc.Count > 0)
                {
                    // When the page has at least one message block, the article ID is written to
                    // MsgID in /xml/Config.xml if it differs. MsgID therefore ends up holding the
                    // ID of the last article page built with a message block. The write happens
                    // before any block is expanded.
                    if (Convert.ToInt32(renveNia_Function.XMLRead("/xml/Config.xml", "configuration.MsgID")) != mInfoID)
                    {
                        renveNia_Function.XMLUpdate("/xml/Config.xml", "configuration.MsgID", mInfoID.ToString());

                    }
                }
                foreach (Match mnext in mc)
                {
                    returnStr = returnStr.Replace(mnext.ToString(), FmessageReplace(mnext.ToString()));
                }
            }
            catch (Exception error)
            {
                HttpContext.Current.Response.Write("Htm_C06<br/>" + error.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }
        #region 内容
        private static string FmessageReplace(string TagStr)
        {
            string returnStr = "";
            try
            {
                string TagStrIN = "";
                string msgtemplate = "";
                TagStrIN = TagStr.Substring(TagStr.IndexOf("(") + 1, TagStr.IndexOf(")") - TagStr.IndexOf("(") - 1).Trim();
                string[] TagStrPro = TagStrIN.Split(',');
                // Messages are not tied to the article. The count (ExportNumber receives 10 as its
                // second argument) limits a list drawn from all audited messages on the site.
                int msgnum = renveNia_Function.ExportNumber(TagStrPro[0].ToString(), 10);

                msgtemplate = TagStr.Substring(TagStr.IndexOf(")") + 2).Replace("{/renvenia:message}", "");
                // With no audited message anywhere, the empty-state text replaces the block.
                // Otherwise the newest messages, with MsgID breaking ties, are rendered one per
                // template copy.
                if ((int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select count(*) from [renveNia_Msg] where [IsAudit]=1 ") < 1)
                {
                    returnStr = returnStr + MsgReplace();

                }
                else
                {
                    SqlDataReader msgReader = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select top " + (msgnum) + " * from [renveNia_Msg] where [IsAudit]=1  order by [AddTime] DESC,[MsgID] DESC");
                    while (msgReader.Read())
                    {
                        string retmsgStr = MsgReplace(msgtemplate, Convert.ToInt32(msgReader["MsgID"].ToString()));
                        returnStr = returnStr + retmsgStr;
                    }
                    msgReader.Close();
                    msgReader.Dispose();
                }
            }
            catch (Exception error)
            {
                HttpContext.Current.Response.Write("Htm_C06<br/>" + error.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }
        #endregion
        #endregion

        #endregion

        #region 生成前台页面
        #region 生成文章
        /// <summary>
        /// 生成文章
        /// </summary>
        /// <param name="mInfoID"></param>
        public static void HtmlInfo(int mInfoID)
        {
            // inid keeps the caller's argument, because mInfoID may be overwritten below. An
            // argument of 0 builds the highest InfoID and, once that page exists, also rebuilds
            // its column list pages.
            int inid = mInfoID;
            if (mInfoID == 0)
            {
                // ExecuteScalar returns the first column of the first row, which here is the
                // highest InfoID.
                mInfoID = (int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select [InfoID] from [renveNia_Info] order by [InfoID] DESC");
            }

            string templateStr = "";
            string templateDir = "";
            string templateFile = "";
            // An ID with no row writes no file and updates nothing. HtmlInfo has no handler of its
            // own, so exceptions from code outside the helper calls reach the caller.
            SqlDataReader infoReader = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "Select [ColumnID],[ASpecialID],[AddTime],[IsComment] from [renveNia_Info] where [InfoID]=" + mInfoID);
            if (infoReader.Read())
            {
                SqlDataReader columnReader = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select * from [renveNia_Column] where [ColumnID]=" + Convert.ToInt32(infoReader["ColumnID"].ToString()));
                if (columnReader.Read())
                {
                    // The article template path is stored in the column row as InfoTemplate.
                    templateStr = HtmlRead(columnReader["InfoTemplate"].ToString());
                    // An article in a list column (type 2) gets its own file in a folder named
                    // from the year and month of AddTime. For example, column folder /news/,
                    // folder yyyyMM, ID 42 and suffix .html give /news/<yyyyMM>/42.html. An
                    // article in any other column type becomes that column's index page.
                    if (Convert.ToInt32(columnReader["ColumnType"].ToString()) == 2)
                    {
                        string columnDir = GetDir(Convert.ToInt32(infoReader["ColumnID"].ToString()));
                        DateTime infoaddtime = Convert.ToDateTime(infoReader["AddTime"].ToString());
                        templateDir = columnDir + infoaddtime.ToString("yyyyMM") + "/";
                        templateFile = mInfoID + renveNia_Function.XMLRead("/xml/Config.xml", "configuration.FileSuffix");
                    }
                    else
                    {
                        templateDir = GetDir(Convert.ToInt32(infoReader["ColumnID"].ToString()));
                        templateFile = "index" + renveNia_Function.XMLRead("/xml/Config.xml", "configuration.FileSuffix");
                        // For a non-list column, the column's VisitURL is pointed at the index
                        // page this article is about to become.
                        renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "update [renveNia_Column] set [VisitURL]=@VisitURL where [ColumnID]=" + Convert.ToInt32(infoReader["ColumnID"].ToString()), new SqlParameter[] { new SqlParameter("@VisitURL", templateDir + templateFile) });
                    }
                }
                columnReader.Close();
                columnReader.Dispose();
                // The article's VisitURL is stored before rendering. Tags that read it, including
                // loops on this page that list this article, then link to the new path.
                renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "update [renveNia_Info] set [VisitURL]=@VisitURL where [InfoID]=" + mInfoID, new SqlParameter[] { new SqlParameter("@VisitURL", templateDir + templateFile) });
                // FVisitURL may also point type-1 ancestor columns at this page.
                FVisitURL(Convert.ToInt32(infoReader["ColumnID"].ToString()), templateDir + templateFile);

                // The specials listed in ASpecialID are rebuilt before the page is rendered, so
                // their list pages read the article's newly stored VisitURL.
                if (String.Compare(infoReader["ASpecialID"].ToString(), "") != 0)
                {
                    HtmlSpecial(infoReader["ASpecialID"].ToString());
                }
                // The article's own page uses the views script that adds tj=true. Listing blocks
                // elsewhere keep the plain {info:views} script.
                templateStr = templateStr.Replace("{info:views}", "{info:views_tj}");
                // Forms are inserted first, with the page path as returnURL. IsComment decides
                // whether the comment form or the closed notice appears.
                templateStr = CommentFormReplace(templateStr, mInfoID, templateDir + templateFile, Convert.ToInt32(infoReader["IsComment"].ToString()));
                templateStr = MsgFormReplace(templateStr, mInfoID, templateDir + templateFile);
                templateStr = LabelReplace(templateStr);
                // Block tags are expanded before ColumnReplace and InfoReplace run on the page,
                // because block templates use the same {info:...} and {column:...} tags. Filling
                // the page-level values first would write the current article's values into every
                // listed row.
                templateStr = renvenia_loop(templateStr);
                templateStr = renvenia_about(templateStr, mInfoID);
                templateStr = renvenia_column(templateStr, Convert.ToInt32(infoReader["ColumnID"].ToString()));
                templateStr = renvenia_comment(templateStr, mInfoID);
                templateStr = renvenia_message(templateStr, mInfoID);
                templateStr = ColumnReplace(templateStr, Convert.ToInt32(infoReader["ColumnID"].ToString()));
                templateStr = InfoReplace(templateStr, mInfoID, 0);
                templateStr = SiteReplace(templateStr);
                templateStr = renvenia_export(templateStr);
                // A missing template still produces a file, containing HtmlRead's message text
                // plus any replacements.
                HtmlCreate(templateStr, templateDir, templateFile);
                // Only a call with argument 0 rebuilds the column list pages here, and it runs the
                // special rebuild a second time after this page is written.
                if (inid == 0)
                {
                    HtmlColumn(Convert.ToInt32(infoReader["ColumnID"].ToString()));
                    if (String.Compare(infoReader["ASpecialID"].ToString(), "") != 0)
                    {
                        HtmlSpecial(infoReader["ASpecialID"].ToString());
                    }
                }
            }
            infoReader.Close();
            infoReader.Dispose();
        }
        #endregion

        #region 生成栏目列表
        /// <summary>
        /// 生成栏目列表
        /// </summary>
        /// <param name="mColumnID"></param>
        public static void HtmlColumn(int mColumnID)
        {
            try
            {
                string strHtml = "";
                // Only list columns (ColumnType 2) are built; any other type is ignored. The first
                // {renvenia:list(n,...)}...{/renvenia:list} block in ColumnTemplate controls
                // paging.
                SqlDataReader ColumnReader = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select * from [renveNia_Column] where [ColumnType]=2 and [ColumnID]=" + mColumnID);
                if (ColumnReader.Read())
                {
                    strHtml = HtmlRead(ColumnReader["ColumnTemplate"].ToString());
                    string temphtml = "";
                    string ColumnHtmlDir = "";
                    string ColumnHtmlFile = "";
                    ColumnHtmlDir = GetDir(mColumnID);
                    string preStr = "\\{renvenia:list\\(.*?\\{\\/renvenia:list\\}";
                    MatchCollection mc = Regex.Matches(strHtml, preStr);
                    // A template without a list block produces no files and leaves VisitURL
                    // unchanged.
                    if (mc.Count > 0)
                    {
                        // The column's VisitURL always points at page 1, the plain index file in
                        // the column folder.
                        renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "update [renveNia_Column] set [VisitURL]=@VisitURL where [ColumnID]=" + mColumnID, new SqlParameter[] { new SqlParameter("@VisitURL", ColumnHtmlDir + "index" + renveNia_Function.XMLRead("/xml/Config.xml", "configuration.FileSuffix")) });
                        string loopInfoStr = mc[0].ToString();
                        // With no undeleted, audited article in the column the page count is 0,
                        // and the loop writes no page at all.
                        int loopColumnPageNum = GetPageNum(loopInfoStr, mColumnID);
                        for (int i = 0; i < loopColumnPageNum; i++)
                        {
                            // Page 1 is written as index plus FileSuffix, and later pages as
                            // index_2, index_3 and so on, matching the links HtmlPage builds.
                            ColumnHtmlFile = "index_" + (i + 1) + renveNia_Function.XMLRead("/xml/Config.xml", "configuration.FileSuffix");
                            if (i == 0)
                            {
                                ColumnHtmlFile = "index" + renveNia_Function.XMLRead("/xml/Config.xml", "configuration.FileSuffix");
                            }
                            // Each page starts again from the unexpanded template, so one page's
                            // replacements never carry over to the next.
                            temphtml = strHtml;
                            temphtml = LabelReplace(temphtml);
                            temphtml = renvenia_loop(temphtml);
                            temphtml = renvenia_column(temphtml, mColumnID);
                            // Text identical to the first list block is replaced with this page's
                            // slice. {renvenia:page} becomes the pager for the current page
                            // number.
                            temphtml = temphtml.Replace(loopInfoStr, loop_list(loopInfoStr, mColumnID, i + 1));
                            temphtml = temphtml.Replace("{renvenia:page}", HtmlPage(ColumnHtmlDir, loopColumnPageNum, i + 1));
                            temphtml = ColumnReplace(temphtml, mColumnID);
                            temphtml = SiteReplace(temphtml);
                            temphtml = renvenia_export(temphtml);
                            HtmlCreate(temphtml, ColumnHtmlDir, ColumnHtmlFile);
                        }
                    }
                }
                ColumnReader.Close();
                ColumnReader.Dispose();
            }
            catch (Exception error)
            {
                HttpContext.Current.Response.Write("Htm_D02" + error.Message);
                HttpContext.Current.Response.End();
            }
        }
        #region 内部栏目列表标签内容

        /// <summary>
        /// Renders one page of a column list. Arguments are count per page (parsed with
        /// Convert.ToInt32, so it must be a plain integer), title length, and order type: 1 sorts
        /// by top flag, 2 by TotalPoint, otherwise newest first.
        /// </summary>
        private static string loop_list(string TagStr, int mColumnID, int currentPage)
        {
            string returnStr = "";
            try
            {
                string TagStrIN = "";
                string infolooptemplate = "";
                TagStrIN = TagStr.Substring(TagStr.IndexOf("(") + 1, TagStr.IndexOf(")") - TagStr.IndexOf("(") - 1).Trim();
                string[] TagStrPro = TagStrIN.Split(',');
                int loopnum = System.Convert.ToInt32(TagStrPro[0].ToString());
                int loopTitleLen = 0;
                if (TagStrPro.Length > 1)
                {
                    loopTitleLen = renveNia_Function.ExportNumber(TagStrPro[1].ToString(), 0);
                }
                string loopOrderBy = "[PubTime] DESC,[InfoID] DESC";
                if (TagStrPro.Length > 2)
                {
                    int loopOrderType = renveNia_Function.ExportNumber(TagStrPro[2].ToString(), 0);
                    if (loopOrderType == 1)
                    {
                        loopOrderBy = "[IsTop] DESC,[PubTime] DESC,[InfoID] DESC";
                    }
                    if (loopOrderType == 2)
                    {
                        loopOrderBy = "[TotalPoint] DESC,[InfoID] DESC";
                    }
                }
                // The template starts after the ')}' of the opening tag, and the closing tag is
                // removed.
                infolooptemplate = TagStr.Substring(TagStr.IndexOf(")") + 2).Replace("{/renvenia:list}", "");
                // Paging skips earlier pages with NOT IN over the first count*(page-1) IDs in the
                // same order. With 10 per page, page 3 excludes the first 20 IDs and takes the
                // next 10; page 1 uses TOP 0, which excludes nothing. Only undeleted, audited
                // articles of this one column are included, the same filter GetPageNum counts.
                string Sql = "SELECT TOP " + loopnum + " * FROM [renveNia_Info] WHERE [Deleted]=0 and [IsAudit]=1 and [ColumnID]=" + mColumnID + " and ([InfoID] NOT IN (SELECT TOP " + (loopnum * (currentPage - 1)) + " [InfoID] FROM [renveNia_Info] where [Deleted]=0 and [IsAudit]=1 and [ColumnID]=" + mColumnID + "  ORDER BY " + loopOrderBy + ")) ORDER BY " + loopOrderBy;
                SqlDataReader infoloopReader = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, Sql);
                while (infoloopReader.Read())
                {
                    string returnInfoStr = InfoReplace(infolooptemplate, Convert.ToInt32(infoloopReader["InfoID"].ToString()), loopTitleLen);
                    returnInfoStr = ColumnReplace(returnInfoStr, Convert.ToInt32(infoloopReader["ColumnID"].ToString()));
                    returnStr = returnStr + returnInfoStr;
                }
                infoloopReader.Close();
                infoloopReader.Dispose();
            }
            catch (Exception error)
            {
                HttpContext.Current.Response.Write("Htm_D02" + error.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }
        #endregion

        #region 生成分页数字
        /// <summary>
        /// The page count is a ceiling division of the matching article count by the page size. 23
        /// articles at 10 per page gives (23+10-1)/10 = 3, and 0 articles gives 0. A non-numeric or
        /// zero page size throws inside the try, and the method falls back to 1.
        /// </summary>
        private static int GetPageNum(string TagStr, int mColumnID)
        {
            int returnInt = 1;
            try
            {
                string TagStrIN = "";
                TagStrIN = TagStr.Substring(TagStr.IndexOf("(") + 1, TagStr.IndexOf(")") - TagStr.IndexOf("(") - 1);
                string[] TagStrPro = TagStrIN.Split(',');
                int loopnum = System.Convert.ToInt32(TagStrPro[0].ToString());
                returnInt = ((int)(renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "SELECT count(*) FROM [renveNia_Info] WHERE [Deleted]=0 and [IsAudit]=1 and [ColumnID]=" + mColumnID)) + loopnum - 1) / loopnum;
            }
            catch
            {
            }
            return returnInt;
        }
        #endregion
        #endregion

        #region 生成专题列表
        /// <summary>
        /// 生成专题列表
        /// </summary>
        /// <param name="mASpecialID"></param>
        public static void HtmlSpecial(string mASpecialID)
        {
            try
            {
                // ASpecialID values wrap each ID in H and Z, as in H3Z,H7Z. Removing both letters
                // leaves 3,7, and each ID is built in turn. A bare ID such as 3 passes through
                // unchanged, which is how HtmlAllSpecial calls this.
                mASpecialID = mASpecialID.Replace("H", "").Replace("Z", "");
                string[] m = mASpecialID.Split(',');
                foreach (string s in m)
                {
                    HtmlSpecial_Single(Convert.ToInt32(s.ToString()));
                }
            }
            catch (Exception error)
            {
                HttpContext.Current.Response.Write("Htm_D03" + error.Message);
                HttpContext.Current.Response.End();
            }
        }
        /// <summary>
        /// 生成专题列表（内部单个）
        /// </summary>
        /// <param name="mSpecialID"></param>
        public static void HtmlSpecial_Single(int mSpecialID)
        {
            try
            {
                string strHtml = "";
                // Uses the same paging scheme as HtmlColumn. The template comes from the special
                // row, pages go to /special/<SpecialDir>/, and SpecialReplace fills the
                // {special:...} tags. Column-list blocks are expanded with no current column.
                SqlDataReader specialReader = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select * from [renveNia_Special] where  [SpecialID]=" + mSpecialID);
                if (specialReader.Read())
                {
                    strHtml = HtmlRead(specialReader["SpecialTemplate"].ToString());
                    string temphtml = "";
                    string specialHtmlDir = "";
                    string specialHtmlFile = "";
                    specialHtmlDir = "/special/" + specialReader["SpecialDir"].ToString() + "/";
                    string preStr = "\\{renvenia:list\\(.*?\\{\\/renvenia:list\\}";
                    MatchCollection mc = Regex.Matches(strHtml, preStr);
                    if (mc.Count > 0)
                    {
                        // The special's VisitURL is set to its page 1 only when the template has a
                        // list block.
                        renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "update [renveNia_Special] set [VisitURL]=@VisitURL where [SpecialID]=" + mSpecialID, new SqlParameter[] { new SqlParameter("@VisitURL", specialHtmlDir + "index" + renveNia_Function.XMLRead("/xml/Config.xml", "configuration.FileSuffix")) });
                        string loopInfoStr = mc[0].ToString();
                        int loopSpecialPageNum = GetSpecialNum(loopInfoStr, mSpecialID);
                        for (int i = 0; i < loopSpecialPageNum; i++)
                        {
                            specialHtmlFile = "index_" + (i + 1) + renveNia_Function.XMLRead("/xml/Config.xml", "configuration.FileSuffix");
                            if (i == 0)
                            {
                                specialHtmlFile = "index" + renveNia_Function.XMLRead("/xml/Config.xml", "configuration.FileSuffix");
                            }
                            temphtml = strHtml;
                            // As in HtmlColumn, every page is rebuilt from the original template,
                            // and the list block's text is swapped for this page's slice.
                            temphtml = LabelReplace(temphtml);
                            temphtml = SpecialReplace(temphtml, mSpecialID);
                            temphtml = renvenia_loop(temphtml);
                            temphtml = renvenia_column(temphtml, 0);
                            temphtml = temphtml.Replace(loopInfoStr, loop_special(loopInfoStr, mSpecialID, i + 1));
                            temphtml = temphtml.Replace("{renvenia:page}", HtmlPage(specialHtmlDir, loopSpecialPageNum, i + 1));
                            temphtml = SiteReplace(temphtml);
                            temphtml = renvenia_export(temphtml);
                            HtmlCreate(temphtml, specialHtmlDir, specialHtmlFile);
                        }
                    }
                }
                specialReader.Close();
                specialReader.Dispose();
            }
            catch (Exception error)
            {
                HttpContext.Current.Response.Write("Htm_D03" + error.Message);
                HttpContext.Current.Response.End();
            }
        }
        #region 内部专题列表标签内容

        /// <summary>
        /// Membership is tested with LIKE '%H&lt;id&gt;Z%' on ASpecialID. The H and Z delimiters
        /// stop ID 1 from matching inside H12Z. Paging, arguments and ordering work as in
        /// loop_list.
        /// </summary>
        private static string loop_special(string TagStr, int mSpecialID, int currentPage)
        {
            string returnStr = "";
            try
            {
                string TagStrIN = "";
                string infolooptemplate = "";
                TagStrIN = TagStr.Substring(TagStr.IndexOf("(") + 1, TagStr.IndexOf(")") - TagStr.IndexOf("(") - 1).Trim();
                string[] TagStrPro = TagStrIN.Split(',');
                int loopnum = System.Convert.ToInt32(TagStrPro[0].ToString());
                int loopTitleLen = 0;
                if (TagStrPro.Length > 1)
                {
                    loopTitleLen = renveNia_Function.ExportNumber(TagStrPro[1].ToString(), 0);
                }
                string loopOrderBy = "[PubTime] DESC,[InfoID] DESC";
                if (TagStrPro.Length > 2)
                {
                    int loopOrderType = renveNia_Function.ExportNumber(TagStrPro[2].ToString(), 0);
                    if (loopOrderType == 1)
                    {
                        loopOrderBy = "[IsTop] DESC,[PubTime] DESC,[InfoID] DESC";
                    }
                    if (loopOrderType == 2)
                    {
                        loopOrderBy = "[TotalPoint] DESC,[InfoID] DESC";
                    }
                }
                infolooptemplate = TagStr.Substring(TagStr.IndexOf(")") + 2).Replace("{/renvenia:list}", "");
                string Sql = "SELECT TOP " + loopnum + " * FROM [renveNia_Info] WHERE [Deleted]=0 and [IsAudit]=1 and ( [ASpecialID] like '%H" + mSpecialID + "Z%' ) and ([InfoID] NOT IN (SELECT TOP " + (loopnum * (currentPage - 1)) + " [InfoID] FROM [renveNia_Info] where [Deleted]=0 and [IsAudit]=1 and ( [ASpecialID] like '%H" + mSpecialID + "Z%' )  ORDER BY " + loopOrderBy + ")) ORDER BY " + loopOrderBy;
                SqlDataReader infoloopReader = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, Sql);
                while (infoloopReader.Read())
                {
                    string returnInfoStr = InfoReplace(infolooptemplate, Convert.ToInt32(infoloopReader["InfoID"].ToString()), loopTitleLen);
                    returnInfoStr = ColumnReplace(returnInfoStr, Convert.ToInt32(infoloopReader["ColumnID"].ToString()));
                    returnStr = returnStr + returnInfoStr;
                }
                infoloopReader.Close();
                infoloopReader.Dispose();
            }
            catch (Exception error)
            {
                HttpContext.Current.Response.Write("Htm_D03" + error.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }
        #endregion

        #region 生成分页数字
        /// <summary>
        /// Counts the special's undeleted, audited articles with the same membership test as
        /// loop_special. It applies the same ceiling division as GetPageNum and falls back to 1 on
        /// any exception.
        /// </summary>
        private static int GetSpecialNum(string TagStr, int mSpecialID)
        {
            int returnInt = 1;
            try
            {
                string TagStrIN = "";
                TagStrIN = TagStr.Substring(TagStr.IndexOf("(") + 1, TagStr.IndexOf(")") - TagStr.IndexOf("(") - 1);
                string[] TagStrPro = TagStrIN.Split(',');
                int loopnum = System.Convert.ToInt32(TagStrPro[0].ToString());
                returnInt = ((int)(renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "SELECT count(*) FROM [renveNia_Info] WHERE [Deleted]=0 and [IsAudit]=1 and ( [ASpecialID] like '%H" + mSpecialID + "Z%' )")) + loopnum - 1) / loopnum;
            }
            catch
            {
            }
            return returnInt;
        }
        #endregion
        #endregion

        #region 生成首页
        /// <summary>
        /// 生成首页
        /// </summary>
        public static void HtmlIndex()
        {
            // Builds the site root page, index plus FileSuffix, from the template path stored as
            // IndexTemplate, using the same steps as renvenia_search. Any exception is swallowed
            // without a message.
            try
            {
                string strHtml = "";
                string templateDir = "";
                string templateFile = "";
                strHtml = HtmlRead(renveNia_Function.XMLRead("/xml/Config.xml", "configuration.IndexTemplate"));
                templateDir = "/";
                templateFile = "index" + renveNia_Function.XMLRead("/xml/Config.xml", "configuration.FileSuffix");
                strHtml = LabelReplace(strHtml);
                strHtml = renvenia_loop(strHtml);
                strHtml = renvenia_column(strHtml, 0);
                strHtml = SiteReplace(strHtml);
                strHtml = renvenia_export(strHtml);
                // A script tag loading IndexUpdate.aspx is appended after the rendered HTML on
                // every build.
                strHtml = strHtml + "<script type=\"text/javascript\" src=\"/common/IndexUpdate.aspx\"></script>";
                HtmlCreate(strHtml, templateDir, templateFile);
            }
            catch
            {
            }
        }
        #endregion

        #region 生成全部
        /// <summary>
        /// 生成全部
        /// </summary>
        /// <param name="returnURL"></param>
        public static void HtmlAll(string returnURL)
        {
            try
            {
                // Rebuilds the whole site: deletes generated output, writes every article page,
                // then every list column, every special and the index. Progress is reported as
                // articles processed out of the total count.
                renveNia_ProgressBar.beginProgress();
                int i = 0;
                int t = (int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select count(*) from [renveNia_Info]");
                // t is raised to 1 so the percentage never divides by zero when the table is
                // empty.
                if (t < 1)
                {
                    t = 1;
                }
                // The percentage uses integer math: 37 articles done out of 150 gives 3700/150 =
                // 24.
                renveNia_ProgressBar.setProgress(Convert.ToString(i * 100 / t), "正在清空垃圾文件");
                AllHtmlDelete();
                SqlDataReader infoReader = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select * from [renveNia_Info]");
                while (infoReader.Read())
                {
                    i = i + 1;
                    // The status text shows the VisitURL read from this row before HtmlInfo stores
                    // the new one.
                    renveNia_ProgressBar.setProgress(Convert.ToString(i * 100 / t), "正在生成：&nbsp;" + infoReader["VisitURL"].ToString());
                    // Each article is built with its real ID, never 0, so HtmlInfo does not
                    // rebuild column lists here; they are built once below. HtmlInfo still
                    // rebuilds an article's specials on every call.
                    HtmlInfo(Convert.ToInt32(infoReader["InfoID"].ToString()));
                }
                infoReader.Close();
                infoReader.Dispose();
                renveNia_ProgressBar.setProgress(Convert.ToString(i * 100 / t), "正在创建栏目列表");
                HtmlAllColumn();
                renveNia_ProgressBar.setProgress(Convert.ToString(i * 100 / t), "正在创建栏目列表");
                HtmlAllSpecial();
                renveNia_ProgressBar.setProgress(Convert.ToString(i * 100 / t), "正在创建首页");
                HtmlIndex();
                renveNia_ProgressBar.finishProgress(returnURL);
            }
            catch (Exception error)
            {
                HttpContext.Current.Response.Write("Htm_D05<br/>" + error.Message);
                HttpContext.Current.Response.End();
            }
        }
        #region 生成全部栏目
        private static void HtmlAllColumn()
        {
            try
            {
                // Builds the list pages of every type-2 column. An exception escaping HtmlColumn
                // for one column is ignored and the loop moves on.
                SqlDataReader AllColumnReader = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select [ColumnID] from [renveNia_Column] where [ColumnType]=2");
                while (AllColumnReader.Read())
                {
                    try
                    {
                        HtmlColumn(Convert.ToInt32(AllColumnReader["ColumnID"].ToString()));
                    }
                    catch
                    {
                    }
                }
                AllColumnReader.Close();
                AllColumnReader.Dispose();
            }
            catch (Exception error)
            {
                HttpContext.Current.Response.Write("Htm_D05.1<br/>" + error.Message);
                HttpContext.Current.Response.End();
            }
        }
        #endregion

        #region 生成全部专题
        private static void HtmlAllSpecial()
        {
            try
            {
                // Passes each bare SpecialID to HtmlSpecial, which finds no H or Z to strip and
                // builds just that special.
                SqlDataReader AllSpecialReader = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select [SpecialID] from [renveNia_Special] ");
                while (AllSpecialReader.Read())
                {
                    try
                    {
                        HtmlSpecial(AllSpecialReader["SpecialID"].ToString());
                    }
                    catch
                    {
                    }
                }
                AllSpecialReader.Close();
                AllSpecialReader.Dispose();
            }
            catch (Exception error)
            {
                HttpContext.Current.Response.Write("Htm_D05.1<br/>" + error.Message);
                HttpContext.Current.Response.End();
            }
        }
        #endregion
        #endregion
        #endregion

        #region 函数

        #region 获取所有栏目ID
        /// <summary>
        /// 获取所有栏目ID
        /// </summary>
        /// <returns></returns>
        private static string GetAColumnID()
        {
            string tempstr = "";
            try
            {
                // Returns the IDs of all list columns (type 2) as a comma list such as 3,5,8, for
                // use inside IN (...) clauses.
                SqlDataReader TColumnReader = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select [ColumnID] from [renveNia_Column] where [ColumnType]=2");
                while (TColumnReader.Read())
                {
                    tempstr = tempstr + TColumnReader["ColumnID"].ToString() + ",";
                }
                TColumnReader.Close();
                TColumnReader.Dispose();
                // The trailing comma is cut here. With no type-2 column the string is empty,
                // Substring receives length -1 and throws, and the response ends with Htm_E01.
                tempstr = tempstr.Substring(0, tempstr.Length - 1);
            }
            catch (Exception error)
            {
                HttpContext.Current.Response.Write("Htm_E01<br/>" + error.Message);
                HttpContext.Current.Response.End();
            }
            return tempstr;
        }

        /// <summary>
        /// 将逗号分隔的栏目ID转换为整数列表
        /// </summary>
        /// <param name="idList"></param>
        /// <returns></returns>
        private static string ColumnIDList(string idList)
        {
            // Normalizes a comma list of IDs by parsing each part as an integer and writing it
            // back, so ' 3, 05' becomes 3,5. Any part that is not an integer, including the empty
            // part from a doubled comma, throws FormatException to the caller.
            string[] parts = idList.Split(',');
            for (int i = 0; i < parts.Length; i++)
            {
                parts[i] = Convert.ToInt32(parts[i].Trim()).ToString();
            }
            return String.Join(",", parts);
        }
        #endregion

        #region 获取栏目目录
        /// <summary>
        /// 获取目录路径
        /// </summary>
        /// <param name="mColumnID"></param>
        /// <returns></returns>
        private static string GetDir(int mColumnID)
        {
            string tempstr = "";
            try
            {
                // Builds a column's virtual folder from its ColumnDir and those of its ancestors.
                // GetDir_Rec returns names from the column upward, each followed by '|'; for
                // column news under about that is news|about|. The last '|' is cut, the names are
                // reversed and joined with leading slashes, which gives /about/news/.
                string tempstr_rec = GetDir_Rec("", mColumnID);
                // An unknown column gives an empty string, Substring receives length -1 and
                // throws, and the response ends with Htm_E02.
                tempstr_rec = tempstr_rec.Substring(0, tempstr_rec.Length - 1);
                string[] tempstr_recprod = tempstr_rec.Split('|');
                Array.Reverse(tempstr_recprod);
                for (int i = 0; i < tempstr_recprod.Length; i++)
                {
                    tempstr = tempstr + "/" + tempstr_recprod[i].ToString();
                }
                tempstr = tempstr + "/";
            }
            catch (Exception error)
            {
                HttpContext.Current.Response.Write("Htm_E02<br/>" + error.Message);
                HttpContext.Current.Response.End();
            }
            return tempstr;
        }
        #region 递归内部方法
        /// <summary>
        /// 递归内部方法
        /// </summary>
        /// <param name="returnStr"></param>
        /// <param name="mColumnID"></param>
        /// <returns></returns>
        private static string GetDir_Rec(string returnStr, int mColumnID)
        {
            // Adds this column's ColumnDir followed by '|' and recurses into the parent until
            // ParentID is 0. returnStr is only the starting text; the recursive call starts from
            // an empty string, and its result is appended.
            try
            {
                SqlDataReader FColumnReader = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select [ParentID],[ColumnDir] from [renveNia_Column] where [ColumnID]=" + mColumnID);
                if (FColumnReader.Read())
                {
                    // ColumnDir passes through OutputText before it becomes part of the path.
                    returnStr = returnStr + renveNia_Function.OutputText(FColumnReader["ColumnDir"].ToString()) + "|";
                    if (Convert.ToInt32(FColumnReader["ParentID"].ToString()) != 0)
                    {
                        returnStr = returnStr + GetDir_Rec("", Convert.ToInt32(FColumnReader["ParentID"].ToString()));
                    }
                }
                FColumnReader.Close();
                FColumnReader.Dispose();
            }
            catch (Exception error)
            {
                HttpContext.Current.Response.Write("Htm_E02<br/>" + error.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }
        #endregion
        #endregion

        #region 分页数字函数
        private static string HtmlPage(string PageURL, int PageCount, int CurrentPage)
        {
            // Builds the pager markup for static list pages: Previous, a window of up to ten page
            // numbers, Next, and a current/total label. Callers only use it with CurrentPage
            // between 1 and PageCount.
            string returnStr = "";
            try
            {
                // Links are built from bare file names because PageURL is cleared just below. They
                // resolve against the folder of the page being viewed, which is where every page
                // of the list is written.
                string HtmlPageStr = "";
                //close the page url
                PageURL = "";

                // The window is the block of ten that contains the current page. For page 13 of
                // 25, (13+9)/10 = 2, so pages 11 to 20 are shown. For page 23 the window is 21 to
                // 30, cut to 25 by PageCount.
                int TemPageCount = (CurrentPage + 9) / 10;
                int MaxPageCount = TemPageCount * 10;
                int MinPageCount = MaxPageCount - 9;
                if (MinPageCount < 1)
                {
                    MinPageCount = 1;
                }
                if (MaxPageCount > PageCount)
                {
                    MaxPageCount = PageCount;
                }

                if (CurrentPage > 1)
                {
                    // Page 1 is always the plain index file, so both the Previous link from page 2
                    // and the number 1 link use index, not index_1.
                    if (CurrentPage == 2)
                    {
                        HtmlPageStr = HtmlPageStr + "<a href=\"" + PageURL + "index" + renveNia_Function.XMLRead("/xml/Config.xml", "configuration.FileSuffix") + "\">Previous</a>";
                    }
                    else
                    {
                        HtmlPageStr = HtmlPageStr + "<a href=\"" + PageURL + "index_" + (CurrentPage - 1) + renveNia_Function.XMLRead("/xml/Config.xml", "configuration.FileSuffix") + "\">Previous</a>";
                    }
                }
                else
                {
                    HtmlPageStr = HtmlPageStr + "<font disabled=\"disabled\" >Previous</font>";
                }
                for (int page = MinPageCount; page < MaxPageCount + 1; page++)
                {
                    if (page == 1)
                    {
                        // The current page is shown as an unlinked span; every other number in the
                        // window is a link to its file.
                        if (page == CurrentPage)
                        {
                            HtmlPageStr = HtmlPageStr + "<span>" + page.ToString() + "</span>";
                        }
                        else
                        {
                            HtmlPageStr = HtmlPageStr + "<a href=\"" + PageURL + "index" + renveNia_Function.XMLRead("/xml/Config.xml", "configuration.FileSuffix") + "\">" + page.ToString() + "</a>";
                        }
                    }
                    else
                    {
                        if (page == CurrentPage)
                        {
                            HtmlPageStr = HtmlPageStr + "<span>" + page.ToString() + "</span>";
                        }
                        else
                        {
                            HtmlPageStr = HtmlPageStr + "<a href=\"" + PageURL + "index_" + page.ToString() + renveNia_Function.XMLRead("/xml/Config.xml", "configuration.FileSuffix") + "\">" + page.ToString() + "</a>";
                        }
                    }
                }
                // Next is a link only before the last page. On the last page it becomes a disabled
                // font element, like Previous on page 1.
                if (CurrentPage < PageCount)
                {
                    HtmlPageStr = HtmlPageStr + "<a href=\"" + PageURL + "index_" + (CurrentPage + 1) + renveNia_Function.XMLRead("/xml/Config.xml", "configuration.FileSuffix") + "\">Next</a>";
                }
                else
                {
                    HtmlPageStr = HtmlPageStr + "<font disabled=\"disabled\">Next</font>";
                }
                // The label shows the current page and the total, for example 3/25.
                HtmlPageStr = HtmlPageStr + "<font>" + CurrentPage + "/" + PageCount + "</font>";
                returnStr = HtmlPageStr;
            }
            catch (Exception error)
            {
                HttpContext.Current.Response.Write("Htm_E03<br/>" + error.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }
        #endregion

        #region 专题对归属栏目进行重写URL
        /// <summary>
        /// 父类 页面地址
        /// </summary>
        /// <param name="mColumnID"></param>
        /// <param name="mVisitURL"></param>
        private static void FVisitURL(int mColumnID, string mVisitURL)
        {
            try
            {
                // Passes an article page's URL up the column tree. When the column is its parent's
                // first child (lowest OrderID, then ColumnID), a type-1 parent gets this URL as
                // its VisitURL. The walk continues upward while the parent's Depth is above 0, and
                // it stops at the first column that is not its parent's first child.
                int mFColumnID = (int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select [ParentID] from [renveNia_Column] where [ColumnID]=" + mColumnID);
                // A top-level column has ParentID 0, so there is no parent to update.
                if (mFColumnID > 0)
                {
                    int TmColumnID = (int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select top 1 [ColumnID] from [renveNia_Column] where [ParentID]=" + mFColumnID + " order by [OrderID],[ColumnID]");
                    if (TmColumnID == mColumnID)
                    {
                        int mFColumnType = (int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select [ColumnType] from [renveNia_Column] where [ColumnID]=" + mFColumnID);
                        int mFColumnDepth = (int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select [Depth] from [renveNia_Column] where [ColumnID]=" + mFColumnID);
                        if (mFColumnType == 1)
                        {
                            renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "update [renveNia_Column] set [VisitURL]=@VisitURL where [ColumnID]=" + mFColumnID, new SqlParameter[] { new SqlParameter("@VisitURL", mVisitURL) });
                        }
                        // Example: an article in column 12, the first child of 5, which is the
                        // first child of 1. Column 5 is updated if it is type 1; if 5 has Depth
                        // above 0, the same check then updates 1 if 1 is type 1.
                        if (mFColumnDepth > 0)
                        {
                            FVisitURL(mFColumnID, mVisitURL);
                        }
                    }
                }
            }
            catch (Exception error)
            {
                HttpContext.Current.Response.Write("Htm_E04<br/>" + error.Message);
                HttpContext.Current.Response.End();
            }
        }
        #endregion

        #region 垃圾html文件清除
        /// <summary>
        /// 垃圾html文件清除
        /// </summary>
        private static void AllHtmlDelete()
        {
            try
            {
                // Clears generated output before a full rebuild. It removes the folder of every
                // top-level column, and child column folders sit inside these because GetDir nests
                // them. A failure for one column's folder is ignored.
                SqlDataReader headcolumnReader = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select [ColumnID] from [renveNia_Column] where [ParentID]=0");
                while (headcolumnReader.Read())
                {
                    try
                    {
                        renveNia_Function.FolderDelete(GetDir(Convert.ToInt32(headcolumnReader["ColumnID"].ToString())));
                    }
                    catch
                    {
                    }
                }
                headcolumnReader.Close();
                headcolumnReader.Dispose();
                // The root index is removed under all three suffixes .htm, .html and .shtml, and
                // the /special/ folder is deleted, so output in a previously configured suffix
                // does not remain.
                renveNia_Function.FileDelete("/index.htm");
                renveNia_Function.FileDelete("/index.html");
                renveNia_Function.FileDelete("/index.shtml");
                renveNia_Function.FolderDelete("/special/");
            }
            catch (Exception error)
            {
                HttpContext.Current.Response.Write("Htm_E05<br/>" + error.Message);
                HttpContext.Current.Response.End();
            }
        }
        #endregion
        #endregion
    }
}
