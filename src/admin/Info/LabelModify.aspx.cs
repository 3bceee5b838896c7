/*
 * Edits one label whose ID comes from the LabelID request value. The first, non-postback load
 * fills both text boxes from renveNia_Label. Saving refuses a name already used by another label;
 * otherwise it updates name and content and sends the browser to LabelShow.aspx with an alert.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

/// <summary>
/// 后台：管理标签(修改)
/// </summary>
namespace renveNia.CMS
{
    public class admin_Info_LabelModify : System.Web.UI.Page
    {
        protected HtmlHead Head1;
        protected TextBox LabelName;
        protected RequiredFieldValidator RequiredFieldValidator1;
        protected Label Label1;
        protected TextBox LabelContent;
        protected Button Button1;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {

            renveNia_Version.Copyright();  //指向iHuzu_Admin.Version.dll文件

            //提交之前加载内容
            if (!IsPostBack)
            {
                int mLabelID = renveNia_Function.RequestIsNumber("LabelID");

                // With no matching row the text boxes are left empty. Values pass through
                // OutputText on the way in and through InputText on the way back to the table.
                SqlDataReader renveNia_sqlReader = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select * from [renveNia_Label] where [LabelID]=" + mLabelID);

                if (renveNia_sqlReader.Read())
                {
                    LabelName.Text = renveNia_Function.OutputText(renveNia_sqlReader["LabelName"].ToString());
                    LabelContent.Text = renveNia_Function.OutputText(renveNia_sqlReader["LabelContent"].ToString());
                }
                renveNia_sqlReader.Close();
                renveNia_sqlReader.Dispose();
            }

        }

        //保存操作
        protected void Button1_Click(object sender, EventArgs e)
        {

            // On postback the ID is read from the request again, not from view state.
            int mID = renveNia_Function.RequestIsNumber("LabelID");
            string sqlStr = "";

            //格式化标签名称
            string mLabelName = renveNia_Function.InputText(LabelName.Text.ToString());
            string mLabelContent = renveNia_Function.InputText(LabelContent.Text.ToString());

            SqlParameter[] mCheckParams = new SqlParameter[] { new SqlParameter("@LabelName", mLabelName ?? "") };
            // Excluding the label's own ID lets a save with an unchanged name pass, and count(*)
            // comes back as an int, so the cast holds. For example, renaming label 5 to a name
            // label 8 already has gives a count of 1 and stops with the message.
            if ((int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select count(*) from [renveNia_Label] where  [LabelName]=@LabelName and [LabelID]<>" + mID + "", mCheckParams) > 0)
            {
                Label1.Text = "已经存在标签名称";
                return;
            }

            sqlStr = "update [renveNia_Label] set LabelName=@LabelName,LabelContent=@LabelContent where [LabelID]=" + mID;

            SqlParameter[] mSaveParams = new SqlParameter[] { new SqlParameter("@LabelName", mLabelName ?? ""), new SqlParameter("@LabelContent", mLabelContent ?? "") };
            renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, sqlStr, mSaveParams);

            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"修改标签\"操作成功！\\n');window.location.href='LabelShow.aspx';</script>");
        }


    }
}
