/*
 * Static helpers for the site's pages: reading request values, turning single quotes into an
 * entity and back for stored text, reading and writing XML nodes in site files, deleting site
 * files and folders, MD5 hashing, checking upload names and return addresses, naming uploads by
 * time, formatting sizes and building page-number links. Most methods resolve paths and request
 * values through HttpContext.Current, so they work only during a request. The one shared state is
 * the last tick handed out by GetDateName, which a lock guards so that concurrent uploads get
 * distinct names. InputText and OutputText undo each other.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;

/// <summary>
/// 公用函数
/// </summary>
namespace renveNia.CMS
{
    public class renveNia_Function
    {
        /// <summary>
        /// Tick of the last name GetDateName issued. Every request in the AppDomain shares it, and
        /// each new name uses a tick at least one higher.
        /// </summary>
        private static long _LastNameTicks = 0;
        private static readonly object _NameLock = new object();

        public renveNia_Function()
        {
        }

        //客户端IP
        public static string GetClientIP()
        {
            return HttpContext.Current.Request.UserHostAddress;
        }

        //两个时间相差的秒数
        public static int TimeDiffer(DateTime mTime1, DateTime mTime2)
        {
            // Truncates toward zero: 1.9 seconds gives 1 and -1.9 gives -1. The result is positive
            // when mTime1 is the later time.
            return (int)(mTime1 - mTime2).TotalSeconds;
        }

        //输入文本：单引号转为实体，可放入SQL字符串
        public static string InputText(string mText)
        {
            // Null becomes "". The text it's becomes it&#39;s, and OutputText turns it back.
            return mText == null ? "" : mText.Replace("'", "&#39;");
        }

        //输出文本：还原InputText的转换
        public static string OutputText(string mText)
        {
            return mText == null ? "" : mText.Replace("&#39;", "'");
        }

        //读取XML节点，mNode形如 "configuration.SiteName"
        public static string XMLRead(string mPath, string mNode)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // mPath is site-relative and goes through MapPath. The whole file is loaded on every
            // call.
            xmlDoc.Load(HttpContext.Current.Server.MapPath(mPath));
            // Dots become XPath slashes, so "configuration.SiteName" selects
            // configuration/SiteName. A missing node gives "" rather than null.
            XmlNode node = xmlDoc.SelectSingleNode(mNode.Replace(".", "/"));
            return node == null ? "" : node.InnerText;
        }

        //更新XML节点
        public static void XMLUpdate(string mPath, string mNode, string mValue)
        {
            string filePath = HttpContext.Current.Server.MapPath(mPath);
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(filePath);
            // A missing node gives null here, so the assignment throws before Save and the file
            // stays unchanged.
            xmlDoc.SelectSingleNode(mNode.Replace(".", "/")).InnerText = mValue;
            xmlDoc.Save(filePath);
        }

        //删除站点内的文件
        public static void FileDelete(string mPath)
        {
            // A null or empty path does nothing, and so does a file that does not exist.
            if (string.IsNullOrEmpty(mPath)) { return; }
            string filePath = HttpContext.Current.Server.MapPath(mPath);
            if (File.Exists(filePath)) { File.Delete(filePath); }
        }

        //删除站点内的文件夹
        public static void FolderDelete(string mPath)
        {
            if (string.IsNullOrEmpty(mPath)) { return; }
            string folderPath = HttpContext.Current.Server.MapPath(mPath);
            // The delete is recursive, so the folder goes with everything inside it.
            if (Directory.Exists(folderPath)) { Directory.Delete(folderPath, true); }
        }

        //MD5加密(32位大写)
        public static string MD5(string mText)
        {
            // The UTF-8 bytes are hashed, and each of the 16 bytes prints as two uppercase hex
            // digits, which gives 32 characters. A null mText throws in GetBytes.
            byte[] hash = System.Security.Cryptography.MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(mText));
            StringBuilder sb = new StringBuilder();
            foreach (byte b in hash) { sb.Append(b.ToString("X2")); }
            return sb.ToString();
        }

        //读取数字型的请求参数，非数字为0
        public static int RequestIsNumber(string mName)
        {
            int mNumber;
            // Request[name] searches the query string, form, cookies and server variables. A
            // missing, empty, non-integer or out-of-range value such as "12a" or "99999999999"
            // gives 0.
            return int.TryParse(HttpContext.Current.Request[mName], out mNumber) ? mNumber : 0;
        }

        //截取字符串，长度不大于0时不截取
        public static string stringCut(string mText, int mLength)
        {
            // A null mText throws. A length of 0 or less leaves the text whole. ("abcdef", 4)
            // gives "abcd".
            if (mLength > 0 && mText.Length > mLength)
            {
                mText = mText.Substring(0, mLength);
            }
            return mText;
        }

        //标签参数中的数字，没有时取默认值
        public static int ExportNumber(string mText, int mDefault)
        {
            // Takes the first run of digits anywhere: "top=15,x=3" gives 15. Text with no digits
            // gives mDefault. A run too large for an int makes Convert throw.
            Match m = Regex.Match(mText, "\\d+");
            return m.Success ? Convert.ToInt32(m.Value) : mDefault;
        }

        //上传文件允许的扩展名：图片，附件
        public const string PicTypes = ".jpg|.jpeg|.gif|.png|.bmp";
        /// <summary>
        /// Entries are lowercase and separated by |, and FileTypeAllow lowers the uploaded
        /// extension to match them.
        /// </summary>
        public const string AnnexTypes = ".jpg|.jpeg|.gif|.png|.bmp|.txt|.pdf|.doc|.docx|.xls|.xlsx|.ppt|.pptx|.rar|.zip|.7z|.mp3|.mp4|.flv|.wmv|.avi";

        //上传文件的扩展名是否在允许之列
        public static bool FileTypeAllow(string mFileName, string mTypes)
        {
            // Matches whole entries only. "photo.JPG" passes as .jpg, but "a.jpg.aspx" is judged
            // by .aspx and fails. A name with no extension gives "", which matches no entry.
            return Array.IndexOf(mTypes.Split('|'), Path.GetExtension(mFileName).ToLower()) >= 0;
        }

        //站点文件夹mFolder(以/结尾)下的文件名mName是否仍在该文件夹内
        public static bool FileInFolder(string mFolder, string mName)
        {
            // True only when the normalised path of folder plus name begins with the normalised
            // path of the folder.
            return Path.GetFullPath(HttpContext.Current.Server.MapPath(mFolder + mName)).StartsWith(Path.GetFullPath(HttpContext.Current.Server.MapPath(mFolder)));
        }

        //返回地址只限本站路径，其它一律回到首页
        public static string LocalURL(string mURL)
        {
            return !mURL.StartsWith("/") || mURL.StartsWith("//") || mURL.StartsWith("/\\") ? "/" : mURL;
        }

        //按当前时间生成不重复的文件名，保留扩展名
        public static string GetDateName(string mFileName)
        {
            long ticks;
            lock (_NameLock)
            {
                // When the clock has not moved past the last issued tick, last+1 is used instead.
                // Names therefore keep increasing within the process, even for two calls in the
                // same tick.
                ticks = Math.Max(DateTime.Now.Ticks, _LastNameTicks + 1);
                _LastNameTicks = ticks;
            }
            // Gives a 21-digit stamp with all seven fraction digits, so a one-tick difference
            // shows, followed by the extension as given: "photo.JPG" keeps ".JPG".
            return new DateTime(ticks).ToString("yyyyMMddHHmmssfffffff") + Path.GetExtension(mFileName);
        }

        //文件大小格式
        public static string FileSizeFormat(double mSize)
        {
            // Below 1024 the raw number prints: 512 gives "512 B". 1536 gives "1.50 KB" and
            // 1048576 gives "1.00 MB". Nothing goes above MB.
            if (mSize < 1024) { return mSize + " B"; }
            if (mSize < 1024 * 1024) { return (mSize / 1024).ToString("0.00") + " KB"; }
            return (mSize / 1024 / 1024).ToString("0.00") + " MB";
        }

        /// <summary>
        /// 产生翻页列表
        /// </summary>
        /// <param name="SiteURL">文章所属栏目的URL</param>
        /// <param name="PageCount">总页数</param>
        /// <param name="CurrentPage">当前页数</param>
        /// <returns>string</returns>
        public static string PageShow(string SiteURL,int PageCount,int CurrentPage)
        {
            string returnStr = "";
            try
            {
                // Pages are shown in groups of ten. For page 13: group 2, last 20, start 11. With
                // PageCount 15 the last is then cut to 15.
                int CurrentGroup = (CurrentPage + 9)/10;
                int LastPageNum = (CurrentGroup) * 10;
                int StartPageNum = LastPageNum - 9;
                
                // Reached only when CurrentPage is below 1: page 0 gives group 0 and start -9,
                // which is raised to 1.
                if (StartPageNum < 1)
                {
                    StartPageNum = 1;
                }
                if (LastPageNum > PageCount)
                {
                    LastPageNum = PageCount;
                }
                
                //分页列表
                //上一页处理
                if (CurrentPage > 1)
                {
                    // SiteURL is used as given, so it must already end with ? or &, since only
                    // "page=N" is added.
                    returnStr = returnStr +"<a href=\"" + SiteURL + "page=" + Convert.ToString(CurrentPage-1) + "\">Previous</a>";
                }
                else
                {
                    returnStr += "<font disabled=\"disabled\">Previous</font>";
                }
                // With PageCount 0 the range is empty, and only the two disabled Previous and Next
                // labels are written.
                for (int i = StartPageNum; i < (LastPageNum+1); i++)
                {
                    if (i == CurrentPage)
                    {
                        returnStr += "<span>"+i.ToString()+"</span>";
                    }
                    else
                    {
                        returnStr += "<a href=\"" + SiteURL + "page="+i.ToString() + "\">"+ i.ToString() + "</a>";
                    }
                }
                //下一页处理
                if (CurrentPage < PageCount)
                {
                    returnStr = returnStr + "<a href=\"" + SiteURL + "page=" + Convert.ToString(CurrentPage+1) + "\">Next</a>";
                }
                else
                {
                    returnStr += "<font disabled=\"disabled\">Next</font>";
                }
            }
            catch(Exception ex)
            {
                // Response.End stops the page here, so the caller gets the error code and message
                // instead of a list.
                HttpContext.Current.Response.Write("Search_C02<br/>"+ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }
    }
}
