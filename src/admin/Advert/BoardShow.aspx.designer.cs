namespace renveNia.CMS {
    
    
    public partial class admin_Advert_BoardShow {
        
        /// <summary>
        /// show_content 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 如果要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::System.Web.UI.HtmlControls.HtmlTableCell show_content;
        
        /// <summary>
        /// Button1 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 如果要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::System.Web.UI.WebControls.Button Button1;
    }
}
