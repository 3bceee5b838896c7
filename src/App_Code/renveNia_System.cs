/*
 * Keeps back-office login bookkeeping, the per-login security code, the administrator list and
 * dated database backups, all as static methods over SQL tables reached through
 * renveNia_SQLHelper. A login attempt goes through LoginFailNum, which finds or creates the
 * failure row for the email and client IP and returns its count. From there it goes either to
 * LoginFailAdd, which stores that count plus one, or to LoginSuccess, which sets the cookies,
 * stamps the admin and online rows and zeroes the count. LoginSecurityID puts a random
 * 32-character hex code in a cookie that SecurityMain later compares with the code handed to it.
 * The public static methods report an exception by writing a short error code and its message to
 * the response and ending it.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Text;
using System.Web;

/// <summary>
/// 后台：系统管理(登录、管理员、数据库备份)
/// </summary>
namespace renveNia.CMS
{

    public class renveNia_System
    {

        public renveNia_System()
        {
        }

        //登录邮箱与登录IP参数
        private static SqlParameter[] LoginParams(string mEmail)
        {
            // A new array with new parameter objects is built on every call because ADO.NET will
            // not attach one SqlParameter to two commands at once; a null email or client IP is
            // sent as an empty string.
            return new SqlParameter[] {
                new SqlParameter("@Email", (object)mEmail ?? ""),
                new SqlParameter("@LoginIP", (object)renveNia_Function.GetClientIP() ?? "")
            };
        }

        //读取登录失败次数
        public static int LoginFailNum(string mEmail)
        {
            int mFailNum = 0;
            SqlDataReader renveNia_sqlReader = null;
            try
            {
                // There is one row per email and client IP pair, so the same login email used from
                // another IP gets its own count.
                renveNia_sqlReader = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select * from [renveNia_Fail] where [Email]=@Email and [LoginIP]=@LoginIP", LoginParams(mEmail));
                if (renveNia_sqlReader.Read())
                {
                    // When TimeDiffer reports more than 6900 between now and the stored LoginTime,
                    // only the stamp is refreshed and 0 is returned, while the stored FailNum is
                    // left as is; LoginFailAdd then writes 0 + 1, so a stale count of 4 restarts
                    // at 1.
                    int mDiffer = renveNia_Function.TimeDiffer(DateTime.Now, (DateTime)renveNia_sqlReader["LoginTime"]);
                    if (mDiffer > 6900)
                    {
                        // The timestamp is spliced in as DateTime.Now's string form in the server
                        // culture, while the email and IP stay parameters.
                        renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "update [renveNia_Fail] set [LoginTime]='" + DateTime.Now + "' where [Email]=@Email and [LoginIP]=@LoginIP", LoginParams(mEmail));
                    }
                    else
                    {
                        mFailNum = Convert.ToInt32(renveNia_sqlReader["FailNum"].ToString());
                    }
                }
                else
                {
                    // A first attempt inserts the row with FailNum 0 and returns 0, so the update
                    // in LoginFailAdd later has a row to hit.
                    string sqlStr = "insert into [renveNia_Fail]([Email],[LoginIP],[LoginTime],[FailNum])  values(@Email,@LoginIP,'" + DateTime.Now + "',0)";
                    renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, sqlStr, LoginParams(mEmail));
                }
                renveNia_sqlReader.Close();
                renveNia_sqlReader.Dispose();
            }
            catch (Exception ex)
            {
                if (renveNia_sqlReader != null) { renveNia_sqlReader.Close(); }
                // Response.End stops the request here, so after a database error the caller never
                // receives a return value.
                HttpContext.Current.Response.Write("Sys_A01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return mFailNum;
        }

        //登录失败次数加一
        public static void LoginFailAdd(string mEmail, int mFailNum)
        {
            try
            {
                // The column is set to the passed count plus one rather than incremented in SQL,
                // so the stored value is only as right as the mFailNum the caller got from
                // LoginFailNum; with no matching row the update changes nothing.
                string sqlStr = "update [renveNia_Fail] set [FailNum]=" + (mFailNum + 1) + " where [Email]=@Email and [LoginIP]=@LoginIP";
                renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, sqlStr, LoginParams(mEmail));
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Sys_A02<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
        }

        //登录成功
        public static void LoginSuccess(string mEmail, bool isRem)
        {
            //写入登录Cookie
            try
            {
                // The Admin cookie pairs the email, passed through OutputText, with the current
                // session ID and lasts one day; SecurityMain only checks that this cookie exists.
                HttpCookie mCookie = new HttpCookie("Admin");
                mCookie["loginEmail"] = renveNia_Function.OutputText(mEmail);
                mCookie["loginSessionID"] = HttpContext.Current.Session.SessionID.ToString();
                mCookie.Expires = DateTime.Now.AddDays(1);
                HttpContext.Current.Response.Cookies.Add(mCookie);
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Sys_A03<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }

            //记住登录邮箱
            try
            {
                // When isRem is false, touching Response.Cookies["remEmail"] creates that cookie
                // in the response if needed, and an expiry of now makes the browser drop any
                // stored copy.
                if (isRem)
                {
                    HttpCookie mRemCookie = new HttpCookie("remEmail");
                    mRemCookie.Value = renveNia_Function.OutputText(mEmail);
                    mRemCookie.Expires = DateTime.Now.AddDays(365);
                    HttpContext.Current.Response.Cookies.Add(mRemCookie);
                }
                else
                {
                    HttpContext.Current.Response.Cookies["remEmail"].Expires = DateTime.Now.AddDays(0);
                }
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Sys_A03<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }

            //更新管理员登录信息
            try
            {
                // Each of the four steps has its own try block, but an error in any of them ends
                // the response, so everything after it is skipped; this step stamps the admin row
                // with the client IP and time.
                string sqlStr = "update [renveNia_Admin] set [LoginIP]=@LoginIP,[LoginTime]='" + DateTime.Now + "' where [Email]=@Email";
                renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, sqlStr, LoginParams(mEmail));
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Sys_A03<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }

            //更新在线信息并清零失败次数
            try
            {
                // Deleting before inserting leaves a single online row for this email, carrying
                // the same session ID the new Admin cookie holds.
                string sqlDel = "delete from [renveNia_Online] where [Email]=@Email";
                renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, sqlDel, LoginParams(mEmail));

                string sqlInsert = "insert into [renveNia_Online]([Email],[OSessionID],[LoginIP],[LoginTime],[UpdateTime])  values(@Email,'" + HttpContext.Current.Session.SessionID.ToString() + "',@LoginIP,'" + DateTime.Now + "','" + DateTime.Now + "')";
                renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, sqlInsert, LoginParams(mEmail));

                // Resetting here is what lets the next LoginFailNum for this email and IP return 0
                // even inside the time window.
                string sqlFail = "update [renveNia_Fail] set [FailNum]=0  where [Email]=@Email and [LoginIP]=@LoginIP";
                renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, sqlFail, LoginParams(mEmail));
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Sys_A03<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
        }

        //生成安全验证码
        public static string LoginSecurityID()
        {
            string mSecurityID = "";
            try
            {
                // 16 random bytes written as two uppercase hex digits each give a 32-character
                // code, the exact length SecurityMain requires.
                byte[] mBytes = new byte[16];
                new RNGCryptoServiceProvider().GetBytes(mBytes);
                StringBuilder mBuilder = new StringBuilder();
                foreach (byte mByte in mBytes) { mBuilder.Append(mByte.ToString("X2")); }
                mSecurityID = mBuilder.ToString();

                // The same code is returned to the caller and sent as a one-day cookie, so the two
                // copies can be compared on later requests.
                HttpCookie mCookie = new HttpCookie("SecurityID");
                mCookie.Value = mSecurityID;
                mCookie.Expires = DateTime.Now.AddDays(1);
                HttpContext.Current.Response.Cookies.Add(mCookie);
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Sys_A04<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return mSecurityID;
        }

        //验证安全验证码
        public static void SecurityMain(string mID)
        {
            try
            {
                // The checks run in this order: length, SecurityID cookie present, exact match
                // with that cookie, Admin cookie present. The first one that fails alerts its ETA
                // code, sends the browser to Default.aspx and ends the response; passing all of
                // them returns without output, and a null mID throws into the catch.
                if (mID.Length != 32)
                {
                    HttpContext.Current.Response.Write("<script type=\"text/javascript\">alert(\"ETA01：\\n对不起，安全验证码信息获取不正确，请重新登录后台。\");window.location.href=\"Default.aspx\";</script>");
                    HttpContext.Current.Response.End();
                }
                else if (HttpContext.Current.Request.Cookies["SecurityID"] == null)
                {
                    HttpContext.Current.Response.Write("<script type=\"text/javascript\">alert(\"ETA02：\\n对不起，安全验证码信息无法读取，请重新登录后台。\");window.location.href=\"Default.aspx\";</script>");
                    HttpContext.Current.Response.End();
                }
                else if (string.Compare(mID, HttpContext.Current.Request.Cookies["SecurityID"].Value.ToString()) != 0)
                {
                    HttpContext.Current.Response.Write("<script type=\"text/javascript\">alert(\"ETA03：\\n对不起，安全验证码信息验证失败，请重新登录后台。\");window.location.href=\"Default.aspx\";</script>");
                    HttpContext.Current.Response.End();
                }
                else if (HttpContext.Current.Request.Cookies["Admin"] == null)
                {
                    HttpContext.Current.Response.Write("<script type=\"text/javascript\">alert(\"ETA04：\\n对不起，系统登录信息读取失败，请重新登录后台。\");window.location.href=\"Default.aspx\";</script>");
                    HttpContext.Current.Response.End();
                }
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Sys_B01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
        }

        //管理员列表
        public static string AdminData()
        {
            string mHtml = "";
            try
            {
                mHtml += "<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\" id=\"GridView1\" style=\"width:100%;\">";
                mHtml += "<tr>";
                mHtml += "<td class=\"t_title\" >登录邮箱</td>";
                mHtml += "<td class=\"t_title\" >最后登录IP</td>";
                mHtml += "<td class=\"t_title\" >最后登录时间</td>";
                mHtml += "<td class=\"t_title\" >操作</td>";
                mHtml += "</tr>";

                // Rows come in AdminID order. A row with IsSystem equal to 1 gets disabled cells
                // and plain spans instead of links, and every other row links its AdminID through
                // ?delID= (posting the form) or ?defaultID= (via tRedirect); column values are
                // concatenated into the HTML as read.
                SqlDataReader renveNia_sqlReader = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "SELECT  * FROM [renveNia_Admin]  ORDER BY [AdminID]");
                while (renveNia_sqlReader.Read())
                {
                    if (Convert.ToInt32(renveNia_sqlReader["IsSystem"].ToString()) == 1)
                    {
                        //系统管理员不可操作
                        mHtml += "<tr  onmouseover=\"bgColor='#fbf9d0';\" onmouseout=\"bgColor='#FFFFFF';\">";
                        mHtml += "<td class=\"t_row\" disabled=\"disabled\" >" + renveNia_sqlReader["Email"] + "</td>";
                        mHtml += "<td class=\"t_row\" disabled=\"disabled\" >" + renveNia_sqlReader["LoginIP"] + "</td>";
                        mHtml += "<td class=\"t_row\" disabled=\"disabled\" >" + renveNia_sqlReader["LoginTime"] + "</td>";
                        mHtml += "<td class=\"t_row\" >\n";
                        mHtml += "<span  disabled=\"disabled\">[删除]</span>&nbsp;&nbsp;\n";
                        mHtml += "<span  disabled=\"disabled\">[初始密码]</span>\n";
                        mHtml += "</td>\n";
                        mHtml += "</tr>";
                    }
                    else
                    {
                        mHtml += "<tr onmouseover=\"bgColor='#fbf9d0';\" onmouseout=\"bgColor='#FFFFFF';\" >";
                        mHtml += "<td class=\"t_row\" >" + renveNia_sqlReader["Email"] + "</td>";
                        mHtml += "<td class=\"t_row\" >" + renveNia_sqlReader["LoginIP"] + "</td>";
                        mHtml += "<td class=\"t_row\" >" + renveNia_sqlReader["LoginTime"] + "</td>";
                        mHtml += "<td class=\"t_row\" onClick=\"javascript:td_chkRow(this,'" + renveNia_sqlReader["AdminID"].ToString() + "');\">\n";
                        mHtml += "[<a href=\"javascript:tGoto();\" onClick=\"javascript:document.forms[0].action='?delID=" + renveNia_sqlReader["AdminID"].ToString() + "';document.forms[0].submit();return false;\" title=\"删除后无法恢复\">删除</a>]&nbsp;&nbsp;\n";
                        mHtml += "[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('?defaultID=" + renveNia_sqlReader["AdminID"].ToString() + "');return false;\" title=\"初始密码为123456\" >初始密码</a>]\n";
                        mHtml += "</td>\n";
                        mHtml += "</tr>";
                    }
                }
                renveNia_sqlReader.Close();
                renveNia_sqlReader.Dispose();
                mHtml += "</table>";
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Sys_C01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return mHtml;
        }

        //备份数据库
        public static bool DatabaseBackup()
        {
            bool mResult = true;
            SqlDataReader renveNia_sqlReader = null;
            try
            {
                // The database name comes from BaseConfig.DbName in /renveNia.config, and the file
                // is named after the current date in yyyy-MM-dd form, so there is one file name
                // per day.
                string mDbName = renveNia_Function.XMLRead("/renveNia.config", "BaseConfig.DbName").ToString();
                string mDbPath = "/UploadFile/DataBase/" + DateTime.Now.ToString("yyyy-MM-dd") + ".bak";
                string sqlBackup = "use master backup database @DbName to disk=@DiskPath";

                // The DbName column of renveNia_Database holds that date string, not the database
                // name, so finding today's row means a backup already ran, and the method returns
                // false without backing up.
                renveNia_sqlReader = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select * from [renveNia_Database] where [DbName]='" + DateTime.Now.ToString("yyyy-MM-dd") + "'");
                if (renveNia_sqlReader.Read())
                {
                    //当天已备份
                    mResult = false;
                }
                else
                {
                    // Empties every pooled connection in the process before the backup statement,
                    // so the commands after it open new connections.
                    SqlConnection.ClearAllPools();

                    SqlParameter[] mBackupParams = new SqlParameter[] {
                        new SqlParameter("@DbName", (object)mDbName ?? ""),
                        new SqlParameter("@DiskPath", HttpContext.Current.Server.MapPath(mDbPath))
                    };
                    // T-SQL BACKUP DATABASE accepts variables for both the database name and the
                    // disk path, which is why both can be passed as parameters; the path is
                    // MapPath's physical form of the virtual one.
                    renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, sqlBackup, mBackupParams);
                    //备份成功后再写入记录
                    string sqlStr = "insert into [renveNia_Database](DbName,DbPath,AddTime) values('" + DateTime.Now.ToString("yyyy-MM-dd") + "','" + mDbPath + "','" + DateTime.Now + "')";
                    renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, sqlStr);
                }
                renveNia_sqlReader.Close();
                renveNia_sqlReader.Dispose();
            }
            catch (Exception ex)
            {
                if (renveNia_sqlReader != null) { renveNia_sqlReader.Close(); }
                HttpContext.Current.Response.Write("Sys_D01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
                mResult = false;
            }
            return mResult;
        }

        //数据库备份列表
        public static string DatabaseData()
        {
            string mHtml = "";
            try
            {
                mHtml += "<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\" id=\"GridView1\" style=\"width:100%;\">\n";
                mHtml += "<tr>\n";
                mHtml += "<td class=\"t_title\" >文件名</td>\n";
                mHtml += "<td class=\"t_title\" >创建日期</td>\n";
                mHtml += "<td class=\"t_title\">操作</td>\n";
                mHtml += "</tr>\n";

                // Records come newest first by DbID. The date is shown with the "G" format (short
                // date and long time in the server culture), delete posts ?delID= with DbID, and
                // download sends the stored virtual path to /common/LoadFile.aspx.
                SqlDataReader renveNia_sqlReader = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select * from [renveNia_Database] order by [DbID] DESC");
                while (renveNia_sqlReader.Read())
                {
                    mHtml += "<tr onmouseover=\"bgColor='#fbf9d0';\" onmouseout=\"bgColor='#FFFFFF';\" >\n";
                    mHtml += "<td class=\"t_row\">" + renveNia_sqlReader["DbName"].ToString() + "</td>\n";
                    mHtml += "<td class=\"t_row\" >" + string.Format("{0:G}", Convert.ToDateTime(renveNia_sqlReader["AddTime"].ToString())) + "</td>\n";
                    mHtml += "<td class=\"t_row\" >\n";
                    mHtml += "[<a href=\"javascript:tGoto();\" onClick=\"javascript:document.forms[0].action='?delID=" + renveNia_sqlReader["DbID"].ToString() + "';document.forms[0].submit();return false;\" >删除</a>]&nbsp;&nbsp;&nbsp;&nbsp;";
                    mHtml += "[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('/common/LoadFile.aspx?filePath=" + renveNia_sqlReader["DbPath"].ToString() + "');return false;\" >下载</a>]";
                    mHtml += "</td>\n";
                    mHtml += "</tr>\n";
                }
                renveNia_sqlReader.Close();
                renveNia_sqlReader.Dispose();
                mHtml += "</table>\n";
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Sys_D02<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return mHtml;
        }

        //删除数据库备份
        public static void DatabaseDel(int mDbID)
        {
            try
            {
                // The file at the stored DbPath is deleted only when the record is found, but the
                // row delete below runs in every case and affects nothing for an unknown ID.
                SqlDataReader renveNia_sqlReader = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select * from [renveNia_Database] where [DbID]=" + mDbID);
                if (renveNia_sqlReader.Read())
                {
                    renveNia_Function.FileDelete(renveNia_sqlReader["DbPath"].ToString());
                }
                renveNia_sqlReader.Close();
                renveNia_sqlReader.Dispose();

                string sqlStr = "delete from [renveNia_Database]  where [DbID]=" + mDbID;
                renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, sqlStr);
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Sys_D03<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
        }

    }
}
