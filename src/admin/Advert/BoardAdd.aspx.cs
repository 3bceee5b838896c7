/*
 * Admin page that creates an advert board from a show type, a name and an optional width and
 * height, then calls renveNia_Advert.renvenia_Adv with 0 to rebuild scripts and returns to the
 * board list. Blank size boxes store 0. A non-numeric size throws inside the try and ends the page
 * with an error code before any row is written.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

namespace renveNia.CMS
{
    /// <summary>
    /// 添加广告位
    /// </summary>
    public partial class admin_Advert_BoardAdd : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            renveNia_Version.Copyright();
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            try
            {
                // The selected value must parse as an integer. It also names the folder of the
                // board's script, /renvenia_adv/<ShowType>/<BoardID>.js.
                int iShowType = Convert.ToInt32(ShowType.SelectedValue.ToString());
                string sName = renveNia_Function.InputText(BoardName.Text.ToString());
                int iWidth = 0;
                int iHeigh = 0;
                // A blank width keeps 0. Text such as "12px" makes Convert throw, and the catch
                // ends the page.
                if (BoardWidth.Text != null && BoardWidth.Text != "")
                {
                    iWidth = Convert.ToInt32(BoardWidth.Text.ToString());
                }
                if (BoardHeigh.Text != null && BoardHeigh.Text != "")
                {
                    iHeigh = Convert.ToInt32(BoardHeigh.Text.ToString());
                }

                // Only the name goes in as a parameter. The three numbers are ints written into
                // the SQL text.
                string sql = "insert into [renveNia_AdvBoard]([ShowType],[BoardName],[BoardWidth],[BoardHeigh]) values(" + iShowType + ",@BoardName," + iWidth + "," + iHeigh + ")";
                renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, sql, new SqlParameter[] { new SqlParameter("@BoardName", sName) });
            }
            catch (Exception err)
            {
                Response.Write("Adv_D02" + "<br/>" + err.Message);
                Response.End();
            }
            //生成最新广告位的JS文件
            renveNia_Advert.renvenia_Adv(0);
            // Reached only after a successful insert, because the catch ends the response.
            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，添加广告位成功！\\n');window.location.href='BoardShow.aspx';</script>");
        }
    }
}
