/*
 * Streams a file from under /UploadFile as a download and honours a single HTTP byte range, so
 * transfers can be resumed. The filePath query value is mapped to disk, normalized, and must lie
 * inside the upload folder. The requested range sets the Content-Range and Content-Length headers.
 * The file is then copied to the response in 10000-byte chunks, stopping early if the client
 * disconnects.
 */
namespace renveNia.CMS
{
    using System;
    using System.IO;
    using System.Web;
    using System.Web.SessionState;
    using System.Web.UI;

    public class common_LoadFile : Page, IRequiresSessionState
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // A missing filePath makes ToString throw here, outside the try block.
            string filename = Path.GetFullPath(base.Server.MapPath(base.Request["filePath"].ToString()));
            // Comparing against the folder plus a trailing separator rejects the folder itself and
            // sibling names such as UploadFileX; case is ignored, as with Windows paths.
            if (!filename.StartsWith(Path.GetFullPath(base.Server.MapPath("/UploadFile")) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                base.Response.Write("Error : The file is not in the upload folder.");
                return;
            }
            base.Server.ScriptTimeout = 30000000;
            Stream stream = null;
            byte[] buffer = new byte[10000];
            FileInfo info = new FileInfo(filename);
            try
            {
                base.Response.ClearContent();
                base.Response.ClearHeaders();
                // With no Range header the whole file is sent: start 0, end Length-1.
                long start = 0;
                long end = info.Length - 1;
                // Examples: "bytes=100-199" gives start 100, end 199, so 100 bytes. "bytes=500-"
                // runs from 500 to the end. "bytes=-300" first parses end as 300, and the suffix
                // branch below turns that into the last 300 bytes. A list such as "0-1,5-6" fails
                // to parse and ends in the catch.
                if (base.Request.Headers["Range"] != null)
                {
                    base.Response.StatusCode = 206;
                    string range = base.Request.Headers["Range"].Replace("bytes=", "");
                    if (!range.StartsWith("-"))
                    {
                        start = long.Parse(range.Substring(0, range.IndexOf('-')));
                    }
                    if (!range.EndsWith("-"))
                    {
                        end = long.Parse(range.Substring(range.IndexOf('-') + 1));
                    }
                    if (range.StartsWith("-"))
                    {
                        // A suffix longer than the file is clamped to start 0, so the whole file
                        // is sent.
                        start = Math.Max(0, info.Length - end);
                        end = info.Length - 1;
                    }
                }
                base.Response.AppendHeader("Content-Range", "bytes " + start.ToString() + "-" + end.ToString() + "/" + info.Length.ToString());
                base.Response.AppendHeader("Content-Length", (end - start + 1).ToString());
                base.Response.AddFileDependency(filename);
                base.Response.Cache.SetCacheability(HttpCacheability.Public);
                base.Response.Cache.SetETagFromFileDependencies();
                base.Response.Cache.SetLastModifiedFromFileDependencies();
                // The file name is converted to bytes in the request's encoding and then
                // URL-encoded for the header.
                base.Response.AppendHeader("Content-Disposition", "attachment;filename=" + HttpUtility.UrlEncode(base.Request.ContentEncoding.GetBytes(info.Name)));
                stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read);
                // Seeking to start is what makes a partial range begin at the right byte.
                stream.Position = start;
                long remaining = (end - start) + 1;
                while (remaining > 0)
                {
                    if (base.Response.IsClientConnected)
                    {
                        int count;
                        if (remaining > 10000)
                        {
                            count = 10000;
                        }
                        else
                        {
                            count = (int) remaining;
                        }
                        // Read may return fewer bytes than asked, so count is replaced by the
                        // actual number; 0 means the file ended early and the loop stops.
                        count = stream.Read(buffer, 0, count);
                        if (count <= 0)
                        {
                            break;
                        }
                        base.Response.OutputStream.Write(buffer, 0, count);
                        base.Response.Flush();
                        buffer = new byte[10000];
                        remaining -= count;
                    }
                    else
                    {
                        // Setting remaining to -1 ends the loop once the client has gone away.
                        remaining = -1;
                    }
                }
            }
            catch (Exception exception)
            {
                // Any exception, including a bad Range value, writes its message into the response
                // body after whatever has already been sent.
                base.Response.Write("Error : " + exception.Message);
            }
            finally
            {
                // stream stays null if the failure came before the file was opened.
                if (stream != null)
                {
                    stream.Close();
                }
            }
        }
    }
}
