/*
 * Writes a progress page to the browser, then sends script calls that update it and finally report
 * completion, flushing after each write so the browser gets the output while the server is still
 * working. The page comes from /common/ProgressBar.htm, so beginProgress should run before
 * setProgress and finishProgress. The functions those scripts call are not defined here.
 */
using System.Text;
using System.Web;
using System.IO;
using System.Web.SessionState;
using renveNia.CMS;

namespace renveNia.CMS
{
	/// <summary>
	/// renveNia_ProgressBar 的摘要说明。
	/// </summary>
	public class renveNia_ProgressBar
	{
		
		public renveNia_ProgressBar()
		{
			
		}
		
		#region 进度条区

		/// <summary>
		/// 进度条开始
		/// </summary>
		public static void  beginProgress()
		{
			// If the template can't be read, ProgressRead returns an empty string, so nothing
			// visible is written.
			string strProgress = ProgressRead();
			HttpContext.Current.Response.Write(strProgress);
			HttpContext.Current.Response.Flush();

		}

		/// <summary>
		/// 设置进度条进度
		/// </summary>
		/// <param name="percent"></param>
		/// <param name="tipsStr"></param>
		public static void setProgress(string percent,string tipsStr)
		{			
			// Both values are put inside single-quoted JavaScript string literals as they are.
			string strprocess="<script>SetPorgressBar('"+percent.ToString()+"','"+tipsStr+"'); </script>";
			HttpContext.Current.Response.Write(strprocess);
			HttpContext.Current.Response.Flush();
		}

		/// <summary>
		/// 进度条完成
		/// </summary>
		public static void finishProgress(string returnURL)
		{
			string strprocess = "<script>SetCompleted('"+returnURL+"');</script>";
			HttpContext.Current.Response.Write(strprocess);
			HttpContext.Current.Response.Flush();
		}
		private static string ProgressRead()
		{
			// Stays empty when opening or reading the file throws, because the empty catch
			// swallows the error.
			string content = "";
			try
			{
				StreamReader sr = null;
				sr = new StreamReader(HttpContext.Current.Server.MapPath("/common/ProgressBar.htm"),Encoding.GetEncoding("utf-8"));
				content = sr.ReadToEnd();
				sr.Close();
			}	
			catch{}
			return content;
		}
		#endregion

	}
}
