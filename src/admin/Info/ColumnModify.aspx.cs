/*
 * Loads one column row into an edit form on the first request and, on submit, checks the edited
 * values and writes the column back. Page_Load saves the row's current ParentID and picture path
 * in labels. Button1_Click reads them on postback to detect a parent change and to keep or replace
 * the picture. The checks run in a fixed order: parent move with children, self-parent, sibling
 * name, sibling directory, then picture upload. The first failure returns with a message, so the
 * update runs only after every check passes, and the browser is then sent to ColumnShow.aspx.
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
using FredCK.FCKeditorV2;
  
namespace renveNia.CMS
{ 
    public class admin_Info_ColumnModify : System.Web.UI.Page
    {
        protected HtmlHead Head1;
        protected DropDownList ColumnType;
        /// <summary>
        /// Holds the ParentID read on the first request, so the click handler can tell whether the
        /// parent is being changed.
        /// </summary>
        protected Label OldParentID;
        protected HtmlTableCell sParentID;
        protected TextBox ColumnName;
        protected RequiredFieldValidator RequiredFieldValidator1;
        protected Label Label1;
        protected TextBox ColumnDir;
        protected RequiredFieldValidator RequiredFieldValidator2;
        protected Label Label2;
        protected HtmlTableCell sColumnTemplate;
        protected HtmlTableCell sInfoTemplate;
        protected HtmlTableCell sColumnItem;
        protected FileUpload FileUpload1;
        /// <summary>
        /// Carries the stored picture path across the postback. It is reused when no file is
        /// uploaded and deleted once a replacement has been saved.
        /// </summary>
        protected Label OldColumnPic;
        protected FCKeditor Readme;
        protected TextBox Keywords;
        protected TextBox Description;
        protected TextBox ExtLink;
        protected Button Button1;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            renveNia_Version.Copyright();
            // Controls are filled only on the first request, so a postback keeps the values the
            // user typed.
            if (!IsPostBack)
            {
                int ColumnID = renveNia_Function.RequestIsNumber("ColumnID");
                SqlDataReader rs = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select * from [renveNia_Column] where [ColumnID]=" + ColumnID + "");
                // If no row matches, the controls and labels stay empty, and the click handler's
                // conversion of the empty OldParentID text then throws a FormatException.
                if (rs.Read())
                {
                    this.ColumnType.SelectedValue = rs["ColumnType"].ToString();
                    // The parent and template lists are written as markup into table cells instead
                    // of server controls, so Button1_Click reads their posted values by name
                    // through Request.
                    this.sParentID.InnerHtml = renveNia_Info.ColumnDrop(Convert.ToInt32(rs["ParentID"].ToString()));
                    this.ColumnName.Text = renveNia_Function.OutputText(rs["ColumnName"].ToString()); 
                    this.ColumnDir.Text = renveNia_Function.OutputText(rs["ColumnDir"].ToString());
                    this.sColumnTemplate.InnerHtml = renveNia_Info.TemplateDrop("ColumnTemplate", rs["ColumnTemplate"].ToString());
                    this.sInfoTemplate.InnerHtml = renveNia_Info.TemplateDrop("InfoTemplate", rs["InfoTemplate"].ToString());
                    this.sColumnItem.InnerHtml = renveNia_Info.AColumnItem(rs["ColumnItem"].ToString());
                    this.Readme.Value = renveNia_Function.OutputText(rs["Readme"].ToString());
                    this.Keywords.Text = renveNia_Function.OutputText(rs["Keywords"].ToString());
                    this.Description.Text = renveNia_Function.OutputText(rs["Description"].ToString());
                    this.ExtLink.Text = renveNia_Function.OutputText(rs["ExtLink"].ToString());
                    this.OldColumnPic.Text = rs["ColumnPic"].ToString();
                    this.OldParentID.Text = rs["ParentID"].ToString();
                }
                // The reader is closed whether or not a row was found.
                rs.Close();
                rs.Dispose();
            }
        }
        protected void Button1_Click(object sender, EventArgs e)
        {
            int ColumnID = renveNia_Function.RequestIsNumber("ColumnID");
            // Throws if the post has no ParentID field or its value is not a number.
            int _ParentID = Convert.ToInt32(Request["ParentID"].ToString());
            int _OldParentID = Convert.ToInt32(this.OldParentID.Text.ToString());
            // Counts the columns whose parent is this column.
            int ChildCount = (int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select count(*) from [renveNia_Column] where [ParentID]=" + ColumnID + "");
            // Only this row's Depth is recomputed below, so a column that has children may not
            // move. Keeping the same parent is allowed even with children.
            if (_ParentID != _OldParentID && ChildCount > 0)
            {
                this.Label1.Text = "想要改变上级栏目，先删除或修改自己的下级栏目";
                return;
            }
            // Together with the child-count check this rules out loops: a column with children
            // cannot move at all, and one without children can only form a loop by naming itself.
            if(_ParentID==ColumnID)
            {
                this.Label1.Text = "你的上级栏目不能为自己";
                return;
            }
            int _Depth = 0;//深度
            int _ColumnType = Convert.ToInt32(this.ColumnType.SelectedValue.ToString()); 
            string _ColumnName = renveNia_Function.InputText(this.ColumnName.Text.ToString());
            string _ColumnDir = renveNia_Function.InputText(this.ColumnDir.Text.ToString());
            // Template values come straight from the posted form, and a missing field throws on
            // ToString.
            string _ColumnTemplate = Request["ColumnTemplate"].ToString();
            string _InfoTemplate = Request["InfoTemplate"].ToString();
            string _ColumnItem = "";
            // ColumnItem may be absent from the post, in which case an empty string is stored.
            if (Request["ColumnItem"] != null)
            {
                _ColumnItem = Request["ColumnItem"].ToString();
            }
            string _ColumnPic = "";
            string _Readme = renveNia_Function.InputText(this.Readme.Value.ToString());
            string _Keywords = renveNia_Function.InputText(this.Keywords.Text.ToString());
            string _Description = renveNia_Function.InputText(this.Description.Text.ToString());
            string _ExtLink = renveNia_Function.InputText(this.ExtLink.Text.ToString());
            string _OldColumnPic = this.OldColumnPic.Text.ToString();
            // A top-level column (ParentID 0) keeps depth 0. Otherwise depth is the parent's depth
            // plus one, so a parent at depth 1 gives 2.
            if (_ParentID != 0)
            {
                // The unboxing cast needs the parent row to exist, because a null scalar result
                // throws.
                _Depth = (int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select [Depth] from [renveNia_Column] where [ColumnID]=" + _ParentID + "") + 1;
            }
            // Names must be unique among the siblings under the new parent, not counting this
            // column. The directory check below applies the same rule and reports through Label2.
            if ((int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select count(*) from [renveNia_Column] where [ParentID]=" + _ParentID + " and [ColumnName]='" + _ColumnName + "' and [ColumnID]<>" + ColumnID + "") > 0)
            {
                this.Label1.Text = "栏目名称重复";
                return;
            }
            if ((int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select count(*) from [renveNia_Column] where [ParentID]=" + _ParentID + " and [ColumnDir]='" + _ColumnDir + "' and [ColumnID]<>" + ColumnID + "") > 0)
            {
                this.Label2.Text = "栏目目录重复";
                return;
            }
            if(this.FileUpload1.HasFile)
            {
                // A disallowed file type returns before any file or row is changed.
                if (!renveNia_Function.FileTypeAllow(this.FileUpload1.FileName, renveNia_Function.PicTypes))
                {
                    Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n栏目图片只能是jpg、jpeg、gif、png、bmp格式！\\n');</script>");
                    return;
                }
                try
                {
                    // The new file is named by GetDateName from the upload's name and placed under
                    // /UploadFile/ColumnFile/. The old picture is deleted only after SaveAs
                    // succeeds, so a failed save leaves the old file in place.
                    _ColumnPic = "/UploadFile/ColumnFile/" + renveNia_Function.GetDateName(this.FileUpload1.FileName);
                    this.FileUpload1.SaveAs(Server.MapPath(_ColumnPic));
                    this.FileUpload1.Dispose();
                    renveNia_Function.FileDelete(_OldColumnPic);
                }
                catch
                {
                    // Any exception here returns before the database update, so the row keeps its
                    // previous picture path.
                    Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n栏目图片上传失败！\\n');</script>");
                    return;
                }
            }
            else
            {
                // Without an upload the stored path is written back unchanged.
                _ColumnPic = _OldColumnPic;
            }
            int _OrderID = renveNia_Info.GetOrderID(ColumnID, _ParentID);//排序：会移动其他栏目的序号，放在所有检测之后
            // The two templates and ColumnItem are bound as parameters. The other text values are
            // placed between quotes after passing through InputText above.
            string SQLSP = "update [renveNia_Column] set "
                         + "["
                         + "ParentID"
                         + "]="
                         + _ParentID
                         + ",["
                         + "Depth"
                         + "]="
                         + _Depth
                         + ",["
                         + "OrderID"
                         + "]="
                         + _OrderID
                         + ",["
                         + "ColumnType"
                         + "]="
                         + _ColumnType
                         + ",["
                         + "ColumnName"
                         + "]='"
                         + _ColumnName
                         + "',["
                         + "ColumnDir"
                         + "]='"
                         + _ColumnDir
                         + "',["
                         + "ColumnTemplate" 
                         + "]=@ColumnTemplate,["
                         + "InfoTemplate"
                         + "]=@InfoTemplate,["
                         + "ColumnItem"
                         + "]=@ColumnItem,["
                         + "ColumnPic"
                         + "]='"
                         + _ColumnPic
                         + "',["
                         + "Readme"
                         + "]='"
                         + _Readme
                         + "',["
                         + "Keywords"
                         + "]='"
                         + _Keywords
                         + "',["
                         + "Description"
                         + "]='"
                         + _Description
                         + "',["
                         + "ExtLink" 
                         + "]='"
                         + _ExtLink
                         + "' where [ColumnID]="
                         + ColumnID
                         + ""
                         + "";
            renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, SQLSP, new SqlParameter[] { new SqlParameter("@ColumnTemplate", _ColumnTemplate), new SqlParameter("@InfoTemplate", _InfoTemplate), new SqlParameter("@ColumnItem", _ColumnItem) });
            // Called only after the row is saved, so anything it derives from the column tree sees
            // the new parent.
            renveNia_Info.AarrChildID();
            // The success alert and the move to the column list run as script in the browser.
            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"栏目修改\"操作成功！\\n');window.location.href='ColumnShow.aspx';</script>");
        }
    }
}
