namespace renveNia.CMS {
    
    
    public partial class admin_Advert_BoardModify {
        
        /// <summary>
        /// ShowType 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 如果要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::System.Web.UI.WebControls.DropDownList ShowType;
        
        /// <summary>
        /// BoardName 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 如果要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::System.Web.UI.WebControls.TextBox BoardName;
        
        /// <summary>
        /// BoardWidth 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 如果要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::System.Web.UI.WebControls.TextBox BoardWidth;
        
        /// <summary>
        /// BoardHeigh 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 如果要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::System.Web.UI.WebControls.TextBox BoardHeigh;
        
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
