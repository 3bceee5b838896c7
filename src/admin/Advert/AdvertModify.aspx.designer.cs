namespace renveNia.CMS {
    
    
    public partial class admin_Advert_AdvertModify {
        
        /// <summary>
        /// pLocation 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 如果要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl pLocation;
        
        /// <summary>
        /// pTitle 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 如果要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::System.Web.UI.HtmlControls.HtmlTableCell pTitle;
        
        /// <summary>
        /// sBoardName 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 如果要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label sBoardName;
        
        /// <summary>
        /// AdvertName 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 如果要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::System.Web.UI.WebControls.TextBox AdvertName;
        
        /// <summary>
        /// FileUpload1 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 如果要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::System.Web.UI.WebControls.FileUpload FileUpload1;
        
        /// <summary>
        /// OldAdvertPic 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 如果要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label OldAdvertPic;
        
        /// <summary>
        /// NavigateUrl 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 如果要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::System.Web.UI.WebControls.TextBox NavigateUrl;
        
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
