/*
 * Edits one advert board. On the first request, Page_Load reads the board row named by BoardID and
 * fills ShowType, name, width and height. Button1_Click reads the form back and updates the row.
 * It then calls renvenia_Adv for the board and writes a script that alerts and goes to
 * BoardShow.aspx.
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
    public partial class admin_Advert_BoardModify : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            renveNia_Version.Copyright();
            if (!IsPostBack)
            {
                int iBoardID = renveNia_Function.RequestIsNumber("BoardID");
                //读取信息
                SqlDataReader rd = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select * from [renveNia_AdvBoard] where [BoardID]=" + iBoardID, null);
                if (rd.Read())
                {
                    // Setting SelectedValue to a value that is not in the list throws, so stored
                    // ShowType values must match the list items.
                    ShowType.SelectedValue = rd["ShowType"].ToString();
                    BoardName.Text = renveNia_Function.OutputText(rd["BoardName"].ToString());
                    BoardWidth.Text = rd["BoardWidth"].ToString();
                    BoardHeigh.Text = rd["BoardHeigh"].ToString();
                }
                rd.Close();
                rd.Dispose();
            }
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            int iBoardID = renveNia_Function.RequestIsNumber("BoardID");
            int iShowType = Convert.ToInt32(ShowType.SelectedValue.ToString());
            string sName = renveNia_Function.InputText(BoardName.Text.ToString());
            int iWidth = 0;
            int iHeigh = 0;
            // An empty width or height box is stored as 0, so "" gives 0 and "300" gives 300. Any
            // other text must convert to an int, or the handler throws before the update.
            if (BoardWidth.Text != null && BoardWidth.Text != "")
            {
                iWidth = Convert.ToInt32(BoardWidth.Text.ToString());
            }
            if (BoardHeigh.Text != null && BoardHeigh.Text != "")
            {
                iHeigh = Convert.ToInt32(BoardHeigh.Text.ToString());
            }
            
            // Only the name is passed as a parameter. ShowType and BoardID go in as ints, and
            // width and height are written as quoted ints such as '300'.
            string sql = "update [renveNia_AdvBoard] set [ShowType]=" + iShowType + ",[BoardName]=@BoardName,[BoardWidth]='" + iWidth + "',[BoardHeigh]='" + iHeigh + "' where [BoardID]=" + iBoardID;
            renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, sql, new SqlParameter[] { new SqlParameter("@BoardName", sName) });
            renveNia_Advert.renvenia_Adv(iBoardID);
            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，修改广告位成功！\\n');window.location.href='BoardShow.aspx';</script>");
        }
    }
}
