using System;
using System.Web;

namespace renveNia.CMS
{
    /// <summary>
    /// All state is static, so it is shared by every request in the application domain; the public
    /// instance constructor adds nothing.
    /// </summary>
    public class renveNia_Version
    {
        
//B region
        private static string _SoftCode;
        /// <summary>
        /// Version string sent in the licence query; the display label shown to users is kept
        /// separately in _BuildName.
        /// </summary>
        private static string _SoftVersion;
        /// <summary>
        /// Host of the first request that touched the class, or empty for local and private
        /// addresses. Empty here also disables the remote licence query.
        /// </summary>
        private static string _SoftDomain;
        /// <summary>
        /// Full query URL, fixed once in the static constructor; changing the code, version or
        /// domain fields later does not update it.
        /// </summary>
        private static string _AuthURL;
        private static int _AuthType;
        private static string _BuildName;
        private static string _BuildDate;

//H region
        public renveNia_Version()
        {
        }

        /// <summary>
        /// Runs once, before the first use of the class. The assignments are ordered so that the
        /// code, version and domain are set before they are concatenated into the URL. Because the
        /// domain comes from HttpContext.Current, it reflects whichever request arrives first;
        /// without a current request, GetDomain returns empty.
        /// </summary>
        static renveNia_Version()
        {
            _SoftCode = "2";
            _SoftVersion = "1.0.0.2";
            _SoftDomain = GetDomain().Trim();
            _AuthURL = "http://auth.vendor.example/GetAuth.aspx?SoftCode=" + _SoftCode + "&SoftVersion=" + _SoftVersion + "&SoftDomain=" + _SoftDomain;
            _AuthType = 0;
            _BuildName = "V1.0 beta2";
            _BuildDate = "2011-06-18";
        }

//B static function
        public static string SysMain()
        {
            // Stays empty if the first statement throws, though the catch ends the response in
            // that case.
            string strMain = "";
            try
            {
                // Re-queries the licence status each time the frame page is built. The request can
                // block for up to the 1500 ms timeout set in GetAuthType.
                _AuthType = GetAuthType(_AuthURL, _SoftDomain);
                //==================================================================
                strMain = strMain + "<html xmlns=\"http://www.w3.org/1999/xhtml\" >\n";
                strMain = strMain + "<head>\n";
                strMain = strMain + "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />\n";
                strMain = strMain + "<title>renveNia CMS -Powered by vendor.example</title>\n";
                strMain = strMain + "<link href=\"skin/main.css\" rel=\"stylesheet\" type=\"text/css\" />\n";
                strMain = strMain + "<script type=\"text/javascript\"  src=\"skin/common.js\"></script>\n";
                strMain = strMain + "<script type=\"text/javascript\"  src=\"skin/main.js\"></script> \n";
                strMain = strMain + "</head>\n";
                //==================================================================
                strMain = strMain + "<body>\n";
                strMain = strMain + "<table width=\"100%\"  height=\"100%\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\">\n";
                strMain = strMain + "<tr>\n";
                strMain = strMain + "<td align=\"center\" class=\"t_header\"><img src=\"skin/logo.gif\" width=\"135\" height=\"35\"></td>\n";
                // Reads loginEmail from the Admin cookie and HTML-encodes it before writing. If
                // the cookie or its value is missing, the call throws and the catch ends the
                // response, so this page depends on a logged-in admin cookie.
                strMain = strMain + "<td class=\"t_header\">" +
                    "<div class=\"r_left\"><strong>" + HttpUtility.HtmlEncode(HttpContext.Current.Request.Cookies["Admin"]["loginEmail"].ToString()) + "</strong>&nbsp;" +
                    "[&nbsp;" +
                    "<a href=\"javascript:tGoto();\" onClick=\"javascript:tChoose('','sysHome.aspx');\" >首页</a>，" +
                    "<a href=\"javascript:tGoto();\" onClick=\"javascript:tChoose('','ModifyPassword.aspx');\" >修改密码</a>，" +
                    "<a href=\"javascript:tGoto();\" onClick=\"window.location.href='sysQuit.aspx';return false;\" >退出</a>&nbsp;" +
                    "]&nbsp;" +
                    "</div>" +
                    "<div class=\"r_right\"><script language=\"JavaScript\" type=\"text/JavaScript\" src=\"skin/date.js\"></script>";
                strMain = strMain + "</td>\n";
                strMain = strMain + "</tr>\n";
                strMain = strMain + "<tr>\n";
                strMain = strMain + "<td valign=\"top\" class=\"t_sidebar\">\n";
                strMain = strMain + "<ul class=\"menu\" id=\"LeftMenu\">\n";
                // Each menu item calls the client-side tChoose with a page path relative to the
                // admin folder. The iframe below starts on sysHome.aspx, which the header's home
                // link also targets.
                strMain = strMain + "<li><a href=\"javascript:tGoto();\" onClick=\"tChoose(this,'Info/InfoIndex.aspx');\" onFocus=\"this.blur();\"><span style=\"background-image: url(skin/vip_mi1.png);background-repeat: no-repeat;background-position: left center;padding-left: 25px;height:26px;line-height:26px;cursor:pointer;\">信息管理</span></a></li>\n";
                strMain = strMain + "<li><a href=\"javascript:tGoto();\" onClick=\"tChoose(this,'Info/CommentShow.aspx');\" onFocus=\"this.blur();\"><span style=\"background-image: url(skin/vip_mi2.png);background-repeat: no-repeat;background-position: left center;padding-left: 25px;height:26px;line-height:26px;cursor:pointer;\">评论管理</span></a></li>\n";
                strMain = strMain + "<li><span class=\"menu_line\"></span></li>\n";
                strMain = strMain + "<li><a href=\"javascript:tGoto();\" onClick=\"tChoose(this,'Info/ColumnShow.aspx');\" onFocus=\"this.blur();\"><span style=\"background-image: url(skin/vip_mi3.png);background-repeat: no-repeat;background-position: left center;padding-left: 25px;height:26px;line-height:26px;cursor:pointer;\">网站栏目</span></a></li>\n";
                strMain = strMain + "<li><a href=\"javascript:tGoto();\" onClick=\"tChoose(this,'Info/SpecialShow.aspx');\" onFocus=\"this.blur();\"><span style=\"background-image: url(skin/vip_mi4.png);background-repeat: no-repeat;background-position: left center;padding-left: 25px;height:26px;line-height:26px;cursor:pointer;\">网站专题</span></a></li>\n";
                strMain = strMain + "<li><a href=\"javascript:tGoto();\" onClick=\"tChoose(this,'Info/LabelShow.aspx');\" onFocus=\"this.blur();\"><span style=\"background-image: url(skin/vip_mi6.png);background-repeat: no-repeat;background-position: left center;padding-left: 25px;height:26px;line-height:26px;cursor:pointer;\">标签管理</span></a></li>\n";
                strMain = strMain + "<li><a href=\"javascript:tGoto();\" onClick=\"tChoose(this,'Info/TemplateShow.aspx');\" onFocus=\"this.blur();\"><span style=\"background-image: url(skin/vip_mi5.png);background-repeat: no-repeat;background-position: left center;padding-left: 25px;height:26px;line-height:26px;cursor:pointer;\">模板管理</span></a></li>\n";
                strMain = strMain + "<li><span class=\"menu_line\"></span></li>\n";
                strMain = strMain + "<li><a href=\"javascript:tGoto();\" onClick=\"tChoose(this,'Info/MsgShow.aspx');\" onFocus=\"this.blur();\"><span style=\"background-image: url(skin/vip_mi7.png);background-repeat: no-repeat;background-position: left center;padding-left: 25px;height:26px;line-height:26px;cursor:pointer;\">留言管理</span></a></li>\n";
                strMain = strMain + "<li><a href=\"javascript:tGoto();\" onClick=\"tChoose(this,'Advert/BoardShow.aspx');\" onFocus=\"this.blur();\"><span style=\"background-image: url(skin/vip_mi8.png);background-repeat: no-repeat;background-position: left center;padding-left: 25px;height:26px;line-height:26px;cursor:pointer;\">广告管理</span></a></li>\n";
                strMain = strMain + "<li><span class=\"menu_line\"></span></li>\n";
                strMain = strMain + "<li><a href=\"javascript:tGoto();\" onClick=\"tChoose(this,'System/SysDatabase.aspx');\" onFocus=\"this.blur();\"><span style=\"background-image: url(skin/vip_mi9.png);background-repeat: no-repeat;background-position: left center;padding-left: 25px;height:26px;line-height:26px;cursor:pointer;\">数据备份</span></a></li>\n";
                strMain = strMain + "<li><a href=\"javascript:tGoto();\" onClick=\"tChoose(this,'System/SysConfig.aspx');\" onFocus=\"this.blur();\"><span style=\"background-image: url(skin/vip_mi10.png);background-repeat: no-repeat;background-position: left center;padding-left: 25px;height:26px;line-height:26px;cursor:pointer;\">网站设置</span></a></li>\n";
                strMain = strMain + "<li><span class=\"menu_line\"></span></li>\n";
                strMain = strMain + "<li><a href=\"javascript:tGoto();\" onClick=\"tChoose(this,'System/AdminShow.aspx');\" onFocus=\"this.blur();\"><span style=\"background-image: url(skin/vip_mi11.png);background-repeat: no-repeat;background-position: left center;padding-left: 25px;height:26px;line-height:26px;cursor:pointer;\">账号管理</span></a></li>\n";
                strMain = strMain + "</ul>\n";
                strMain = strMain + "</td>\n";
                // The iframe is named divMain so that script in skin/main.js can address it by
                // that name or id; the content pages load inside it.
                strMain = strMain + "<td class=\"t_content\"><iframe src=\"sysHome.aspx\" style=\"width:100%;height:100%\" frameborder=\"0\"  id=\"divMain\" name=\"divMain\" scrolling=\"auto\"></iframe></td>\n";
                strMain = strMain + "</tr>\n";
                strMain = strMain + "</table>\n";
                strMain = strMain + "</body>\n";
                strMain = strMain + "</html>\n";
                //==================================================================
            }
            catch (Exception ex)
            {
                // Writes a fixed prefix plus the exception message and stops the response, so the
                // caller never receives a partial page.
                HttpContext.Current.Response.Write("[尊重创新]<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return strMain;
        }

        /// <summary>
        /// Produces the status page shown in the iframe. It makes no network call and only reads
        /// the _AuthType cached by the last SysMain run; before any SysMain call, the value is 0
        /// and the unlicensed line is shown.
        /// </summary>
        public static string SysHome()
        {
            string strHome = "";
            try
            {
                strHome = strHome + "<!DOCTYPE html PUBLIC \" -//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\n";
                strHome = strHome + "<html xmlns=\"http://www.w3.org/1999/xhtml\">\n";
                strHome = strHome + "<head>\n";
                strHome = strHome + "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />\n";
                strHome = strHome + "<title>renveNia CMS</title>\n";
                strHome = strHome + "<style type=\"text/css\">\n";
                strHome = strHome + "<!--\n";
                strHome = strHome + "body{font-size: 12px;color: #333333;margin:0px;background-color:#FFFFFF;}\n";
                strHome = strHome + "a {color:#006600;text-decoration: none;}\n";
                strHome = strHome + "a:hover {text-decoration: underline;}\n";
                strHome = strHome + "-->\n";
                strHome = strHome + "</style>\n";
                strHome = strHome + "</head>\n";
                strHome = strHome + "<body>\n";
                strHome = strHome + "<div style=\" padding-left:20px; margin-top:20px; line-height:22px;\">\n";
                //========================================================================
                if (_AuthType == 1)
                {
                    // Only the value 1 counts as licensed. Any other value, including the 0
                    // returned on a failed lookup, takes the else branch.
                    strHome = strHome + "已授权用户<br/>\n";
                }
                else
                {
                    strHome = strHome + "<font color=\"#FF0000\">非授权用户</font><br/>\n";
                }
                //========================================================================
                strHome = strHome + "程序名称：renveNia CMS 企业版<br/>\n";
                strHome = strHome + "当前版本：" + _BuildName + "<br/>\n";
                strHome = strHome + "发布日期：" + _BuildDate + "<br />\n";
                strHome = strHome + "<br />\n";
                strHome = strHome + "研发咨询：<a href=\"mailto:support@vendor.example\">support@vendor.example</a><br/>\n";
                strHome = strHome + "官方网站：<a href=\"http://www.vendor.example\" target=\"_blank\">www.vendor.example</a><br/>\n";
                strHome = strHome + "<br/><font color=\"#FF0000\">声明：本次发布仅供测试使用，测试期将在2011.9.15结束，结束后将禁止使用</font><br/>\n";
                strHome = strHome + "</div>\n";
                strHome = strHome + "</body>\n";
                strHome = strHome + "</html>\n";
                //========================================================================
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("[尊重创新]<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return strHome;
        }

        /// <summary>
        /// Returns silently when neither condition holds. Otherwise it writes an alert script that
        /// redirects the parent frame, then ends the response.
        /// </summary>
        public static void Copyright()
        {
            try
            {
                // Uses the cached status from the last SysMain call, so a shutdown only takes
                // effect after SysMain has fetched a 9.
                if (_AuthType == 9)
                {
                    HttpContext.Current.Response.Write("<script language='javascript'>alert('由于你的站点涉嫌商业行为已被强制关闭，如果问题或需要请联系我们授权！');parent.location.href='http://www.vendor.example/';</script>");
                    HttpContext.Current.Response.End();
                }
                //========================
                System.DateTime DueTime = Convert.ToDateTime("2011-09-15 12:55:55");
                // A negative result means the deadline has passed. The TimeSpan components all
                // share the sign of the whole span, so they can be summed directly.
                TimeSpan ts = DueTime - DateTime.Now;                                       //计算时间差
                // Converts the remaining time to whole seconds. For example, 1 day, 2 h, 3 min and
                // 4 s gives 86400 + 7200 + 180 + 4 = 93784, which is not below 0, so the page
                // continues. Milliseconds are dropped, so the check trips only once a full second
                // is overdue.
                int ts1 = Convert.ToInt32(ts.Days.ToString()) * 24 * 60 * 60;
                int ts2 = ts1 + Convert.ToInt32(ts.Hours.ToString()) * 60 * 60;
                int ts3 = ts2 + Convert.ToInt32(ts.Minutes.ToString()) * 60;
                int ts4 = ts3 + Convert.ToInt32(ts.Seconds.ToString());
                if (ts4 < 0)
                {
                    HttpContext.Current.Response.Write("<script language='javascript'>alert('测试期已经结束，请联系我们授权或下载最新的正式版！');parent.location.href='http://www.vendor.example/';</script>");
                    HttpContext.Current.Response.End();
                }
                //========================
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("[尊重创新]<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
        }
//E static function

//B function
        private static string GetDomain()
        {
            string strReturn = "";
            try
            {
                // Returns the host as typed in the request URL, with no port.
                string strHost = HttpContext.Current.Request.Url.Host.ToString();
                if (strHost.IndexOf("localhost") < 0 & strHost.IndexOf("192.168.") < 0 & strHost.IndexOf("127.0.0.1") < 0)
                {
                    strReturn = strHost;
                }
            }
            catch { }
            return strReturn;
        }
        private static int GetAuthType(string webURL, string mDomain)
        {
            int intReturn = 0;
            try
            {
                // An empty domain returns 0 without contacting the server, so local and LAN
                // installs always report 0.
                if (string.Compare(mDomain, "") != 0)
                {
                    string strReadURL = "";
                    System.Net.HttpWebRequest myWebRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(webURL);
                    // The timeout is in milliseconds; a slow or unreachable server throws here or
                    // in GetResponse, and the catch turns that into 0.
                    myWebRequest.Timeout = 1500;
                    System.Net.WebResponse myWebResponse = myWebRequest.GetResponse();
                    System.IO.StreamReader myStreamReader = new System.IO.StreamReader(myWebResponse.GetResponseStream(), System.Text.Encoding.UTF8);
                    strReadURL = myStreamReader.ReadToEnd();
                    myStreamReader.Close();
                    // Strips the one exact meta tag the server may prepend, then trims. For
                    // example, that tag followed by "1" becomes "1", which parses to 1. Any other
                    // extra markup leaves text that fails to parse and yields 0.
                    strReadURL = strReadURL.Replace("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />", "").Trim();
                    intReturn = Convert.ToInt32(strReadURL);
                }
            }
            catch { }
            return intReturn;
        }
//E function
    }
}
