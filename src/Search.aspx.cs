/*
 * Reads keyword and page from the request, runs the keyword through InputText then SearchWord, and
 * writes renveNia_Search.Search's result straight into the response.
 */
using System;
using System.Data.SqlClient;

/// <summary>
/// 前台搜索类
/// </summary>
namespace renveNia.CMS
{
    public class Search : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            string mKeyword = "";
            if (Request["keyword"] != null) { mKeyword = renveNia_Function.InputText(Request["keyword"].ToString()); }
            mKeyword = renveNia_Search.SearchWord(mKeyword);

            int mPageIndex = 1;
            // Math.Max turns a page of 0 or below into 1.
            if (Request["Page"] != null) { mPageIndex = Math.Max(renveNia_Function.RequestIsNumber("Page"), 1); }

            Response.Write(renveNia_Search.Search(mKeyword, mPageIndex));

        }
    }
}
